/*
 * Shows which of the lighthouse's offers can be sold and which are already sold, by toggling one
 * flag object per offer slot. Each refresh first hides every flag. It then stops unless the first
 * FTUE is finished and the lighthouse merchant is open. Otherwise the offer at position i lights
 * the can-sell flag at i when check() passes, or the sold flag at i when its state is "complete".
 */
using UnityEngine;
using System.Collections.Generic;

public class LighthouseOBUpdateVisual : MerchantUpdateVisual
{
	private MerchantManager _mm;

	/// <summary>
	/// Key used to fetch this lighthouse's offers from MerchantManager.
	/// </summary>
	private string id = "Lighthouse_01";
	public List<GameObject> soldFlags = new List<GameObject>(0);

	protected override void Start()
	{
		_mm = MerchantManager.Instance;
		base.Start();
	}

	public override void CheckAndUpdateVisual()
	{
		if (IsEnabled) {
			if (_mm == null) {
				return;
			}

			foreach (var flag in canSellFlags) {
				flag.SetActive(false);
			}
			foreach (var flag in soldFlags) {
				flag.SetActive(false);
			}
			if (!LighthouseMerchantBehavior.isFirstFtueFinished() ||
					LighthouseMerchantBehavior.Instance != null && !LighthouseMerchantBehavior.Instance.IsLighthouseMerchantOpen()) {
				return;
			}
			var offers = _mm.GetLighthouseOffers(id);
			if (offers != null) {
				for (int i = 0; i < offers.Count; ++i) {
					MerchantOffer offer = offers[i];
					if (offer.check()) {
						ChangeFlagState(i, true);
					}
					else if (offer.state == "complete") {
						ChangeSoldFlagState(i, true);
					}
				}
			}
		}
	}

	protected void ChangeSoldFlagState(int index, bool state)
	{
		// Offers beyond the number of sold flags are ignored rather than indexed out of range.
		if (soldFlags.Count > index) {
			soldFlags[index].SetActive(state);
		}
	}
}
