/*
 * Purchase panel card for hard currency. Awake subscribes to the engine's purchase enable and
 * disable events and OnDestroy removes the same handlers. Start builds the product panel, enables
 * purchasing and fills the banner with the hard-currency item's name and icon.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

public class RepeatBuyerMOTD : IAPPanel, IMotdData
{
	public SVLocLabel bannerLabel;
	public UISprite bannerIcon;

	#region IMotdData implementation

	public ProtoMotd MotdData { get; set; }

	public MotdMainDialog MotdMainDialog { get; set; }

	#endregion
	
	private void Awake()
	{
		SVEngineNotifications.DisablePurchaseEvent += DisableInAppPurchase;
		SVEngineNotifications.EnablePurchaseEvent += EnableInAppPurchase;
	}

	private void Start()
	{
		// Skips setup outside play mode.
		if (!Application.isPlaying)
			return;
		
		var dialog = GetComponent<SVDialog>();
		if (dialog != null)
		{
			dialog.CloseDelegate = OnClose;
		}

		RebuildIAPProductsPanel();
		EnableInAppPurchase();

		var itemId = IAPManager.IAPPageCurrencyTypeToString(IAPPageCurrencyType.HardCurrency);
		var item = ItemManager.Instance.GetItem(itemId);
		var itemNameToken = item.GetItemNameToken();
		bannerLabel.Localize("itemName", itemNameToken);
		if (bannerIcon != null)
		{
			var atlas = SVUIManager.Instance.GetAtlasForSpriteName(item.Icon);
			if (atlas != null)
			{
				// The scale is saved and restored because MakePixelPerfect resizes the sprite to
				// its pixel size.
				var scale = bannerIcon.transform.localScale;
				bannerIcon.atlas = atlas;
				bannerIcon.spriteName = item.Icon;
				bannerIcon.MakePixelPerfect();
				bannerIcon.transform.localScale = scale;
			}
		}
	}

	/// <summary>
	/// Any tap closes the dialog on this object and reports the gesture as handled.
	/// </summary>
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

	/// <summary>
	/// When this object is itself a dialog it closes itself; otherwise it closes the enclosing main
	/// dialog if one is set.
	/// </summary>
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
	}
}
