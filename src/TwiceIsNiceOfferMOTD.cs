/*
 * Start finds the hard-currency package matching the player's last hard-currency purchase, asks
 * TwiceIsNiceManager for the offer package built on it, and fills the sprite and labels through
 * RebuildIAPProductsPanel, which dismisses the card when that fails. The manager's state-change
 * event, subscribed in Awake and removed in OnDestroy, closes the panel two seconds after an
 * expired offer. OnPurchaseClick buys the offer package and sets purchased, so OnDestroy records
 * either a buy or a no_thanks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;
using Wellezo.Payments.IAP;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;
using Wellezo.Zdk;

/// <summary>
/// This MOTD represents the Twice is nice offer.  The offer's logic is handled by the TwiceIsNiceManager but
/// this class contains the GUI and MOTD hooks.
/// </summary>
public class TwiceIsNiceOfferMOTD : MonoBehaviour, IMotdData
{
	public UISprite icon;
	public UISprite percentOffBG;
	public UILabel percentOff;
	public UILabel bonusAmountLabel;
	public UILabel originalAmountLabel;
	public UILabel originalPriceLabel;
	public UILabel BodyLabel;

	public ProtoMotd MotdData { get; set; }
	
	public MotdMainDialog MotdMainDialog { get; set; }
	public string ItemCode { get; set; }

	/// <summary>
	/// protoPurchase holds the offer package after Start; protoOriginalPurchase keeps the package
	/// from the last purchase, used to compare prices.
	/// </summary>
	ProtoInAppPurchase protoPurchase;
	ProtoInAppPurchase protoOriginalPurchase;
	private bool purchased;

	private Wellezo.Payments.IAP.InAppPurchaserBase InAppPurchaser
	{
		get { return InAppPurchasePackage.Instance.InAppPurchaser;}
	}

	void Start()
	{
		if (false == Application.isPlaying)
		{
			return;
		}

		string pageTextType = IAPManager.IAPPageCurrencyTypeToString(IAPPageCurrencyType.HardCurrency);
		String lastItemCode = PlayerPurchaseTracker.Instance.getLastTransactionItemCode(PurchaseCategory.HardCurrency);
		// When several packages qualify, the last one enumerated wins; if none does, protoPurchase
		// stays null when passed to GetTwiceIsNice.
		foreach (ProtoInAppPurchase packData in SVProtoDatabase.GetDataByType<ProtoInAppPurchase>(true).Values)
		{
			if (packData.itemCode != lastItemCode)
			{
				continue;
			}
            
            // A package qualifies only if its id contains the hard-currency page name, the store
            // lists its item code and it is shown to users.
            if (packData.id.Contains(pageTextType) && InAppPurchaser.PurchasableItemsById.ContainsKey(packData.itemCode) && packData.showToUser == true)
			{
				protoPurchase = packData;
			}
		}

		protoOriginalPurchase = protoPurchase;
		protoPurchase = TwiceIsNiceManager.GetTwiceIsNice(protoPurchase);

		if (protoPurchase != null)
		{
			this.ItemCode = protoPurchase.itemCode;
		}

		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog != null)
		{
			dialog.CloseDelegate = new Action(OnClose);
		}

		RebuildIAPProductsPanel();
		
		StatManager.Instance.TrackCount("hud_clicks", "dialog", "twice_is_nice_dialog", "view", 1);
	}

	private void Awake()
	{
		// Subscribing in Awake and unsubscribing in OnDestroy keeps the static event from calling
		// into a destroyed panel.
		TwiceIsNiceManager.TwiceIsNiceStateChange += HandleTwiceIsNiceStateChange;
	}

	private void OnDestroy()
	{
		TwiceIsNiceManager.TwiceIsNiceStateChange -= HandleTwiceIsNiceStateChange;
		
		// Any close without a purchase counts as no_thanks; the StatManager check covers teardown
		// after it is gone.
		if (purchased == false && StatManager.Instance != null)
		{
			StatManager.Instance.TrackCount("hud_clicks", "dialog", "twice_is_nice_dialog", "no_thanks", 1);
		}
	}

	private void OnPurchaseClick()
	{
		if (NetStatus.IsOnline() == false)
		{
			ToasterHelper.ShowMDSToaster(5.0f);
			return;
		}

		// The click is counted under the starter_pack MOTD id, then again as a buy on the
		// twice_is_nice dialog after Purchase.
		StatManager.Instance.TrackCount("hud_clicks", "motd", "starter_pack", "click_to_purchase", ItemCode, 1);

		ClosePanel();

		Purchase();
		
		StatManager.Instance.TrackCount("hud_clicks", "dialog", "twice_is_nice_dialog", "buy", 1);
		// Set after Purchase so OnDestroy skips the no_thanks count.
		purchased = true;
	}
	
	private void OpenIAPDialog()
	{
		IAPManager.OpenBuyPage(IAPPageCurrencyType.HardCurrency);
	}

	private void Purchase()
	{
		if (protoPurchase != null)
		{
			GameMECOManager.Singleton.PurchaseItem(protoPurchase, 0, string.Empty);
		}

		if (this.MotdMainDialog != null)
		{
			this.MotdMainDialog.DismissCardNow(this);
		}

		ClosePanel();
	}

	/**
	 * Shows panel if panel was created
	 * @return panel creation status
	 * */
	bool RebuildIAPProductsPanel()
	{
		bool panelCreated = false;
		try
		{
			// An offer that is missing or hidden returns before any label is touched, and the card
			// is dismissed below.
			if ((protoPurchase == null) || (protoPurchase.showToUser == false))
			{
				return panelCreated;
			}

			SetIcon(protoPurchase.icon);

			ProtoInAppPurchase protoRefPackage = TwiceIsNiceManager.GetReferencePackage(protoPurchase);
			PurchasableItem purchasableItem = null;
			PurchasableItem refPurchasableItem = null;
			PurchasableItem originalPurchasableItem = null;
                
			InAppPurchaser.PurchasableItemsById.TryGetValue(this.ItemCode, out purchasableItem);
			// An exception from these lookups is swallowed by the catch below, leaving
			// panelCreated false so the card is dismissed.
			InAppPurchaser.PurchasableItemsById.TryGetValue(protoOriginalPurchase.itemCode, out originalPurchasableItem);

			InAppPurchaser.PurchasableItemsById.TryGetValue(protoRefPackage.itemCode, out refPurchasableItem);
                
			if (purchasableItem == null)
			{
				return panelCreated;
			}
                
			int bonusAmount = TwiceIsNiceManager.GetBonusAmount(protoPurchase);
			// A bonus fraction of 0.333 becomes 33.3 and rounds up to 34 percent.
			int bonusPercent = (int)Mathf.Ceil(TwiceIsNiceManager.GetBonusPercent(protoPurchase) * 100.0f);
			int amount = 0;
			string originalPrice = purchasableItem.DisplayPrice;
			string pageCurrencyType = IAPManager.IAPPageCurrencyTypeToString(IAPPageCurrencyType.HardCurrency);
                
			if (refPurchasableItem != null)
			{
				// amount is the base currency before the bonus: the store's adjustment amount for
				// the reference item, or else the first currency amount minus the bonus, such as
				// 200 - 100 = 100; with no reference item it stays 0.
				amount = (int)IAPExtension.IAPHelper.GetOriginalAdjustmentAmount(refPurchasableItem, pageCurrencyType);
				amount = (amount != 0) ? amount : ((int)protoPurchase.currencyAmounts[0].Value - bonusAmount);
			}

			SetDiscount(bonusPercent, bonusAmount, amount, originalPrice);

			if (BodyLabel != null)
			{
				// When the offer costs the same as the last purchase, the second-purchase body
				// text is used.
				if (originalPurchasableItem != null && originalPurchasableItem.PriceAmount == purchasableItem.PriceAmount)
				{
					BodyLabel.text = ZLoc.T2("Dialogs", "TwiceAsNiceDialog_SecondBody", "price", originalPrice, "bonus", bonusAmount, "amount", amount);
				}
				else
				{
					BodyLabel.text = ZLoc.T2("Dialogs", "TwiceAsNiceDialog_Body", "price", originalPrice, "bonus", bonusAmount, "amount", amount);
				}
			}

			panelCreated = true;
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


		return panelCreated;
	}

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

	private void HandleTwiceIsNiceStateChange()
	{   // If we put up an offer and it is no longer valid, close the MOTD.
		// Closes only for experiment variant 1, and only once no offer time is left.
		if (TwiceIsNiceManager.GetOfferTimeLeft() <= 0 && EosManager.Instance.GetExperimentVariantAsInt("tt_2x_is_nice_hud") == 1)
		{
			StartCoroutine(SelfDestruct());
		}
	}

	IEnumerator SelfDestruct()
	{
		// Waits two seconds, then closes through ClosePanel; destroying the panel first stops the
		// coroutine with it.
		yield return new WaitForSeconds(2.0f);
		ClosePanel();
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

	/// <summary>
	/// Leaves the icon unchanged when no atlas holds the sprite; scaling after MakePixelPerfect
	/// multiplies the sprite's native size, so 1.0 keeps it.
	/// </summary>
	protected void SetIcon(string spriteName, float iconScale=1.0f)
	{
		if (icon == null)
		{
			return;
		}

		UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(spriteName);
		if (atlas != null)
		{
			icon.atlas = atlas;
			icon.spriteName = spriteName;
			icon.MakePixelPerfect();
			icon.transform.localScale *= iconScale;
		}
	}

	/// <summary>
	/// Zero values switch to fallback texts: no discount shows the lowest-price text and no bonus
	/// shows the special-offer text. The original price line is skipped when the price string is
	/// empty.
	/// </summary>
	public void SetDiscount(int discountPercent, int bonusAmount, int amount, string originalPrice)
	{
		if (percentOffBG != null)
		{
			percentOffBG.gameObject.SetActive(true);
		}
		if (percentOff != null)
		{
			if (discountPercent != 0)
			{
				percentOff.text = ZLoc.T2("Dialogs",  "IAPPercentMore", "number", discountPercent);
			}
			else
			{
				percentOff.text = ZLoc.T2("Dialogs", "IAPv2LowestPrice");
			}
			percentOff.gameObject.SetActive(true);
		}
		if (bonusAmountLabel != null)
		{
			if (bonusAmount != 0)
			{
				bonusAmountLabel.text = ZLoc.T2("Dialogs",  "TwiceAsNiceDialog_RightTitle", "bonus", bonusAmount);
			}
			else
			{
				bonusAmountLabel.text = ZLoc.T2("Dialogs", "IAPv2SpecialOffer");
			}
			bonusAmountLabel.gameObject.SetActive(true);
		}

		if (originalAmountLabel != null)
		{
			originalAmountLabel.text = ZLoc.T2("Dialogs",  "TwiceAsNiceDialog_LeftTitle", "amount", amount);
		}

		if (originalPriceLabel != null && string.IsNullOrEmpty(originalPrice) == false)
		{
			originalPriceLabel.text = ZLoc.T2("Dialogs", "TwiceAsNiceDialog_LeftPrice", "price", originalPrice);
		}
	}
}
