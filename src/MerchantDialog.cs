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
	}
}
