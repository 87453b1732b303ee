/*
 * Hosts the IAP pages in two lists: all offers in _genericPages and suggested offers in
 * _specialPages. It keeps the arrows, offer toggle, banner and snapped scroll panel matched to the
 * current page. Setup prunes inactive pages, sizes the grid, applies the offer mode and purchase
 * state, then calls SetPage. Arrow clicks, the offer toggle and panel snap notifications all go
 * through SetPage, which reports the view via OnViewPage. Awake subscribes to static notifications
 * and button events and OnDestroy removes them, so the two must stay paired.
 */
using UnityEngine;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using System;

using Wellezo.Payments.IAP;

[RequireComponent (typeof(SVDialog))]
public class IAPv2Dialog : MonoBehaviour 
{
	public delegate void ViewPageHandler(string currency, string pageType);
	public static event ViewPageHandler OnViewPage;

	public static void RaiseViewPage(string currency, string pageType)
	{

		if (OnViewPage != null)
		{
			OnViewPage(currency, pageType);
		}
	}	

 	public GameObject 				scrollablePanelController;
	[SerializeField]
	private List<IAPPage> 			_genericPages = new List<IAPPage>(0);
	[SerializeField]
	private List<IAPPage> 			_specialPages = new List<IAPPage>(0);
	private string					currencyTypeName;

	public UILabel bannerLabel;
	public UISprite	bannerIcon;

	public SVButtonCallDelegate 	leftNavigateButton;
	public SVButtonCallDelegate 	rightNavigateButton;
	public SVTab 					offerToggle;
	private bool 					showToggleButton = true;
    public UIGrid PageGrid;
    private bool hideHUD;

	/// <summary>
	/// True selects the generic page list and false the special one; isLastPage and SetPage read
	/// it.
	/// </summary>
	private bool _showAllOffers = false;
	/// <summary>
	/// Index into whichever page list is active; SetPage(int) also reads it as a currency type
	/// value.
	/// </summary>
	private int _pageIndex;
	/// <summary>
	/// Static flag that is true from Setup until this dialog is destroyed.
	/// </summary>
	public static bool IsDialogUp = false;
	/// <summary>
	/// Write-only; it also mirrors the mode onto the offer toggle.
	/// </summary>
	public bool ShowAllOffers
	{
		set{ _showAllOffers = value; offerToggle.IsActive = _showAllOffers;}
	}
	
	 void Awake()
	{
		SVEngineNotifications.PanelSnapped += OnPageChange;
		SVEngineNotifications.DisablePurchaseEvent += DisableInAppPurchase;
		SVEngineNotifications.EnablePurchaseEvent += EnableInAppPurchase;
		
		leftNavigateButton.Clicked += OnLeftClicked;
		rightNavigateButton.Clicked += OnRightClicked;
	}
	
	public void Setup(IAPPageCurrencyType pageName, bool showAllOffers, bool showToggle, bool hideHUD, bool purchaseEnabled = true)
    {
        RemoveHiddenPages(_genericPages);
        RemoveHiddenPages(_specialPages);

        // Each line of the grid holds as many pages as the longer of the two lists.
        PageGrid.maxPerLine = Math.Max(_genericPages.Count, _specialPages.Count);
        PageGrid.Reposition();

		ShowAllOffers = showAllOffers;
		
		this.showToggleButton = showToggle;
		if( !showToggleButton )
		{
			offerToggle.gameObject.SetActive(false);
		}
		
		IAPv2Dialog.IsDialogUp = true;
        this.hideHUD = hideHUD;
        if (hideHUD)
        {
			HUDTween.RaiseTween(HUDTweenType.disperse);
		}

		if (!purchaseEnabled)
		{
			this.DisableInAppPurchase();
		}
		else
		{
			this.EnableInAppPurchase();
		}
		
		SetPage(pageName);
		SnapBetweenRows();
	}
	
	private void EvaluateSpecialCurrencyAvailability()
	{
		ItemManager itemManager = ItemManager.Instance;
		if (itemManager == null)
		{
			return;
		}
		
		string itemName = GameProtoDatabase.GetSpecialCostCurrencyNames()[0];
		ProtoInventoryItem item = itemManager.GetItem(itemName);
		if (item == null)
		{
			return;
		}
		
		int currentLevel = SVLevelManager.Instance.Level;
		int currencyLevelUnlocked = System.Convert.ToInt32(item.levelUnlock);
		
		if (currentLevel < currencyLevelUnlocked)
		{
			Destroy(_genericPages[2].gameObject);
			_genericPages.RemoveAt(2);
		}
	}
	
    void RemoveHiddenPages(List<IAPPage> pages)
    {
        // Walks backward so RemoveAt does not shift entries still to be visited.
        for (int i = pages.Count-1; i >= 0; i--)
        {
            IAPPage page = pages[i];
            if (!page.gameObject.activeSelf)
            {
                pages.RemoveAt(i);
            }
        }
    }
    
	void UpdateArrows()
	{
		// Arrows hide at the ends, and each arrow's icon is set to the index of the page it leads
		// to.
		NGUITools.SetActive( leftNavigateButton.gameObject, !isFirstPage());
		NGUITools.SetActive( rightNavigateButton.gameObject, !isLastPage());	
		
		leftNavigateButton.GetComponent<SVToggleButtonIcon>().SetActiveIconIndex( _pageIndex-1);
		rightNavigateButton.GetComponent<SVToggleButtonIcon>().SetActiveIconIndex( _pageIndex+1);
	}
	
	private			bool isFirstPage()
	{
		return _pageIndex == 0;
	}
	
	private bool isLastPage()
	{
		return 	_showAllOffers ? 
			_pageIndex == _genericPages.Count -1
			: _pageIndex == _specialPages.Count -1;
		
	}
	
	private void OnLeftClicked(SVButtonCallDelegate del)
	{
		if( !isFirstPage())
		{
			// The decremented index is passed on as an IAPPageCurrencyType value.
			SetPage(--_pageIndex);
		}
	}
	
	private void OnRightClicked(SVButtonCallDelegate del)
	{
		if( !isLastPage())
		{
			SetPage(++_pageIndex);
		}
	}
	
	private void OnOfferToggleClicked()
	{
		ShowAllOffers = !_showAllOffers;
		SetPage(_pageIndex);
		SnapBetweenRows();
	}
	
	/// <summary>
	/// Snaps with horizontal movement and target clamping switched off, then turns horizontal
	/// movement back on; clamping stays off.
	/// </summary>
	public void SnapBetweenRows()
	{
		SVSnappedPanel scrollingPanel = scrollablePanelController.GetComponent<SVSnappedPanel>();
		scrollingPanel.TargetClampingEnabled = false;
		scrollingPanel.Horizontal = false;
		scrollingPanel.SnapNow();
		scrollingPanel.Horizontal = true;
	}

	private void SetPage(int index)
	{
		SetPage( (IAPPageCurrencyType) index);
	}
	
	public void SetPage(IAPPageCurrencyType pageType)
	{
		// The offer toggle is hidden on special-currency and consumables pages; elsewhere it
		// reappears only if Setup allowed it.
		if(( pageType == IAPPageCurrencyType.SpecialCurrency) || (pageType == IAPPageCurrencyType.Consumables))
		{
			offerToggle.gameObject.SetActive( false);
		}
		else if( showToggleButton)
		{
			offerToggle.gameObject.SetActive( true);
		}
		
		currencyTypeName = IAPManager.IAPPageCurrencyTypeToString(pageType);
	
		RaiseViewPage(currencyTypeName, (_showAllOffers ? "all" : "suggested"));
	
		SVSnappedPanel scrollingPanel = scrollablePanelController.GetComponent<SVSnappedPanel>();

		// The banner item is looked up by the currency's string name.
		ProtoInventoryItem item = ItemManager.Instance.GetItem(currencyTypeName);
		ILocalizerToken nameToken = item.GetItemNameToken();

		bannerLabel.text = ZLoc.T2("Dialogs", "IAPGetMore", new object[] { "itemName", nameToken });
		
		if (bannerIcon != null)
		{
			// MakePixelPerfect resets the sprite size, so the scale saved here is restored
			// afterwards.
			UnityEngine.Vector3 scale = bannerIcon.transform.localScale;
			UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(item.Icon, null);
			if (atlas != null)
			{
				bannerIcon.atlas = atlas;
				bannerIcon.spriteName = item.Icon;
				bannerIcon.MakePixelPerfect();
				bannerIcon.transform.localScale = scale;
			}
		}
		
		_pageIndex = (int)pageType;

		// The currency value is clamped to the last index of the active list; for example, value 3
		// with two suggested pages gives index 1.
		_pageIndex = _showAllOffers ? 
			Math.Min(_pageIndex, _genericPages.Count -1)
			: Math.Min(_pageIndex, _specialPages.Count -1);
		
		scrollingPanel.SelectedItem = _showAllOffers ?
			_genericPages[_pageIndex].transform
			: _specialPages[_pageIndex].transform;
		
		UpdateArrows();
	}

	public void RemovePage( IAPPage page )
	{
		_genericPages.Remove(page);
		_specialPages.Remove(page);

		// The page's whole GameObject is destroyed, so its card leaves the grid.
		Destroy(page.gameObject);
	}
	
	private void OnPageChange(GameObject panel, GameObject page)
	{
		// When the panel snaps onto a page, the dialog follows that page's currency type.
		IAPPage iap = page.GetComponent<IAPPage>();
		if( iap != null)
		{
			SetPage(iap.currencyType);
		}
	}
	
	public bool HandleGesture(SVGestureEvent gesture)
    {
        if (gesture is SVTapEvent)
        {
            SVUIManager.Instance.CloseDialog(this.gameObject, false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Set once OnDialogClosing runs. IAPPage.OnDestroy reads it to skip clearing, and OnDestroy
    /// here resets the HUD only when it is true.
    /// </summary>
    public bool dialogClosing { get; private set; }

    void OnDialogClosing()
    {
        dialogClosing = true;
    }

	void OnDestroy()
    {
		IAPv2Dialog.IsDialogUp = false;
		SVEngineNotifications.PanelSnapped -= OnPageChange;		
		SVEngineNotifications.DisablePurchaseEvent -= DisableInAppPurchase;
		SVEngineNotifications.EnablePurchaseEvent -= EnableInAppPurchase;	
		
		leftNavigateButton.Clicked -= OnLeftClicked;
		rightNavigateButton.Clicked -= OnRightClicked;

        SVGameNotifications.RaiseIAPDialogClosed();
        // The HUD tween is reset only if Setup hid the HUD and the dialog is closing.
        if (hideHUD && this.dialogClosing)
        {
            HUDTween.RaiseReset(HUDTweenType.disperse);
        }
	}
	
	/// <summary>
	/// Applies to both lists; the helpers skip null entries.
	/// </summary>
	private void DisableInAppPurchase()
	{
		foreach (IAPPage page in this._genericPages)
		{
			DisablePurchase(page);
		}
		foreach (IAPPage page in this._specialPages)
		{
			DisablePurchase(page);
		}
	}
	
	private void DisablePurchase(IAPPage page)
	{
		if (page != null)
		{
			page.DisablePurchase();
		}
	}
	
	private void EnableInAppPurchase()
	{
		foreach (IAPPage page in this._genericPages)
		{
			EnablePurchase(page);
		}
		foreach (IAPPage page in this._specialPages)
		{
			EnablePurchase(page);
		}
	}
	
	private void EnablePurchase(IAPPage page)
	{
		if (page != null)
		{
			page.EnablePurchase();
		}
	}
}
