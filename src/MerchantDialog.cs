using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop dialog of a merchant. Setup gives it the merchant's manager, whose offers it shows;
/// OfferChanged tells the merchant's visual that an offer changed.
/// </summary>
public class MerchantDialog : MonoBehaviour
{
	public event Action OfferChanged;

	private MerchantManagerComponent _merchantManager;

	public List<MerchantOffer> Offers
	{
		get { return _merchantManager != null ? _merchantManager.GetOffers() : null; }
	}

	public void Setup(MerchantManagerComponent merchantManager)
	{
		_merchantManager = merchantManager;
		SVGameNotifications.MarketSell -= OnMarketSell;
		SVGameNotifications.MarketSell += OnMarketSell;
	}

	private void OnDestroy()
	{
		SVGameNotifications.MarketSell -= OnMarketSell;
	}

	// A sale to this merchant's board changed one of its offers.
	private void OnMarketSell(string itemId, int amount, string merchantId)
	{
		if (OfferChanged != null && Offers != null && Offers.Exists(o => o.merchantId == merchantId && o.itemId == itemId))
		{
			OfferChanged();
		}
	}
}
