using UnityEngine;
using Wellezo.Payments.IAP;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// Button to handle clicking on an IAP deal and taking you to the purchase dialog.
/// </summary>
public class ButtonOpenInAppPurchaseDialog : SVButtonAction 
{
	public SVDialog inAppPurchaseDialogPrefab;
	public IAPPageCurrencyType pageName;
	public bool isQueued = false;
	public bool forceHideHUD = false;
	public bool leaveDialogOpen = false;
	public float toasterTimeout = 3f;
	private const string PERF_TRACK_OPEN = "Open_IAPv2Dialog";

	/// <summary>
	/// Read fresh on every use, so it may be null before the package sets it up.
	/// </summary>
	private InAppPurchaserBase InAppPurchaser
	{
		get { return InAppPurchasePackage.instance.InAppPurchaser; }
	}

	protected override void PerformAction () 
	{
		base.PerformAction ();

		// Test for IAP configs, needed for testing when there's no network connection
		if (!SocialManager.FastConnectivityCheck())
		{
			SVGenericDialog.OpenLocalized ("IAPOfflineTitle", "IAPOfflineBody");
		}
		else if (InAppPurchaser == null || InAppPurchaser.PurchasableItemsById == null || InAppPurchaser.PurchasableItemsById.Count == 0)
		{
			ToasterHelper.ShowInfoToaster (ZLoc.T2("Dialogs", "MECO_None_Item"), toasterTimeout);
		}
		else
		{
			OpenBuyPage(false, true);
		}
	}

	private void OpenBuyPage(bool showAllOffers, bool showToggleButton)
	{
		//Blitz dialog already open, don't send user to the IAP page
		if (IAPv2Dialog.IsDialogUp)
		{
			return;
		}

		//Close base-level dialog
		SVDialog parentDialog = null;
		// Walks up from this button to the nearest SVDialog, which is closed unless
		// leaveDialogOpen is set.
		for (Transform pTrans = transform; parentDialog == null && pTrans != null; pTrans = pTrans.parent)
			parentDialog = pTrans.gameObject.GetComponent<SVDialog> ();
		if (parentDialog != null && leaveDialogOpen == false)
		{
			SVUIManager.Instance.CloseDialog (parentDialog.gameObject);
		}

		if(IAPManager.UseNewDialog())
		{
			SVUIManager.Instance.QueueCustomDialog<BuyPageDialog>(delegate(GameObject dialog, object data) {
				if(dialog != null)
				{
					BuyPageDialog dlg = dialog.GetComponent<BuyPageDialog>();
					if(dlg != null)
					{
						dlg.Initialize (null);
					}
				}
			});
		}
		else
		{
			// show the iap main dialog

			StatManager.Instance.InitTrackPerf(PERF_TRACK_OPEN);

            //hold the loading of IAP dialog until the parent dialog
            //has snapped into place. Causes the IAP dialog to open
            // sooner than it should.
            SVEngineNotifications.PanelSnapped += FirstLoadPanelSnappedHandler;

			// only hide hud in certain cases
			bool hideHUD = !SVUIManager.Instance.AnyOpenDialogs() ;
			hideHUD |= forceHideHUD;

			SVUIManager.Instance.QueueOrOpenDialog(inAppPurchaseDialogPrefab, isQueued, delegate(GameObject dialog, object data)
	        {
				// Assumes the prefab carries IAPv2Dialog; otherwise Setup throws.
				IAPv2Dialog inAppPurchaseDialog = dialog.GetComponent<IAPv2Dialog>();
				inAppPurchaseDialog.Setup(pageName, true, showToggleButton, hideHUD, Legacy.Wellezo.Zdk.GameMECOManager.Singleton.IsPurchaseAllowed);
         	});
		}
	}

    public void FirstLoadPanelSnappedHandler(GameObject panel, GameObject gameObject)
    {
        SVEngineNotifications.PanelSnapped -= FirstLoadPanelSnappedHandler;
        StatManager.Instance.CompleteTrackPerf(PERF_TRACK_OPEN);
    }
}
