using System;
using Legacy.Wellezo.Zdk.ZLocalization;
using Wellezo.Payments.IAP;

/// <summary>
/// The store card of a currency package (IAPPage's cell): the package's name, the first currency
/// it gives and how much, its price and icon; its purchase button asks for the purchase.
/// </summary>
public class InAppPurchasePackageCell : InAppPurchaseCell
{
	public override void Setup(PurchasableItem item, ProtoInAppPurchase protoPurchase, Action purchaseDelegate, float iconScale = 1f)
	{
		Code = item.Id;
		_purchaseDelegate = purchaseDelegate;
		if (nameLabel != null)
		{
			nameLabel.text = protoPurchase.GetItemName();
		}
		if (currencyAmounts != null && protoPurchase.currencyAmounts != null && protoPurchase.currencyAmounts.Length > 0)
		{
			currencyAmounts.text = LocaleFormatter.formatNumber(protoPurchase.currencyAmounts[0].Value);
		}
		if (priceLabel != null)
		{
			priceLabel.text = item.DisplayPrice;
		}
		SetIcon(protoPurchase.icon, iconScale);
		if (purchaseButton != null)
		{
			purchaseButton.OnActivateMethod = OnPurchaseClick;
		}
	}
}
