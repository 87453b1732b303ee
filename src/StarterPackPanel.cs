/*
 * Shows a one-time starter or Kindle pack offer, either as a card inside a MotdMainDialog or as
 * its own SVDialog. Start dismisses the card when the matching purchase flag is already set.
 * Otherwise it resolves the IAP prototype, pushes back the autopop time and fills the labels from
 * the store's PurchasableItem through RebuildIAPProductsPanel, which dismisses the card if that
 * fails. Start also decides whether the buy button purchases directly or keeps its
 * ButtonOpenInAppPurchaseDialog. OnPurchaseClick, Purchase and ClosePanel close whichever dialog
 * hosts this panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;
using Wellezo.Payments.IAP;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;
using Wellezo.Zdk;
using WellezoAdvertiserID = Wellezo.Zdk.WellezoAdvertiserID;

public class StarterPackPanel : MonoBehaviour, IMotdData
{
	/// <summary>
	/// Inventory flag names checked in Start; isKindlePack picks which one suppresses the panel.
	/// </summary>
	public static string DidBuyStarterPack = "DidBuyStarterPack";
	public static string DidBuyKindlePack = "DidBuyKindlePack";

	public UISprite[] currencyTypes;
	public UILabel valueLabel;
	public UILabel costLabel;
	public UILabel percentOffLabel;
	public UILabel[] nameLabels;
	public UILabel[] amountLabels;
	public AttachAndAnimate heroAttachAndAnimate;
	public bool isKindlePack;

	public ProtoMotd MotdData { 
		get {
			return _MotdData;
		}
		set {
			_MotdData = value;

			// Setting MotdData immediately loads the hero prototype it names and points
			// heroAttachAndAnimate at that hero's UI prefab and animation, so the hero data must
			// exist before assignment.
			ProtoHero hero = SVProtoDatabase.GetDataByTypeAndId< ProtoHero >( MotdData.heroName );
			heroAttachAndAnimate.PrefabPath = hero.visualUI;
			heroAttachAndAnimate.animationName = MotdData.heroAnimation;
			
		}
	}
	
	private ProtoMotd _MotdData;
	
	public MotdMainDialog MotdMainDialog { get; set; }
	public string ItemCode { get; set; }
	public string StarterPackSurfacingExperiment;
	private ProtoInAppPurchase _iapData;
	/// <summary>
	/// Set in Start; when true, OnPurchaseClick starts the purchase itself instead of relying on
	/// the in-app purchase dialog button.
	/// </summary>
	private bool purchseDirectly = false;

	private Wellezo.Payments.IAP.InAppPurchaserBase InAppPurchaser
	{
		get { return InAppPurchasePackage.Instance.InAppPurchaser; }
	}

	void Start()
	{
		string didBuySpecialOffer = isKindlePack ? DidBuyKindlePack : DidBuyStarterPack;
		// Outside play mode, or after the pack was bought, the card is dismissed and no IAP lookup
		// or UI rebuild happens.
		if (!Application.isPlaying || InventoryHelper.IsFlagSet(didBuySpecialOffer))
		{
			if (MotdMainDialog != null)
			{
				MotdMainDialog.DismissCardNow(this);
			}
			return;
		}

		if (MotdData != null)
		{
			_iapData = IAPManager.GetStarterPack();
			if (_iapData != null)
			{
				this.ItemCode = _iapData.itemCode;
			}
			else
			{
				Debug.LogError("Starter pack IAP package IS NOT setup.");
			}

			long currentTime = SVTime.CurrentUnixWithFeatureOffset(MotdManager.kFeatureTime);
			// Only pushes the next autopop time forward when none is set or it has already passed;
			// for example, now 1000 with a 3600-second cooldown gives 4600, and a later Start
			// before 4600 leaves it unchanged.
			if (MotdData.runtimeNextAllowedAutopop <= 0 || (MotdData.runtimeNextAllowedAutopop > 0 && currentTime > MotdData.runtimeNextAllowedAutopop))
			{
				MotdData.runtimeNextAllowedAutopop = currentTime + MotdData.autopopCooldownSeconds;
			}
		}
		else
		{
			// Without MotdData the package id comes from a setting, so the panel can also open as
			// a standalone dialog.
			string iapPackageName = (string)(isKindlePack ? SVProtoDatabase.GetSetting("IAPKindlePack") : SVProtoDatabase.GetSetting("IAPStarterPack"));
			_iapData = SVProtoDatabase.GetDataByTypeAndId< ProtoInAppPurchase >(iapPackageName);
			
			if (_iapData != null)
			{
				this.ItemCode = _iapData.itemCode;
			}
			else
			{
				Debug.LogError("Starter pack IAP package IS NOT setup.");
			}
		}

		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog != null)
		{
			dialog.CloseDelegate = new Action(OnClose);
		}
		
		// Needs ItemCode and _iapData from the branches above; if _iapData stayed null, the
		// rebuild throws inside its try and dismisses the card.
		RebuildIAPProductsPanel();

		var iap_dialog = GetComponentInChildren<ButtonOpenInAppPurchaseDialog>();

		// && binds tighter than ||, so this reads as (an experiment is named and its variant is
		// below 2) or a Kindle pack; either way the dialog-opening button component is removed and
		// clicks purchase directly.
		if (
			!String.IsNullOrEmpty(StarterPackSurfacingExperiment) && 
			EosManager.Instance.GetExperimentVariantAsInt(StarterPackSurfacingExperiment) < 2 ||
			isKindlePack
		)
		{
			this.purchseDirectly = true;

			if (iap_dialog != null)
			{
				Destroy(iap_dialog);
			}
		}
	}
	
	private void OnPurchaseClick()
	{
		if (NetStatus.IsOnline() == false)
		{
			ToasterHelper.ShowMDSToaster(5.0f);
			return;
		}

		// Stats use the MOTD id, or starter_pack when the panel was opened without MOTD data.
		string motdId = MotdData != null ? MotdData.id : "starter_pack";
		StatManager.Instance.TrackCount("hud_clicks", "motd", motdId, "click_to_purchase", ItemCode, 1);

		ClosePanel();

		// Without direct purchase, closing is all this click does; no purchase starts here.
		if (this.purchseDirectly && !string.IsNullOrEmpty(ItemCode))
		{
			this.Purchase();
		}
	}

	private void OpenIAPDialog()
	{
		IAPManager.OpenBuyPage(IAPPageCurrencyType.HardCurrency);
	}

	public void Purchase()
	{
		if (_iapData != null)
		{
			GameMECOManager.Singleton.PurchaseItem(_iapData, 0, string.Empty);
		}

		if (this.MotdMainDialog != null)
		{
			this.MotdMainDialog.DismissCardNow(this);
		}

		ClosePanel();
	}

	/// <summary>
	/// Looks for the shown prototype whose item code and id match the resolved package, then fills
	/// the value, cost, percent-off and per-currency rows from the store item. Any exception, a
	/// missing store item or no match leaves panelCreated false, and the card is dismissed.
	/// </summary>
	void RebuildIAPProductsPanel()
	{
		bool panelCreated = false;

		try
		{
			var prototypes = SVProtoDatabase.GetDataByType< ProtoInAppPurchase >(true);

			foreach (KeyValuePair<string, ProtoInAppPurchase> proto in prototypes)
			{
				ProtoInAppPurchase __proto = proto.Value;
				if (__proto.showToUser && __proto.itemCode == this.ItemCode)
				{
					if (__proto.id == this._iapData.id)
					{
						// Get Purchasable Item from specified platform store
						PurchasableItem purchasableItem = null;
						if (InAppPurchaser.PurchasableItemsById.TryGetValue(this.ItemCode, out purchasableItem) == true)
						{
							// Set UI Values
							if (valueLabel != null)
							{
								if (WellezoConstants.ClientId != ZDKClientID.Kindle)
								{
									// Reconstructs the pre-discount price from the sale price: a
									// 4.99 sale at 50 percent off gives 4.99 / 0.5 = 9.98, which
									// rounds to 10.
									double calculatedBasePrice = Math.Round((double)purchasableItem.PriceAmount / ((100d - __proto.percentOff) / 100d));
									string UIstrBasePrice = IAPExtension.IAPHelper.DisplayPrice(purchasableItem, Convert.ToDecimal(calculatedBasePrice), purchasableItem.Currency);
									string valueString = ZLoc.T2("Dialogs", "StarterPackAValue", "amount", UIstrBasePrice);
									valueLabel.text = valueString;
								}
								else
								{
									// On the Kindle client the crossed-out value line is hidden
									// rather than filled.
									valueLabel.gameObject.SetActive(false);
								}
							}
							string UIstrSalePrice = purchasableItem.DisplayPrice;

							string costString = ZLoc.T2("Dialogs", "StarterPackNowOnly", "amount", UIstrSalePrice);
							costLabel.text = costString;


							if (percentOffLabel != null)
							{
								SVLocLabel locLabel = percentOffLabel.GetComponent<SVLocLabel>();
								if (locLabel != null)
								{
									locLabel.Localize("number", __proto.percentOff);
								}
							}

							// i counts only currencies with a known item, so label slots stay
							// packed even when an entry is skipped.
							int i = 0;
							foreach (var pair in __proto.currencyAmounts)
							{
								ItemManager item_manager = ItemManager.Instance;
								var prototypeItem = item_manager.GetItem(pair.Key);

								if (prototypeItem != null)
								{
									if ((currencyTypes.Length > i) && (currencyTypes[i] != null))
									{
										currencyTypes[i].SetSprite(prototypeItem.Icon);
									}

									// Name
									ILocalizerToken nameToken = prototypeItem.GetItemNameToken(pair.Value);
									string nameString = ZLoc.T2("Dialogs", "StarterPackAmount", "object", nameToken);
									if ((nameLabels.Length > i) && (nameLabels[i] != null))
									{
										nameLabels[i].text = nameString;
									}

									// Amount
									if ((amountLabels.Length > i) && (amountLabels[i] != null))
									{
										amountLabels[i].text = LocaleFormatter.formatNumber(pair.Value, "number");
									}

									++i;
								}
							}

							// Blanks the remaining name and amount labels so unused slots show
							// nothing.
							for ( ; i < nameLabels.Length; ++i)
							{
								if (nameLabels[i] != null)
								{
									nameLabels[i].text = string.Empty;
								}

								if ((amountLabels.Length > i) && (amountLabels[i] != null))
								{
									amountLabels[i].text = string.Empty;
								}
							}
							
							panelCreated = true;
						}
						else
						{
							Debug.LogError("StarterPackPanel, purchasableItem is NULL!");
						}
					}
				}
			}
		}
		catch (Exception)
		{
		}

		if (panelCreated == false)
		{
			if (this.MotdMainDialog != null)
			{
				this.MotdMainDialog.DismissCardNow(this);
			}
		}
	}
	
	/// <summary>
	/// Any tap closes this GameObject's dialog and reports the gesture as handled; other gestures
	/// pass through.
	/// </summary>
	public bool HandleGesture(SVGestureEvent gesture)
	{
		if (gesture is SVTapEvent)
		{
			SVUIManager.Instance.CloseDialog(this.gameObject);
			return true;
		}
		else
		{
			return false;
		}
	}

	public void OnClose()
	{
	}

	private void OnCloseClick()
	{
		ClosePanel();
	}

	/// <summary>
	/// Without its own SVDialog the panel is a card inside MotdMainDialog, so the host dialog is
	/// closed; otherwise only this dialog closes.
	/// </summary>
	public void ClosePanel()
	{
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog == null)
		{
			if (MotdMainDialog != null)
			{
				SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
			}
		} else
		{
			SVUIManager.Instance.CloseDialog(this.gameObject);
		}
	}
}
