using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a merchant's can-sell flags: flag i is lit while the merchant's offer i can be filled.
/// It updates when started and whenever CheckAndUpdateVisual is called.
/// </summary>
public class MerchantUpdateVisual : MonoBehaviour
{
	public List<GameObject> canSellFlags = new List<GameObject>(0);

	protected bool IsEnabled
	{
		get { return isActiveAndEnabled; }
	}

	protected virtual void Start()
	{
		CheckAndUpdateVisual();
	}

	public virtual void CheckAndUpdateVisual()
	{
		if (!IsEnabled)
		{
			return;
		}
		foreach (GameObject flag in canSellFlags)
		{
			flag.SetActive(false);
		}
		MerchantManagerComponent merchantManager = GetComponent<MerchantManagerComponent>();
		if (merchantManager == null)
		{
			return;
		}
		List<MerchantOffer> offers = merchantManager.GetOffers();
		if (offers != null)
		{
			for (int i = 0; i < offers.Count; ++i)
			{
				ChangeFlagState(i, offers[i].check());
			}
		}
	}

	protected void ChangeFlagState(int index, bool state)
	{
		if (canSellFlags.Count > index)
		{
			canSellFlags[index].SetActive(state);
		}
	}
}
