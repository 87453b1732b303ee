/*
 * Builds one scrolling page of in-app purchase cards for a single currency type inside an
 * IAPv2Dialog. Awake picks a layout version, clears the grid and calls RebuildIAPProductsPanel.
 * That method gathers packages from IAPManager, keeps those the store purchaser knows, and hands
 * each one to setupIAP, which instantiates a prefab card. Each card's purchase action raises the
 * static OnPackagePurchaseRequest event, starts the purchase and closes the dialog. The
 * inAppPurchaseCells list mirrors the grid's children and is emptied by ClearCells.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Wellezo.Payments.IAP;

[RequireComponent (typeof(SVDialog))]
public class IAPPage : MonoBehaviour
{	
	/// <summary>
	/// Receives the currency name, the store item id and the page type, which is "all" or
	/// "suggested".
	/// </summary>
	public delegate void PackagePurchaseRequestHandler(string currency, string packageId, string pageType);
	public static event PackagePurchaseRequestHandler OnPackagePurchaseRequest;
    
	public static void RaisePackagePurchaseRequest(string currency, string packageId, string pageType){
		
		// Invoking a field-like event with no subscribers throws NullReferenceException, so the
		// call is skipped when nobody listens.
		if (OnPackagePurchaseRequest != null)
        {
            OnPackagePurchaseRequest(currency, packageId, pageType);
        }
		
	}
	
	public UIGrid 			itemGrid;
	public GameObject 		scrollHitZone;
	/// <summary>
	/// All four prefab arrays are indexed by IAPversion - 1, so each needs an entry for every
	/// version in use.
	/// </summary>
	public GameObject[] 	cellPrefabs;
	public GameObject[]		cellstarterPackPrefabs;
	public GameObject[]		cellSalePrefabs;
	public GameObject[]		cellConsumables;
	public IAPPageCurrencyType currencyType;
	public IAPv2Dialog 		IAPDialog;
	
	[SerializeField]
	public int				IAPversion = 1;
	
	/// <summary>
	/// Holds the cards created by setupIAP in grid order; GetSpecialCellIndex reads index 1.
	/// </summary>
	private ArrayList 		inAppPurchaseCells;
	
	/// <summary>
	/// Card limit per layout version: version 1 shows up to 6 cards, version 2 up to 3.
	/// </summary>
	private static int[]	maxCells = { 6, 3 };
	/// <summary>
	/// Static, so it is shared by every IAPPage, and each Awake overwrites it with its own
	/// version's limit.
	/// </summary>
	private static int		kMaxCells = 6;
	
	[SerializeField]
	private bool showSpecial = true; 
	
	void Awake()
	{
		// Versions outside 1..maxCells.Length fall back to 1, which keeps the IAPversion - 1
		// indexing in range. For example, 2 gives kMaxCells = 3, and 5 becomes 1 and gives 6.
		if (IAPversion > IAPPage.maxCells.Length || IAPversion < 1) 
			IAPversion = 1;
		IAPPage.kMaxCells = IAPPage.maxCells[IAPversion - 1]; 
		
		ReinitializeCells();
		
		SVDialog svDialog = this.GetComponent<SVDialog>();
		if (svDialog != null)
		{
			// Closing through the SVDialog clears the cards via OnClose.
			svDialog.CloseDelegate = OnClose;
		}
		
		this.RebuildIAPProductsPanel(PlayerPurchaseTracker.Instance);
	}
	
	private void ReinitializeCells()
	{
		ClearCells();
		
		inAppPurchaseCells = new ArrayList();
	}
	
	void setupIAP(int cellIndex, PurchasableItem item, ProtoInAppPurchase protoPurchase)
	{
		InAppPurchaseCell newCell;
		
		// The prefab is chosen in priority order: starter pack, then sale, then consumables, then
		// the plain card. The starter pack applies only to the first card and only when surfacing
		// is on. It is picked by position 0, not by which package sits there.
		if( cellIndex == 0 && ShowStarterPack() )
		{
			GameObject cellObject = NGUITools.AddChild(itemGrid.gameObject, cellstarterPackPrefabs[IAPversion - 1]);
			newCell = cellObject.GetComponent<InAppPurchaseCell>();
		}
		else  if( IAPExtension.IAPHelper.IsOnSale(item) )	
		{			
			GameObject cellObject = NGUITools.AddChild(itemGrid.gameObject, cellSalePrefabs[IAPversion - 1]);
			newCell = cellObject.GetComponent<InAppPurchaseCell>();			
		}
		else if (protoPurchase.cardType == IAPCardType.Consumables)
		{
			GameObject cellObject = NGUITools.AddChild(itemGrid.gameObject, cellConsumables[IAPversion - 1]);
			newCell = cellObject.GetComponent<InAppPurchaseCell>();
		}
		else
		{
			GameObject cellObject = NGUITools.AddChild(itemGrid.gameObject, cellPrefabs[IAPversion - 1]);
			newCell = cellObject.GetComponent<InAppPurchaseCell>();
		}

		// Drag and press on the card are forwarded to scrollHitZone, so swiping over a card still
		// scrolls the page.
		UIForwardEvents forwarder = newCell.gameObject.AddComponent<UIForwardEvents>();
        forwarder.onDrag = forwarder.onPress = true;
		forwarder.target = scrollHitZone;
        
		newCell.gameObject.SetActive(false);
		inAppPurchaseCells.Add(newCell);
        newCell.gameObject.SetActive(true);
		
		float iconScale = (IAPversion == 1) ? 1.1f : 1.5f;
		
		// The closure captures item, protoPurchase and this page, so each card buys its own
		// package. It reports the request with page type "all" for version 1 and "suggested"
		// otherwise. It then starts the purchase with a bonus of 0 and closes the owning dialog if
		// one is set.
		Action purchaseDelegate = () => {
			if (!SocialManager.FastConnectivityCheck())
			{
		        SVGenericDialog.OpenLocalized("IAPOfflineTitle", "IAPOfflineBody", "OK");
			}
			
			RaisePackagePurchaseRequest(IAPManager.IAPPageCurrencyTypeToString(currencyType), item.Id, (IAPversion == 1 ? "all" : "suggested"));
			Legacy.Wellezo.Zdk.GameMECOManager.Singleton.PurchaseItem(protoPurchase, 0);
			if (IAPDialog != null)
				SVUIManager.Instance.CloseDialog(IAPDialog.gameObject, false);
		};
			
		newCell.Setup(item, protoPurchase, purchaseDelegate, iconScale);
			
		// The discount badge shows on every version 2 card and on version 1 cards with a nonzero
		// percentOff, but not while the starter pack is surfaced. Sale items use the percent-off
		// wording; all others use percent-more.
		if( IAPversion != 1 || protoPurchase.percentOff != 0 )
		{
			if( !ShowStarterPack() )
			{
				newCell.SetDiscount(protoPurchase.percentOff, IAPExtension.IAPHelper.IsOnSale(item) ? "IAPPercentOff" : "IAPPercentMore");
			}
		}
		if( IAPversion == 1 && !ShowStarterPack() && IAPManager.IsUsingOptimizedPackage(currencyType) )
		{
			newCell.SetOptPackageVisuals(cellIndex);
		}
	}
	
	/// <summary>
	/// A tap closes this page's own object through the UI manager and reports the gesture as
	/// handled; other gestures return false.
	/// </summary>
	public bool HandleGesture(SVGestureEvent gesture)
	{
		if (gesture is SVTapEvent)
		{
			SVUIManager.Instance.CloseDialog(this.gameObject, false);
			return true;
		}
		return false;
	}
	
	public void OnClose()
	{
		ClearCells();
	}
	
	void OnDestroy()
	{
		// Cards are cleared here only when the dialog is not already closing; on the closing path,
		// OnClose clears them instead. With no IAPDialog set, nothing is cleared here.
		if (this.IAPDialog != null)
		{  
			if (!this.IAPDialog.dialogClosing)
			{
				ClearCells();
			}
		}
	}
	
	void ClearCells()
	{
		if( itemGrid != null )
		{
			// Unity defers destruction to the end of the frame, so each child is unparented first.
			// That drops childCount at once, letting the loop reach the next child instead of
			// fetching the same one again.
			while(itemGrid.transform.childCount > 0)
			{
				Transform child = itemGrid.transform.GetChild(0);
				child.parent = null;
				NGUITools.Destroy(child.gameObject);
			}
		}
		
		if( inAppPurchaseCells != null )
		{
			inAppPurchaseCells.Clear();
		}
	}
	
	public void DisablePurchase()
	{
		for (int i = 0; i < inAppPurchaseCells.Count; i++)
		{
			InAppPurchaseCell cell = inAppPurchaseCells[i] as InAppPurchaseCell;
			cell.DisablePurchase();
		}
	}
	
	public void EnablePurchase()
	{
		for (int i = 0; i < inAppPurchaseCells.Count; i++)
		{
			InAppPurchaseCell cell = inAppPurchaseCells[i] as InAppPurchaseCell;
			cell.EnablePurchase();
		}
	}
	
	private void RebuildIAPProductsPanel(PlayerPurchaseTracker tracker)
	{
		if (tracker == null)
		{
			return;
		}
		
		InAppPurchaserBase inAppPurchaser =  InAppPurchasePackage.instance.InAppPurchaser;
		
		List<ProtoInAppPurchase> lstProtoInAppPurchases = new List<ProtoInAppPurchase>(0);
		List<ProtoInAppPurchase> lstValidInAppPurchases = new List<ProtoInAppPurchase>(0);

		ProtoInAppPurchase starterPack = IAPManager.GetStarterPack();		
		
		// Version 1 takes all packages for the currency. While a flash sale runs,
		// ReplaceSalePackages updates that list in place; otherwise sale items are dropped.
		// Version 2 asks for recommended packages and allows sale packages only while the flash
		// sale runs.
		if (IAPversion == 1)
		{
			lstProtoInAppPurchases = IAPManager.GetAllPackagesOfType(currencyType);
			if (!IAPManager.IsFlashSaleTimeExpired())
			{
				IAPManager.ReplaceSalePackages(lstProtoInAppPurchases);
			}
			else
			{
				List<ProtoInAppPurchase> lstNoSalePackages = new List<ProtoInAppPurchase>(0);
				foreach (ProtoInAppPurchase item in lstProtoInAppPurchases)
				{
					if (item.isSaleItem == false)
					{
						lstNoSalePackages.Add(item);
					}
				}
				lstProtoInAppPurchases = lstNoSalePackages;
			}
		}
		else if (IAPversion == 2)
		{
			lstProtoInAppPurchases = IAPManager.GetRecommendPackagesOfType(currencyType, 0, false, !IAPManager.IsFlashSaleTimeExpired());
		}
		
		// The starter pack takes the slot of the first Keys card and keeps its position; with no
		// Keys card the list is unchanged.
		if( ShowStarterPack() && starterPack != null )
		{
			int index = 0;
			while( index < lstProtoInAppPurchases.Count && lstProtoInAppPurchases[index].cardType != IAPCardType.Keys )
				index++;

			if( index < lstProtoInAppPurchases.Count )
			{
				lstProtoInAppPurchases.RemoveAt(index);
				lstProtoInAppPurchases.Insert(index, starterPack);
			}
		}
		
		// The cap applies before the store check, so a package unknown to the store shrinks the
		// page rather than pulling in a later one. With kMaxCells 3 and five packages, where the
		// second is unknown, two cards are built.
		for (int i = 0; i < lstProtoInAppPurchases.Count && i < IAPPage.kMaxCells; i++)
		{
			PurchasableItem purchasableItem = null;
			if (inAppPurchaser.PurchasableItemsById.TryGetValue(lstProtoInAppPurchases[i].itemCode, out purchasableItem) == true)
			{
				lstValidInAppPurchases.Add(lstProtoInAppPurchases[i]);
			}
		}

        if (IAPversion == 1)
        {
            // Version 1 orders cards by ascending amount of their first currency entry.
            lstValidInAppPurchases.Sort(
                delegate(ProtoInAppPurchase a, ProtoInAppPurchase b)
                {
                    return a.currencyAmounts[0].Value.CompareTo(b.currencyAmounts[0].Value);
                }
            );
        }

		// Evaluating the toggle expression may deactivate this page, and the next check reads that
		// state.
		ToggleActiveByExpression toggle = GetComponent<ToggleActiveByExpression>();
		if (toggle != null)
		{
			toggle.CheckExpression();
		}
		
		// The dialog removes and destroys an empty or inactive page.
		if (lstValidInAppPurchases.Count == 0 || !gameObject.activeSelf)
		{
			IAPDialog.RemovePage(this);
		}
		
		for (int i=0; i<lstValidInAppPurchases.Count; i++)
		{
			PurchasableItem purchasableItem = null;
			if (inAppPurchaser.PurchasableItemsById.TryGetValue(lstValidInAppPurchases[i].itemCode, out purchasableItem) == true)
			{
				setupIAP(i, purchasableItem, lstValidInAppPurchases[i]);
			}
		}
		
        // Runs after every card exists because it reads the card list.
        ActivateSpecialCard();
        itemGrid.Reposition();
	}
	
    private void ActivateSpecialCard()
    {
        // Applies only on version 2 pages with showSpecial set. The second card, if active, swaps
        // its generic visuals for the special group, except on the special-currency page.
        if (showSpecial && IAPversion == 2)
        {
            int specialCellIndex = GetSpecialCellIndex();
            if (specialCellIndex >= 0 && specialCellIndex < inAppPurchaseCells.Count)
            {
                InAppPurchaseCell specialCell = inAppPurchaseCells[specialCellIndex] as InAppPurchaseCell;
                if (currencyType != IAPPageCurrencyType.SpecialCurrency)
                {
                    if (specialCell.GenericGroup != null)
                    {
                        specialCell.GenericGroup.SetActive(false);
                    }
                    if (specialCell.SpecialGroup != null)
                    {
                        specialCell.SpecialGroup.SetActive(true);
                    }
                }
            }
        }
    }
	
    /// <summary>
    /// Returns 1 when a second card exists and is active, otherwise -1.
    /// </summary>
    private int GetSpecialCellIndex()
    {
        int specialCellIndex = -1;
        if (inAppPurchaseCells.Count > 1)
        {
			InAppPurchaseCell tempCell = inAppPurchaseCells[1] as InAppPurchaseCell;
			if (tempCell.gameObject.activeSelf)
				specialCellIndex = 1;
        }

        return specialCellIndex;
    }
	
	/// <summary>
	/// True only when a starter pack exists, the experiment variant is 2 or higher, this is the
	/// hard-currency page and starter-pack prefabs are assigned.
	/// </summary>
	private bool ShowStarterPack()
	{
		ProtoInAppPurchase starterPack = IAPManager.GetStarterPack();
		if( starterPack == null )
		{
			return false;
		}
		
		int testGroup = EosManager.Instance.GetExperimentVariantAsInt("tt_starterpack_surfacing");

		return testGroup >= 2
			&& currencyType == IAPPageCurrencyType.HardCurrency
			&& this.cellstarterPackPrefabs != null;
	}
}
