using System;

/// <summary>
/// Tells listeners what happened to the player's trading offers: bought, collected, failed to be
/// created, deleted. Clear drops every listener (the trading service does so when it shuts down).
/// </summary>
public static class TradingNotifications
{
	public static event Action<TradingOffer> OfferBought;
	public static event Action<TradingOffer> OfferCollected;
	public static event Action<TradingOffer> OfferCreateFailed;
	public static event Action<TradingOffer> OfferDeleted;

	public static void SendBuyNotification(TradingOffer offer)
	{
		if (OfferBought != null)
		{
			OfferBought(offer);
		}
	}

	public static void SendCollectNotification(TradingOffer offer)
	{
		if (OfferCollected != null)
		{
			OfferCollected(offer);
		}
	}

	public static void SendCreateFailureNotification(TradingOffer offer)
	{
		if (OfferCreateFailed != null)
		{
			OfferCreateFailed(offer);
		}
	}

	public static void SendDeleteNotification(TradingOffer offer)
	{
		if (OfferDeleted != null)
		{
			OfferDeleted(offer);
		}
	}

	public static void Clear()
	{
		OfferBought = null;
		OfferCollected = null;
		OfferCreateFailed = null;
		OfferDeleted = null;
	}
}
