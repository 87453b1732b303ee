/// <summary>
/// A flash sale of a market item in the flash sale card: its icon and price. Buying closes the
/// card (through the given callback) and opens the market on the item.
/// </summary>
public class FlashSaleCell : InAppPurchaseCell
{
	private IProtoMarketItem _item;

	/// <summary>
	/// False when the item cannot be shown (no item or no price).
	/// </summary>
	public bool SetupMarketItem(IProtoMarketItem item, SVButtonCallDelegate.OnActivate onPurchase)
	{
		ProtoData data = item as ProtoData;
		if (data == null || item.currentPurchaseCosts == null || item.currentPurchaseCosts.Length == 0)
		{
			return false;
		}
		_item = item;
		gameObject.SetActive(true);
		if (nameLabel != null)
		{
			nameLabel.text = data.GetItemName();
		}
		if (priceLabel != null)
		{
			priceLabel.text = item.currentPurchaseCosts[0].Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
		SetIcon(item.marketIcon);
		if (purchaseButton != null)
		{
			purchaseButton.OnActivateMethod = delegate(SVButtonCallDelegate button)
			{
				if (onPurchase != null)
				{
					onPurchase(button);
				}
				Market.OpenDialog(((ProtoData)_item).id);
			};
		}
		return true;
	}
}
