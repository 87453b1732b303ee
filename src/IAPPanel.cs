/*
 * Fills a fixed, scene-assigned set of hard-currency purchase cards instead of spawning them.
 * RebuildIAPProductsPanel picks the packages, defaulting to IAPManager's recommendations. setupIAP
 * binds each package to the cell at the same index and hides cells whose package the store
 * purchaser does not know. Subclasses react to a purchase by overriding OnPurchaseRequest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;



using Wellezo.Payments.IAP;

public class IAPPanel : ViewModelBase
{
	public InAppPurchaseCell[] inAppPurchaseCells;
	
	private const IAPPageCurrencyType currencyType = IAPPageCurrencyType.HardCurrency;
	
	InAppPurchaserBase InAppPurchaser
    {
        get
        {
            return InAppPurchasePackage.instance.InAppPurchaser;
        }
    }
	
	void setupIAP(int cellIndex, ProtoInAppPurchase protoPurchase)
	{
		InAppPurchaseCell newCell = inAppPurchaseCells[cellIndex];
		PurchasableItem item = null;
		
		if(InAppPurchaser.PurchasableItemsById.TryGetValue( protoPurchase.itemCode, out item) == false)
		{
			newCell.gameObject.SetActive(false);
			return;
		}
		
		newCell.gameObject.SetActive(true);
		
		// The purchase uses the cell's own BonusAmount, then notifies subclasses with the store
		// item id.
		Action purchaseDelegate = () => {	
			if (!SocialManager.FastConnectivityCheck())
			{
		        SVGenericDialog.OpenLocalized("IAPOfflineTitle", "IAPOfflineBody", "OK");
			}
			
			Legacy.Wellezo.Zdk.GameMECOManager.Singleton.PurchaseItem(protoPurchase, newCell.BonusAmount);
			OnPurchaseRequest(item.Id);
		};
		
		newCell.Setup(item, protoPurchase, purchaseDelegate);
	}
	
	protected void DisableInAppPurchase()
	{
		for (int i = 0; i < this.inAppPurchaseCells.Length; i++) {
			InAppPurchaseCell cell = inAppPurchaseCells[i];
			cell.DisablePurchase();
		}
	}
	
	protected void EnableInAppPurchase()
	{
		for (int i = 0; i < this.inAppPurchaseCells.Length; i++) {
			InAppPurchaseCell cell = inAppPurchaseCells[i];
			cell.EnablePurchase();
		}
	}
	
	protected void RebuildIAPProductsPanel(List<ProtoInAppPurchase> iapToShow = null)
	{
		PlayerPurchaseTracker tracker = PlayerPurchaseTracker.Instance;
		if (tracker == null)
		{
			return;
		}

		if (iapToShow == null)
		{
			iapToShow = IAPManager.GetRecommendPackagesOfType(currencyType, 0, false, true);
		}
		
		// A single package on a three-cell panel goes in the middle cell, and both side cells are
		// hidden.
		if (iapToShow.Count == 1 && inAppPurchaseCells.Length == 3)
		{
			setupIAP(1, iapToShow[0]);
			inAppPurchaseCells[0].gameObject.SetActive(false);
			inAppPurchaseCells[2].gameObject.SetActive(false);
		}
		else
		{
			// Fills min(package count, cell count) cells; cells past the package count keep
			// whatever state they had.
			for (int index = 0; index < iapToShow.Count && index < inAppPurchaseCells.Length; index++)
			{
				setupIAP(index, iapToShow[index]);
			}
		}
	}
	
	protected virtual void OnPurchaseRequest(string itemCode)
	{
		// To be overwritten
	}
}
