/*
 * Flash-sale purchase card that offers hard currency matching the player's last hard-currency
 * purchase. If no such offer exists, it falls back to the starter pack. Start dismisses the card
 * when offline or when CheckRequirements returns a failure text. Otherwise it activates the side
 * panels, builds the product panel from the chosen offers and fills the starter-pack labels from
 * the first offer. If none of those labels can be filled, the card is dismissed. Purchase events
 * are subscribed in Awake and removed in OnDestroy, which also raises the IAP-dialog-closed
 * notification.
 */
using System;
using System.Collections.Generic;
using IAPExtension;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;
using Wellezo.Core.Util;
using Wellezo.Payments.IAP;
using Math = System.Math;

public class SocialBuyOfferMOTD : IAPPanel, IMotdData
{
	public GameObject singleIAP;
	
	public GameObject starterPack;
	public GameObject[] sideshows;
	public UISprite[] currencyTypes;
	public UILabel valueLabel;
	public UILabel costLabel;
	public UILabel percentOffLabel;
	public UILabel[] nameLabels;
	public UILabel[] amountLabels;

	#region IMotdData implementation

	public ProtoMotd MotdData { get; set; }

	public MotdMainDialog MotdMainDialog { get; set; }

	#endregion

	/// <summary>
	/// Item codes of the offers chosen in Start.
	/// </summary>
	List<string> itemCodes = new List<string>(0);

	/// <summary>
	/// Offers chosen by CheckRequirements; cleared and refilled on each call.
	/// </summary>
	List<ProtoInAppPurchase> iapToShow = new List<ProtoInAppPurchase>(0);
	
	private static InAppPurchaserBase InAppPurchaser
	{
		get { return InAppPurchasePackage.instance.InAppPurchaser; }
	}
	
	private void Awake()
	{
		SVEngineNotifications.DisablePurchaseEvent += DisableInAppPurchase;
		SVEngineNotifications.EnablePurchaseEvent += EnableInAppPurchase;
	}

	/// <summary>
	/// Returns null when the card can be shown and a reason text otherwise. Non-flash-sale cards
	/// fail before any state changes. An offer is kept only if its item code equals the last
	/// hard-currency transaction, its id contains the hard-currency item name, the store lists its
	/// code and showToUser is set.
	/// </summary>
	private string CheckRequirements(ProtoMotd card)
	{
		if (card.cardType != MotdCardType.FlashSale)
		{
			return "not a flash sale";
		}
		
		iapToShow.Clear ();

		ReadOnlyDictionary <string, PurchasableItem> priceMap = InAppPurchaser.PurchasableItemsById;

		string hardCurrencyItemName = IAPManager.IAPPageCurrencyTypeToString(IAPPageCurrencyType.HardCurrency);

		string itemCode = PlayerPurchaseTracker.Instance.getLastTransactionItemCode(PurchaseCategory.HardCurrency);
		Dictionary <string, ProtoInAppPurchase> data = SVProtoDatabase.GetDataByType<ProtoInAppPurchase>();
		foreach (ProtoInAppPurchase pIAP in data.Values)
		{
			if (pIAP.itemCode != itemCode)
			{
				continue;
			}
			
			if (pIAP.id.Contains(hardCurrencyItemName) &&
			    priceMap.ContainsKey(pIAP.itemCode) &&
			    pIAP.showToUser)
			{
				iapToShow.Add(pIAP);
			}
		}

		// The single-offer panel is shown by default; the branch below swaps to the starter-pack
		// panel when no offer matched.
		if (singleIAP != null)
		{
			singleIAP.SetActive(true);
		}
		if (starterPack != null)
		{
			starterPack.SetActive(false);
		}

		if (iapToShow.Count == 0)
		{
			// When no purchase offer matched, the starter pack becomes the only offer, if one
			// exists.
			var startPack = IAPManager.GetStarterPack();
			if (startPack != null)
			{
				iapToShow.Add(startPack);
			}

			if (singleIAP != null)
			{
				singleIAP.SetActive(false);
			}
			if (starterPack != null)
			{
				starterPack.SetActive(true);
			}
		}
		
		// == 0 is a failure of the imporant criteria 
		if (iapToShow.Count == 0)
		{
			return "no offers";
		}
		
		return null;
	}

	private void Start()
	{
		if (!Application.isPlaying)
			return;
		
		if (!NetStatus.IsOnline())
		{
			this.MotdMainDialog.DismissCardNow(this);
			return;
		}
		
		var failReason = CheckRequirements(MotdData);
		if (failReason != null)
		{
			this.MotdMainDialog.DismissCardNow(this);
			return;
		}

		foreach (var sideshow in sideshows)
		{
			sideshow.SetActive (true);
		}
		
		itemCodes.Clear();
		foreach (ProtoInAppPurchase pIAP in iapToShow)
		{
			itemCodes.Add(pIAP.itemCode);
		}

		// The starter-pack labels come only from the first offer.
		RebuildIAPProductsPanel(iapToShow);
		if (iapToShow.Count > 0)
		{
			RebuildStarterPack(iapToShow[0].itemCode);
		}
		EnableInAppPurchase();
	}
	
	public bool HandleGesture(SVGestureEvent gesture)
	{
		if (gesture is SVTapEvent)
		{
			SVUIManager.Instance.CloseDialog(gameObject);
			return true;
		}

		return false;
	}

	public void OnClose()
	{
		
	}
	
	private void OnCloseClick()
	{
		ClosePanel();
	}
	
	public void ClosePanel()
	{
		var dialog = GetComponent<SVDialog>();
		if (dialog == null)
		{
			if (this.MotdMainDialog != null)
			{
				SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
			}
		}
		else
		{
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}
	
	private void OnDestroy()
	{
		SVEngineNotifications.DisablePurchaseEvent -= DisableInAppPurchase;
		SVEngineNotifications.EnablePurchaseEvent -= EnableInAppPurchase;
		// Raised on every destruction, including when the card is dismissed from Start.
		SVGameNotifications.RaiseIAPDialogClosed();
	}

	private void AddStat(string typeName)
	{
		if (MotdData != null)
		{
			// A topic of lapsed_sale is used when the experiment name contains "lapsed"; otherwise
			// sale. The experiment variant number goes into the stat as an invariant string.
			var topic = MotdData.experimentName.Contains("lapsed")? "lapsed_sale" : "sale";
			var type = EosManager.Instance.GetExperimentVariantAsInt(MotdData.experimentName);
			StatManager.Instance.TrackCount("hud_clicks", "motd", topic, typeName, type.ToStringInvariant());
		}
	}

	/// <summary>
	/// Only records the click stat; the base method is not called.
	/// </summary>
	protected override void OnPurchaseRequest(string itemCode)
	{
		AddStat("click_to_purchase");
	}
	
	/// <summary>
	/// Closes the panel, buys the first offer through the purchase manager, then dismisses the card
	/// from the main dialog.
	/// </summary>
	void OnPurchaseClick()
	{
		ClosePanel();
		if (iapToShow.Count > 0)
		{
			Legacy.Wellezo.Zdk.GameMECOManager.Singleton.PurchaseItem(iapToShow[0]);
		}		
		if (this.MotdMainDialog != null)
		{
			this.MotdMainDialog.DismissCardNow(this);
		}
	}

	/// <summary>
	/// Fills the value, price, discount and reward labels for each shown offer with this item code
	/// that the store can price. Any exception is swallowed. If nothing was filled, including after
	/// an exception, the card is dismissed.
	/// </summary>
	private void RebuildStarterPack(string ItemCode)
	{
		var shown = false;
		try
		{
			var data = SVProtoDatabase.GetDataByType<ProtoInAppPurchase>();
			foreach (var pair in data)
			{
				var iap = pair.Value as ProtoInAppPurchase;
				if (iap.showToUser && iap.itemCode == ItemCode)
				{
					PurchasableItem item = null;

					if (InAppPurchaser.PurchasableItemsById.TryGetValue(ItemCode, out item) == true)
					{
						// special iap of in-app-purchase
						var priceBefore = Math.Round((double)item.PriceAmount / ((100 - iap.percentOff) / 100d));

						var priceBeforeString = IAPHelper.DisplayPrice(item, Convert.ToDecimal(priceBefore), item.Currency);
						var before = ZLoc.T2("Dialogs", "StarterPackAValue", "amount", priceBeforeString);
						valueLabel.text = before;
						var priceNowString = item.DisplayPrice;
						var now = ZLoc.T2("Dialogs", "StarterPackNowOnly", "amount", priceNowString);
						costLabel.text = now;
						
						if (percentOffLabel != null)
						{
							var locLabel = percentOffLabel.GetComponent<SVLocLabel>();
							if (locLabel != null)
							{
								locLabel.Localize("number", iap.percentOff);
							}							
						}

						// Counts only currency entries whose item exists, so the label slots stay
						// packed with no gaps.
						var i = 0;
						foreach (var pair2 in iap.currencyAmounts)
						{
							var item2 = ItemManager.Instance.GetItem(pair2.Key);
							if (item2 != null)
							{
								if (currencyTypes.Length > i && currencyTypes[i] != null)
								{
									currencyTypes[i].SetSprite(item2.Icon);
								}
								
								var name = item2.GetItemNameToken(pair2.Value);
								var amount = ZLoc.T2("Dialogs", "StarterPackAmount", "object", name);
								if (nameLabels.Length > i && nameLabels[i] != null)
								{
									nameLabels[i].text = amount;
								}
                                if (amountLabels.Length > i && amountLabels[i] != null)
                                {
                                    amountLabels[i].text = LocaleFormatter.formatNumber(pair2.Value);
                                }
								
								i++;
							}
						}
						
						// Blanks the remaining name and amount slots left over from the prefab.
						for (; i < nameLabels.Length; i++)
						{
							if (nameLabels[i] != null)
							{
								nameLabels[i].text = string.Empty;
							}
							if (amountLabels.Length > i && amountLabels[i] != null)
							{
								amountLabels[i].text = string.Empty;
							}
						}

						shown = true;
					}
				}
			}
		}				
		catch (Exception)
		{
		}
		
		if (!shown)
		{
			if (this.MotdMainDialog != null)
			{
				this.MotdMainDialog.DismissCardNow(this);
			}
		}
	}
}
