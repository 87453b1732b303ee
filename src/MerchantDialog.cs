using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop dialog of a merchant. Setup gives it the merchant's manager, whose offers it shows,
/// one a slot: slot i's label names offer i and its sell button sells it, enabled only while the
/// player holds the goods. OfferChanged tells the merchant's visual that an offer changed.
/// </summary>
public class MerchantDialog : MonoBehaviour
{
	public event Action OfferChanged;

	public UILabel[] OfferLabels = new UILabel[0];
	public UIButton[] SellButtons = new UIButton[0];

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
		for (int i = 0; i < SellButtons.Length; i++)
		{
			int index = i;
			UIEventListener.Get(SellButtons[i].gameObject).onClick = go => Sell(index);
		}
		Refresh();
	}

	/// <summary>Sells the offer of the slot; false when there is none or the player lacks its goods.</summary>
	public bool Sell(int index)
	{
		List<MerchantOffer> offers = Offers;
		if (offers == null || index < 0 || index >= offers.Count || !offers[index].check())
		{
			return false;
		}
		_merchantManager.Sell(offers[index], transform.position, false);
		Refresh();
		return true;
	}

	private void Refresh()
	{
		List<MerchantOffer> offers = Offers ?? new List<MerchantOffer>();
		for (int i = 0; i < Math.Max(OfferLabels.Length, SellButtons.Length); i++)
		{
			MerchantOffer offer = i < offers.Count ? offers[i] : null;
			if (i < OfferLabels.Length && OfferLabels[i] != null)
			{
				OfferLabels[i].text = offer == null ? string.Empty : offer.amount + " " + offer.itemId + " " + offer.state;
			}
			if (i < SellButtons.Length && SellButtons[i] != null)
			{
				SellButtons[i].isEnabled = offer != null && offer.check();
			}
		}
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
