using UnityEngine;

/// <summary>
/// One offer in the trading buy list: the item's icon, amount and price, and the buy button. A
/// tap on it asks the panel to buy the offer, paid for once bought; once bought (or for an empty
/// slot, given no offer) the cell shows as sold.
/// </summary>
public class TradeBuyOfferCell : MonoBehaviour
{
	public UISprite ItemIcon;
	public UILabel AmountLabel;
	public UILabel PriceLabel;
	public UISprite PriceIcon;
	public SVButtonCallDelegate BuyButton;
	public GameObject SoldGroup;

	private TradeBuyPanel _panel;
	private SeafarerOffer _offer;

	public void Setup(TradeBuyPanel panel, SeafarerOffer offer)
	{
		_panel = panel;
		_offer = offer;
		bool available = offer != null && offer.status == SeafarerOffer.STATUS_AVAILABLE;
		if (offer != null)
		{
			ProtoInventoryItem item = ItemManager.Instance.GetItem(offer.itemId);
			UIHelper.SetIcon(item != null ? item.Icon : offer.itemId, ItemIcon);
			ProtoInventoryItem cost = string.IsNullOrEmpty(offer.costItem) ? null : ItemManager.Instance.GetItem(offer.costItem);
			if (PriceIcon != null && cost != null)
			{
				UIHelper.SetIcon(cost.Icon, PriceIcon);
			}
		}
		else if (ItemIcon != null)
		{
			ItemIcon.gameObject.SetActive(false);
		}
		if (AmountLabel != null)
		{
			AmountLabel.text = offer != null ? "x" + offer.amount : string.Empty;
		}
		if (PriceLabel != null)
		{
			PriceLabel.text = offer != null ? (offer.price * offer.amount).ToString() : string.Empty;
		}
		ShowSold(!available);
		if (BuyButton != null)
		{
			BuyButton.OnActivateMethod = OnBuy;
		}
	}

	private void ShowSold(bool sold)
	{
		if (SoldGroup != null)
		{
			SoldGroup.SetActive(sold);
		}
		if (BuyButton != null)
		{
			BuyButton.gameObject.SetActive(!sold);
		}
	}

	private void OnBuy(SVButtonCallDelegate button)
	{
		if (_panel == null || _offer == null || _offer.status != SeafarerOffer.STATUS_AVAILABLE)
		{
			return;
		}
		// The player pays the offer's price for its whole amount once the seller's offer is bought;
		// without the coins, or past today's buys, nothing is bought.
		SeafarerOffer offer = _offer;
		int cost = offer.price * offer.amount;
		SVInventory currency = InventoryHelper.Currency;
		if (!SeafarerManager.Instance.CanBuy())
		{
			return;
		}
		if (!string.IsNullOrEmpty(offer.costItem) && currency.GetCount(offer.costItem) < cost)
		{
			SVEngineNotifications.RaiseNeedMoreSoftCurrency("social_trading", "buy", cost - currency.GetCount(offer.costItem));
			return;
		}
		_panel.SetSold(this, offer, delegate(bool success)
		{
			if (success && !string.IsNullOrEmpty(offer.costItem))
			{
				currency.Remove(offer.costItem, cost, "TradingBuy", offer.itemId);
			}
			if (success && this != null)
			{
				ShowSold(true);
			}
		});
	}
}
