using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop dialog of a merchant. Setup gives it the merchant's manager; selling an offer goes
/// through the manager and raises OfferChanged, so the merchant's visual can update.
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
	}

	/// <summary>
	/// The sell button of an offer's cell.
	/// </summary>
	public void SellOffer(MerchantOffer offer, Vector3 dooberStartPosition)
	{
		_merchantManager.Sell(offer, dooberStartPosition, false);
		if (OfferChanged != null)
		{
			OfferChanged();
		}
	}
}
