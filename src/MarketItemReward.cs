/// <summary>
/// A reward of market items (buildings, decorations, animals) given for free: they go to the
/// granted market items, from which the player places them at no cost.
/// </summary>
public class MarketItemReward : BaseReward
{
	public MarketItemReward()
	{
	}

	public MarketItemReward(string marketItemId, int quantity)
		: base(marketItemId, quantity)
	{
	}

	/// <summary>
	/// Adds the items to the granted market items; with openMarket the market opens on the item
	/// so it can be placed. False when the item is unknown or there is no player inventory.
	/// </summary>
	public bool Grant(bool openMarket = true)
	{
		GrantedMarketItemInventory granted = InventoryHelper.GrantedMarketItems;
		if (granted == null || SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(ItemId) == null || Quantity <= 0)
		{
			return false;
		}
		granted.Add(ItemId, Quantity, "MarketItemReward");
		SVGameManager.RequestSaveUserBlob();
		if (openMarket)
		{
			Market.OpenDialog(ItemId);
		}
		return true;
	}
}
