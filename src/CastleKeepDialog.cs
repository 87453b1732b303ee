using UnityEngine;

/// <summary>
/// The castle keep dialog, with its tabs; Setup selects the default tab.
/// </summary>
public class CastleKeepDialog : MonoBehaviour
{
	/// <summary>
	/// Whether the achievements tab is offered; the opening button selects it only then.
	/// </summary>
	public static bool AchievementsEnabled = true;

	public GameSettingsTab achievementsTab;
	public GameSettingsTab defaultTab;

	public void Setup()
	{
		if (achievementsTab != null)
		{
			achievementsTab.gameObject.SetActive(AchievementsEnabled);
		}
		if (defaultTab != null)
		{
			defaultTab.Select();
		}
	}
}
