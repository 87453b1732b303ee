using UnityEngine;

/// <summary>
/// Handing in the offers of a Connect 4 board: with the player's items (sell), or by paying hard
/// currency for the items the player lacks (buy through).
/// </summary>
public static class Connect4EventV2PurchaseManager
{
	public static void SellOffer(Connect4EventV2Manager.EventContext context, Connect4Offer offer, Vector3 position)
	{
		if (context == null || offer == null || offer.Hidden || offer.IsDone || offer.State == Connect4OfferState.Disabled)
		{
			return;
		}
		if (!InventoryHelper.Currency.Remove(offer.ItemId, offer.Amount, "Connect4Offer"))
		{
			return;
		}
		context.FulfillOffer(offer, position);
	}

	public static void BuyThroughOffer(Connect4EventV2Manager.EventContext context, Connect4Offer offer, Vector3 position, int price)
	{
		if (context == null || offer == null || offer.Hidden || offer.IsDone || offer.State == Connect4OfferState.Disabled)
		{
			return;
		}
		InventoryHelper.BuyFlow(GameProtoDatabase.GetHardCostCurrencyName(), price, InventoryHelper.Currency, delegate
		{
			int owned = Mathf.Min(offer.Amount, InventoryHelper.Currency.GetCount(offer.ItemId));
			if (owned > 0)
			{
				InventoryHelper.Currency.Remove(offer.ItemId, owned, "Connect4OfferBuyThrough");
			}
			context.FulfillOffer(offer, position);
		}, "Connect4OfferBuyThrough", context.ID);
	}
}
