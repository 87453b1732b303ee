using System;

/// <summary>
/// Purchases of a crafting event: opening a time-gated phase early for its price.
/// </summary>
public static class CraftingEventV2PurchaseManager
{
	/// <summary>
	/// Raised with the price, its currency, the phase and the event when a time gate is bought.
	/// </summary>
	public static event Action<int, string, string, string> OnTimeGateBuyThrough;

	public static void BuyThroughTimeGate(CraftingEventV2Manager.EventContext context, ProtoCraftingEventV2Phase phase)
	{
		if (context == null || phase == null || context.IsPhaseUnlocked(phase))
		{
			return;
		}
		string currency = GameProtoDatabase.GetHardCostCurrencyName();
		int price = phase.unlockPrice;
		InventoryHelper.BuyFlow(currency, price, InventoryHelper.Currency, delegate
		{
			context.UnlockPhase(phase);
			if (OnTimeGateBuyThrough != null)
			{
				OnTimeGateBuyThrough(price, currency, phase.phaseId, context.ID);
			}
		}, "EventTimeGateBuyThrough", context.ID);
	}
}
