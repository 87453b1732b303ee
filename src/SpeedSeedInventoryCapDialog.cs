/*
 * Shows the player's speed-seed count against its cap. Clicking OK closes this dialog and any open
 * CommunityDialog.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

public class SpeedSeedInventoryCapDialog : MonoBehaviour
{
	public UILabel CountLabel;

	private void Start()
	{
		if(CountLabel != null)
		{
			SVInventory currencyInventory = SVPlayer.Instance.GetInventory("currency");

			// Because the count is also the lower bound, the clamp only limits from above.
			// Example: count 120 with max 100 shows 100; count 40 shows 40.
			string current = LocaleFormatter.formatNumber(Mathf.Clamp(currencyInventory.GetCount("speedseed"), 
			                                                         currencyInventory.GetCount("speedseed"), 
			                                                         currencyInventory.GetMaxValue("speedseed")));

			CountLabel.text = ZLoc.T2(
			                          "Dialogs", 
			                          "SpeedSeedInventoryMax_count", 
			                          "current", current, 
			                          "max", currencyInventory.GetMaxValue("speedseed"));
		}
	}

	private void OnOkClicked(GameObject target)
	{
		SVUIManager.Instance.CloseDialog(this.gameObject);
		if (CommunityDialog.Instance != null && CommunityDialog.Instance.gameObject != null)
		{
			SVUIManager.Instance.CloseDialog(CommunityDialog.Instance.gameObject);
		}
	}
}
