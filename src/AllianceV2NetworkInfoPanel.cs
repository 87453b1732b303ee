/*
 * Switches a panel between a spinner and a localized message: SwitchToWaiting shows only the
 * spinner, and SwitchToMessage hides it and shows the given key.
 */
using Legacy.Wellezo.Zdk.GuildsV2;

public class AllianceV2NetworkInfoPanel : AllianceV2BasePanel
{
	public const string lsNetworkFailure = "AllianceManager_NetworkInfo_Failure";

	public UnityEngine.GameObject Spinner;

	public SVLocLabel InfoLabel;

	public void SwitchToWaiting()
	{
		Spinner.SetActive(true);
		InfoLabel.gameObject.SetActive(false);
	}

	public void SwitchToMessage(string locKey)
	{
		Spinner.SetActive(false);
		InfoLabel.gameObject.SetActive(true);
		InfoLabel.LocKey = locKey;
		InfoLabel.Localize();
	}
}
