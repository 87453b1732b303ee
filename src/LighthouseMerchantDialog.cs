using System;

/// <summary>
/// The lighthouse merchant's shop dialog. When a sale leaves every offer of the shipment
/// complete, the orders count toward the merchant's level and OnLighthouseMerchantAllOrdersComplete
/// is raised once.
/// </summary>
public class LighthouseMerchantDialog : MerchantDialog
{
	public static event Action<LighthouseMerchantDialog> OnLighthouseMerchantAllOrdersComplete;

	private bool _allOrdersComplete;

	private void Awake()
	{
		OfferChanged += CheckAllOrdersComplete;
	}

	private void CheckAllOrdersComplete()
	{
		if (_allOrdersComplete || Offers == null || Offers.Count == 0)
		{
			return;
		}
		foreach (MerchantOffer offer in Offers)
		{
			if (offer.state != "complete")
			{
				return;
			}
		}
		_allOrdersComplete = true;
		InventoryHelper.SetFlag(LighthouseMerchantBehavior.OrdersCompletedFlag,
			InventoryHelper.GetFlag(LighthouseMerchantBehavior.OrdersCompletedFlag) + Offers.Count);
		if (OnLighthouseMerchantAllOrdersComplete != null)
		{
			OnLighthouseMerchantAllOrdersComplete(this);
		}
	}
}
