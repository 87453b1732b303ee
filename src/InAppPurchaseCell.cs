/*
 * Base component for a single purchase card, with labels, icon, discount badge and a purchase
 * button. Subclasses fill the card in Setup and keep the purchase action in _purchaseDelegate.
 * OnPurchaseClick runs that action only when online. Pages and panels switch buying off and on
 * through DisablePurchase and EnablePurchase, which toggle the button's UIButton.
 */
using UnityEngine;
using System;
using Legacy.Wellezo.Zdk.ZLocalization;
using Wellezo.Payments.IAP;

public class InAppPurchaseCell : MonoBehaviour 
{
	public const string PERCENT_MORE_LOC_KEY = "IAPPercentMore";
	public const string PERCENT_OFF_LOC_KEY = "IAPPercentOff";
	public const string POPULAR_LOC_KEY = "IAPv2PopularOffer";
	
	/// <summary>
	/// IAPPanel reads this and passes it to the purchase call; only subclasses set it.
	/// </summary>
	public int BonusAmount {get; protected set;}
	
	public UILabel nameLabel;
	public UILabel priceLabel;
	public UILabel currencyAmounts;
	
	public UILabel currencyBonusAmounts;
	
	public UILabel currencyOldAmounts;
	public UISprite icon;
	
	public UILabel nameLabelSpecial;
    protected string _code;
	
	/// <summary>
	/// Alternate visuals: IAPPage.ActivateSpecialCard hides GenericGroup and shows SpecialGroup on
	/// the highlighted card.
	/// </summary>
	public GameObject GenericGroup;
	public GameObject SpecialGroup;
	
	public UISprite percentOffBG;
    public UILabel percentOff;
    public UILabel percentOffSpecial;

	
	public SVButtonCallDelegate		purchaseButton;
	protected Action				_purchaseDelegate;
	
	/// <summary>
	/// Does nothing here; subclasses override it to bind the item, prices and delegate.
	/// </summary>
	public virtual void Setup(PurchasableItem item, ProtoInAppPurchase protoPurchase, Action purchaseDelegate, float iconScale = 1f) {}

	public virtual void SetOptPackageVisuals(int cellIndex) {}

	/// <summary>
	/// Fills whichever discount labels are assigned. The format is a localization key taking a
	/// number, so 20 with IAPPercentOff fills in 20. Zero shows the lowest-price text instead.
	/// </summary>
	public void SetDiscount(int discountPercent, string format = PERCENT_MORE_LOC_KEY)
	{
		if (percentOffBG != null)
		{
			percentOffBG.gameObject.SetActive(true);
		}
		if (percentOff != null)
        {
            if (discountPercent != 0)
            {
                percentOff.text = ZLoc.T2("Dialogs", format, new object[] { "number", discountPercent });
            }
            else
            {
                // If its 0% off, its the lowest value one.  There could not be another package with 0% off
                percentOff.text = ZLoc.T2("Dialogs", "IAPv2LowestPrice", new object[0]);
            }
			
			percentOff.gameObject.SetActive(true);
        }
        if (percentOffSpecial != null)
        {
            if (discountPercent != 0)
            {
                percentOffSpecial.text = ZLoc.T2("Dialogs", format, new object[] { "number", discountPercent });
            }
            else
            {
                // If its 0% off, its the lowest value one.  There could not be another package with 0% off
                percentOffSpecial.text = ZLoc.T2("Dialogs", "IAPv2LowestPrice", new object[0]);
            }
			
			percentOffSpecial.gameObject.SetActive(true);
        }
    }
	
	protected void SetIcon(string spriteName, float iconScale = 1f)
	{
		if (icon == null)
		{
			return;
		}
		UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(spriteName, null);
		if (atlas != null)
		{
			this.icon.atlas = atlas;
			icon.spriteName = spriteName;
			icon.MakePixelPerfect();
			// Scale is multiplied after MakePixelPerfect, so iconScale is relative to the sprite's
			// pixel size; an unknown sprite leaves the icon unchanged.
			icon.transform.localScale *= iconScale;
		}
	}
	
	protected void OnPurchaseClick(SVButtonCallDelegate d)
	{
		// Offline clicks show a five-second toaster and return without invoking the delegate.
		if (!NetStatus.IsOnline())
		{
				ToasterHelper.ShowMDSToaster(5f, null);
				return;
		}
			
		if (_purchaseDelegate != null)
		{
			_purchaseDelegate();
		}
	}

    public string Code
    {
        get
        {
            return _code;
        }
        set
        {
            _code = value;
        }
    }

	public void DisablePurchase()
	{
		if (this.purchaseButton != null)
		{
			// Buttons without a UIButton component are left untouched.
			UIButton button = purchaseButton.GetComponent<UIButton>();
			if (button != null)
			{
				button.isEnabled = false;
			}
		}
	}
	
	public void EnablePurchase()
	{
		if (this.purchaseButton != null)
		{
			UIButton button = purchaseButton.GetComponent<UIButton>();
			if (button != null)
			{
				button.isEnabled = true;
			}
		}
	}
}
