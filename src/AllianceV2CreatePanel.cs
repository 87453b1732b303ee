/// <summary>
/// The panel shown while creating an alliance. It raises CreatedAlliance when the alliance
/// manager reports that the player has created one.
/// </summary>
public class AllianceV2CreatePanel : AllianceV2BasePanel
{
	public event System.Action CreatedAlliance;

	private void OnEnable()
	{
		AllianceManager.AllianceCreate += AllianceManager_AllianceCreate;
	}

	private void OnDisable()
	{
		AllianceManager.AllianceCreate -= AllianceManager_AllianceCreate;
	}

	private void AllianceManager_AllianceCreate(bool autoAccept, int levelRequirement, string language)
	{
		if (CreatedAlliance != null)
		{
			CreatedAlliance();
		}
	}
}
