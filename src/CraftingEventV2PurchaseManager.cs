using System;

/// <summary>
/// Purchases of a crafting event.

/// </summary>
public static class CraftingEventV2PurchaseManager
{
	/// <summary>
	/// Raised with the price, its currency, the phase and the event when a time gate is bought.
	/// </summary>
	public static event Action<int, string, string, string> OnTimeGateBuyThrough;
}
