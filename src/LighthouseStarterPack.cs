/*----------------------------------------------------------------
* FileName: LighthouseStarterPack.cs
* Description: Controller class for lighthouse StarterPack asset
*-------------------------------------------------------------*/

using System;
using UnityEngine;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;
using Wellezo.Payments.IAP;

public class LighthouseStarterPack : MonoBehaviour, IMotdData
{
    // === Accessors ===
    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }
    public string ItemCode { get; set; }

    /// <summary>
    /// Read through the package singleton on every access, never cached.
    /// </summary>
    private InAppPurchaserBase InAppPurchaser
    {
        get { return InAppPurchasePackage.Instance.InAppPurchaser; }
    }

    // === Meta Data ===
    public static string DidBuyStarterPack = "DidBuyStarterPack";

    // === Assets ===
    public UISprite[] currencyTypes;
    
    public int amountOld;
    public UILabel costLabel;
    public UILabel percentOffLabel;
    public UILabel amountNewLabel;
    public UILabel amountOldLabel;
    public UILabel[] nameLabels;

    // === Asset Data ===
    private ProtoInAppPurchase _iapData;

	// === Functions ===

    private void Start()
    {

        if (!Application.isPlaying)
        {
            return;
        }

		// The card path takes its purchase proto id from cardDataProtoId; the legacy path uses the
		// IAPStarterPack setting.
		if (MotdData != null )
		{
			// If we are going through the Card MOTD path, MotdData.cardDataProtoId is required and referentially used here
			// for a ProtoInAppPurchase data
			_iapData = SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(MotdData.cardDataProtoId);
        	// If no proto is found, ItemCode stays unset and RebuildIAPProductsPanel then
        	// dismisses the card.
        	if (_iapData != null)
        	{
            	ItemCode = _iapData.itemCode;
			}
        }
		else
		{
			// This is the old path, and we expect a protoId to switch the IAPStarterPack setting
			string itemId = (string)SVProtoDatabase.GetSetting("IAPStarterPack");
			_iapData = SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>( itemId );
			if (_iapData != null)
			{
				ItemCode = _iapData.itemCode;
			}
		}

        // call OnClose() on the dialog when closing
        SVDialog dialog = base.GetComponent<SVDialog>();
        if (dialog != null)
        {
            dialog.CloseDelegate = OnClose;
        }

		// setupCurrencyInfoMore cannot be run in SVLocLabel.Localize, because when the IAP browser closes and LSP is open it 
		// causes the UI to open the DiscoDialog.
		RebuildIAPProductsPanel();
    }

    private void OnPurchaseClick()
    {
        // Offline taps show a toaster and never start the purchase.
        if (!NetStatus.IsOnline())
        {
			ToasterHelper.ShowMDSToaster();
			return;
        }

		StatManager.Instance.TrackCount( "hud_clicks", "motd", "starter_pack", "click_to_purchase", ItemCode);

        // Purchase already closes the panel, so the ClosePanel below runs a second time.
        Purchase();
        ClosePanel();
    }

    private void OpenIAPDialog()
    {
        IAPManager.OpenBuyPage(IAPPageCurrencyType.HardCurrency);
    }

    private void Purchase()
    {
        if (_iapData != null)
        {
			Legacy.Wellezo.Zdk.GameMECOManager.Singleton.PurchaseItem(_iapData, 0);
        }

        if (MotdMainDialog != null)
        {
            MotdMainDialog.DismissCardNow(this);
        }
        

		ClosePanel();
    }

    private void RebuildIAPProductsPanel()
    {
        bool validModel = false;
        
        // Any exception leaves validModel false, which dismisses the card instead of showing
        // half-filled labels.
        try
        {
            // loop through each item in the dictionary
            var allItems = SVProtoDatabase.GetDataByType<ProtoInAppPurchase>(true);
            {
                int cumulativeCurrency = 0;
                foreach (var pair in allItems)
                {
                    ProtoInAppPurchase proto = pair.Value;
                    if (proto.showToUser && proto.itemCode == ItemCode)
                    {
						PurchasableItem purchasableItem = null;
						// Price text only exists once the store has returned this product;
						// otherwise the card is dismissed.
						if (this.InAppPurchaser.PurchasableItemsById.TryGetValue(ItemCode, out purchasableItem) )
						{
                            string amount = purchasableItem.DisplayPrice;

							string costLocStr = ZLoc.T2("Dialogs", "LighthouseStarterPack_CTA", "amount", amount);
							costLabel.text = costLocStr;

							// Localize percentOffLabel in place (just the percent number, not the preceeding text)
							if (percentOffLabel != null)
							{
								SVLocLabel sLocLabel = percentOffLabel.GetComponent<SVLocLabel>();
								if (sLocLabel != null)
								{
									sLocLabel.Localize("number", proto.percentOff);
								}
							}

							int currencyIndex = 0;
							
							foreach (var kvpair in proto.currencyAmounts)
							{
								ItemManager itemM = ItemManager.Instance;
								ProtoInventoryItem item = itemM.GetItem(kvpair.Key);
								if (purchasableItem != null)
								{
									if (currencyTypes.Length > currencyIndex && null != currencyTypes[currencyIndex])
									{
										currencyTypes[currencyIndex].SetSprite(item.Icon, true, true, false, null);
									}
									
									ILocalizerToken currencyLoc = item.GetItemNameToken(kvpair.Value);
									
									// Keys are 1-based, for example
									// "LighthouseStarterPack-Reward2" with rewardAmount2 and
									// reward2 for the second currency.
									string s = ZLoc.T2("Dialogs", "LighthouseStarterPack-Reward" + (currencyIndex + 1),
										"rewardAmount" + (currencyIndex + 1), kvpair.Value,
										"reward" + (currencyIndex + 1), currencyLoc);
									
									if (nameLabels.Length > currencyIndex && nameLabels[currencyIndex]!=null)
									{
										nameLabels[currencyIndex].text = s;
									}

									// The amounts of all currencies are summed, for example 500 +
									// 100 = 600, for the new-amount label.
									cumulativeCurrency += kvpair.Value;
									currencyIndex++;
								}
							}

							//assume those not set are of different currencies and they are not shown in the currencyAmounts for that reason
							for (var i = currencyIndex; i < nameLabels.Length; i++)
							{
								if (nameLabels[i]!=null)
								{
									nameLabels[i].text = string.Empty;
								}
							}

							//assume a string is allways there
							string amountTempString = ZLoc.T2("Dialogs", "LighthouseStarterPack-amountOldLabel", "amountOld", amountOld);
							if (amountOldLabel != null && !string.IsNullOrEmpty(amountTempString))
							{
								amountOldLabel.text = amountTempString;
							}
							amountTempString = ZLoc.T2("Dialogs", "LighthouseStarterPack-amountNewLabel", "amountNew", cumulativeCurrency);
							if (amountNewLabel != null && !string.IsNullOrEmpty(amountTempString))
							{
								amountNewLabel.text = amountTempString;
							}

							validModel = true;
						}
					}
				}
			}
        }
		catch (Exception)
		{
		}
		
		if (validModel==false && MotdMainDialog!=null)
        {
            MotdMainDialog.DismissCardNow(this);
        }
    }

    // This allows the picks menu to dismiss any of the child items. So if the user taps on the (?) icon
    // of this card will launch a popup and it should dismiss that message instead of the entire card.
    public bool HandleGesture(SVGestureEvent gesture)
    {
        // Any tap closes only this object's dialog, not MotdMainDialog, and reports the gesture as
        // handled.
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
        // Certain Cards will be in their own Dialog, see TourneyCountdownTimerMOTD.cs for an example
        SVDialog dialog = GetComponent<SVDialog>();
        if (dialog == null)
        {
            if (MotdMainDialog != null)
            {
                SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
            }
        }
        else
        {
            SVUIManager.Instance.CloseDialog(gameObject);
        }
    }        
}
