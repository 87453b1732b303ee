using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the game's trading service: starts it, posts and cancels the player's offers through it,
/// and shuts it down with the game.
/// </summary>
public class TradingManager : MonoBehaviour
{
	public static TradingManager Instance { get; private set; }

	public TradingService service { get; private set; }

	private void Awake()
	{
		Instance = this;
		service = new TradingService();
		service.Initialize();
	}

	private void OnDestroy()
	{
		service.Destroy();
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Posts the offer in the given style; with requestSave the player's blob is saved once the
	/// server has taken it. A failure is reported to onFailure and logged.
	/// </summary>
	public TradingOffer PostOffer(TradingOffer offer, bool requestSave, string style, TradingService.UserProc onSuccess, Action<TradingOffer, TradingService.AuctionError> onFailure)
	{
		return service.PostOffer(offer, delegate(string userZid, List<TradingOffer> offers)
		{
			if (requestSave)
			{
				SVGameManager.RequestSaveUserBlob();
			}
			if (onSuccess != null)
			{
				onSuccess(userZid, offers);
			}
		}, Reported(onFailure), style);
	}

	public void CancelOffer(TradingOffer offer, TradingService.UserProc onSuccess, Action<TradingOffer, TradingService.AuctionError> onFailure)
	{
		service.CancelOffer(offer, onSuccess, Reported(onFailure));
	}

	private static TradingService.HandleOfferFailure Reported(Action<TradingOffer, TradingService.AuctionError> onFailure)
	{
		return delegate(TradingOffer failedOffer, TradingService.AuctionError error)
		{
			if (onFailure != null)
			{
				onFailure(failedOffer, error);
			}
			return false;
		};
	}
}
