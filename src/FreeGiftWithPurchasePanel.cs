/*
 * Limited-time purchase panel that pairs one in-app package with a free gift. Start loads the
 * package named by the card, then shows its store price and its contents. It also shows the free
 * gift and listens for purchase success. If no store price is found, the card is dismissed. The
 * timeLeft property is observed each second for the countdown and hides the timer once it reaches
 * zero. A purchase of the matching package sets the gift flag, ends the time limit and starts the
 * card's cooldown, then closes the panel.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using System.Collections.Generic;
using UnityEngine;

public class FreeGiftWithPurchasePanel : ViewModelBase, IMotdData
{
    public GameObject          TimerGroup;
    public UILabel             TimerLabel;
    /// <summary>
    /// Not read or written by the code in this class.
    /// </summary>
    private     long             _lastTimeLeft;
	private ProtoInAppPurchase iapData = null;

    public ProtoMotd   MotdData  { get; set; }
    public MotdMainDialog MotdMainDialog {get;set;}

    //Purchase Panel Stuff
    public GameObject costLabel;

    //Free Item Stuff
    public UISprite FreeGiftIcon;
    public UILabel FreeGiftAmount;
    public UILabel FreeGiftName;

    public UISprite[] ItemImageSlots;
    public UILabel[] ItemNameSlots;
    public UILabel[] ItemAmountSlots;

    /// <summary>
    /// Store-side purchaser whose items supply the localized display price for the package.
    /// </summary>
    private Wellezo.Payments.IAP.InAppPurchaserBase InAppPurchaser {
        get { return Wellezo.Payments.IAP.InAppPurchasePackage.instance.InAppPurchaser; }
    }

    void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (MotdData != null)
        {
            // The card's data proto id names the ProtoInAppPurchase this panel sells; iapData
            // stays null without card data.
            iapData = SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(MotdData.cardDataProtoId);
        }

        SVDialog dialog = this.GetComponent<SVDialog>();
        if (dialog != null)
        {
            dialog.CloseDelegate = OnClose;
        }

		// The expiration must be started before refresh and the timeLeft check below, which both
		// read runtimeLimitedTimeExpiration.
		MotdManager.Instance.StartLimitedTimeExpiration(MotdData);

		//second, rebuild the product panel
		RebuildIAPProductsPanel();

		//Third, Setup item images
		SetupItemImages ();

		//Fourth, setup reward item
		SetupFreeReward ();

		//and register for messages
		Legacy.Wellezo.Zdk.GameMECOManager.PurchaseSuccessful += OnPurchaseSuccessful;

		//start up binding
		refresh();
		// Hides the timer at once for an expired or unset countdown, instead of waiting for the
		// first observed update.
		if ( timeLeft <= 0 )
		{
			TimerGroup.SetActive( false );
		}
	
        if (!IsInitialized)
		{
            Initialize(null, null);
		}
    }

    void OnDestroy()
    {
        Legacy.Wellezo.Zdk.GameMECOManager.PurchaseSuccessful -= OnPurchaseSuccessful;
    }

    private void SetupFreeReward()
    {
        //setup stuff
        string itemId = FreeGiftWithPurchase.GetFreeGiftItem();
        // The gift lookup runs a second time for the call; nothing is shown when no gift item is
        // set.
        if( itemId != null )
            SetImageNameAmount(FreeGiftIcon, FreeGiftName, FreeGiftAmount, FreeGiftWithPurchase.GetFreeGiftItem(), FreeGiftWithPurchase.GetFreeGiftAmount());
    }

    /// <summary>
    /// Resolves the id as an inventory item first. Otherwise it tries mill, decoration and hero
    /// protos, and a later match overwrites the sprite and name set by an earlier one. A hero
    /// replaces the sprite with an attached 3D visual on the sprite's parent. The amount label
    /// reads "x5" for an amount of 5. With a null image, the name label is left empty.
    /// </summary>
    public static void SetImageNameAmount(UISprite image, UILabel nameLbl, UILabel amountLbl,  string itemID, int amount)
    {
        string displayName = string.Empty;
        if (image != null)
        {
            ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemID);
            if (item != null)
            {
                image.SetSprite(item.Icon);
                displayName = ZLoc.T2("Dialogs", "FS_Item", "item", item.GetItemNameToken(amount));
            }
            else
            {
                IProtoMarketItem marketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemID);
                if (marketItem != null)
                {
                    var existingItems = SVEntitiesManager.GetWorldEntitiesByGroupName(marketItem.groupName);
                    int itemCount = existingItems.Count;
                    // Group-limited market items pick the next numbered variant by replacing the
                    // last two characters of the id. For example, with 2 entities already in the
                    // world and a limit of 5, the suffix becomes "03".
                    if (marketItem.groupLimit > 0 && itemCount < marketItem.groupLimit)
                    {
                        itemID = itemID.Substring(0, itemID.Length-2) + (itemCount+1).ToString("D2");
                        marketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemID);
                    }
                }

                ProtoMill mill = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(itemID);
                ProtoDecoration decoration = SVProtoDatabase.GetDataByTypeAndId<ProtoDecoration>(itemID);
                ProtoHero hero = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(itemID);

                if (mill != null)
                {
                    image.SetSprite(mill.icon, true);
                    displayName = ZLoc.T2("Dialogs", "FS_Item", "item", mill.GetItemNameToken(amount));
                }
                if (decoration != null)
                {
                    image.SetSprite(decoration.icon, true);
                    displayName = ZLoc.T2("Dialogs", "FS_Item", "item", decoration.GetItemNameToken(amount));
                }
                if( hero != null )
                {
                    GameObject visual = image.cachedTransform.parent.gameObject;
                    UIHelper.AttachVisual(visual, hero.id, "ui_idle_01");
                    visual.transform.localScale = Vector3.one * 1.5f;
                    visual.transform.localPosition = new Vector3( 0.0f, -24.0f, -80.0f );
                    visual.transform.localRotation = Quaternion.Euler(0.0f, 200.0f, 0.0f);
                    image.gameObject.SetActive( false );
                    displayName = hero.GetItemName();
                }
            }
            // Resizes the sprite to its source pixel size after the sprite change.
            image.MakePixelPerfect();
        }
        if (nameLbl != null)
        {
            nameLbl.text = displayName;
        }
        if (amountLbl != null)
        {
            amountLbl.text = string.Format("x{0}", amount);
        }
    }

    /// <summary>
    /// Fills the slots in the order the currency amounts are enumerated and stops when either the
    /// image or the amount slots run out.
    /// </summary>
    private void SetupItemImages()
	{
        if (iapData != null && ItemImageSlots != null && ItemAmountSlots != null)
		{
            int item = 0;
            if (iapData.currencyAmounts == null)
            {
                return;
            }
			foreach (KeyValuePair<string, int> currAmt in iapData.currencyAmounts)
			{
				if( item >= ItemImageSlots.Length || item >= ItemAmountSlots.Length )
				{
					break;
				}
                var image = ItemImageSlots[item];
                var nameLbl = ItemNameSlots[item];
                var amtLbl = ItemAmountSlots[item];
                SetImageNameAmount(image, nameLbl, amtLbl, currAmt.Key, currAmt.Value);
				item++;
			}
		}
	}

	void OnPurchaseClick()
	{
        if(MotdData != null)
        {
            // The click is counted before the package and network checks, so clicks that cannot
            // buy are counted too.
            StatManager.Instance.TrackCount("hud_clicks", "motd", MotdData.id, "click_purchase", 1);
		}

		if (iapData == null)
		{
			return;
		}

        if (!NetStatus.IsOnline())
        {
            // Offline players get a toaster for 5 seconds instead of a purchase attempt.
            ToasterHelper.ShowMDSToaster(5f);
        }
        else
        {
            Purchase(iapData);
        }
    }

    void Purchase(ProtoInAppPurchase iapData)
    {
        // The gift item and amount travel with the purchase as "item,amount".
        string marketingData = FreeGiftWithPurchase.GetFreeGiftItem() + "," + FreeGiftWithPurchase.GetFreeGiftAmount();
        Legacy.Wellezo.Zdk.GameMECOManager.Singleton.PurchaseItem(iapData, 0, marketingData);
    }


    void OnPurchaseSuccessful(string purchasedItemCode, ProtoInAppPurchase protoInAppPurchase)
    {
        // Matching uses Contains, so any purchased code that includes the package's item code
        // counts.
        if (purchasedItemCode.Contains(iapData.itemCode))
        {
            FreeGiftWithPurchase.SetPurchaseFlag();

            // Clearing the expiration and the viewed flag before the manual cooldown ends the
            // current time-limited showing.
            MotdData.runtimeLimitedTimeExpiration = 0;

            MotdData.runtimeViewed = false;
            MotdManager.Instance.BeginManualCooldown(MotdData);
            ClosePanel();
        }
    }


	/// <summary>
	/// Scans only packages flagged as shown to the user for the one whose item code matches
	/// iapData. That package's store display price goes on the cost label. Without a store price,
	/// including when iapData is null, the card is dismissed.
	/// </summary>
	private void RebuildIAPProductsPanel()
	{
		bool found = false;
		Dictionary<string, ProtoInAppPurchase> dataByType = SVProtoDatabase.GetDataByType<ProtoInAppPurchase>(true);
		
		foreach (KeyValuePair<string, ProtoInAppPurchase> keyValuePair in dataByType)
		{
			ProtoInAppPurchase val = keyValuePair.Value;
			
			if (!val.showToUser)
			{
				continue;
			}
			if (iapData == null)
			{
				continue;
			}

			if (val.itemCode == iapData.itemCode)
			{
				Wellezo.Payments.IAP.PurchasableItem purchasableItem = null;
				if (InAppPurchaser.PurchasableItemsById.TryGetValue(iapData.itemCode, out purchasableItem))
				{
                    if (costLabel != null)
					    costLabel.GetComponent<UILabel>().text = purchasableItem.DisplayPrice;
					found = true;
				}
			}
			else
			{
				continue;
			}
		}
		
		if (!found && this.MotdMainDialog != null)
		{
			this.MotdMainDialog.DismissCardNow(this);
		}
	}

	public bool HandleGesture(SVGestureEvent gesture)
	{
	    if (gesture is SVTapEvent)
	    {
            // close dialog
            SVUIManager.Instance.CloseDialog(gameObject);
            return true;
        }
		return false;
	}

    public void OnClose()
    {
    }

    void OnCloseClick()
	{
		ClosePanel ();
	}

	public void ClosePanel()
	{
        if (this.MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
        }
	}

    private void refresh()
    {
        // Without a timer label there is no binding to update, so no change is announced.
        if (this.TimerLabel == null)
        {
            return;
        }

        NotifyPropertyChanged("timeLeft");
    }

    /// <summary>
    /// Re-read each second by the observer. Remaining time is clamped at 0, and reaching 0 hides
    /// the timer group as a side effect.
    /// </summary>
    [Observe(ObserveFrequency.Second)]
    public float timeLeft
    {
        get
        {
            float result = Mathf.Max(0, (int)MotdManager.SecondsUntil(MotdData.runtimeLimitedTimeExpiration));
            if (result == 0)
            {
                TimerGroup.SetActive(false);
            }
            return result;
        }
    }
    
}
