using UnityEngine;

/// <summary>
/// The dialog where the player turns push notifications on or off with its toggle. The choice is
/// kept in PlayerPrefs when the dialog closes; IsEnabled reads it and StatNotifEnabledState reports
/// it to the stats.
/// </summary>
public class NotificationSettingsDialog : MonoBehaviour
{
	private const string EnabledPref = "NotificationSettings.Enabled";

	public UIToggle EnabledToggle;

	public static bool IsEnabled
	{
		get { return PlayerPrefs.GetInt(EnabledPref, 1) != 0; }
		set { PlayerPrefs.SetInt(EnabledPref, value ? 1 : 0); }
	}

	public static void StatNotifEnabledState()
	{
		StatManager.Instance.TrackCount("game_stats", "notifications", IsEnabled ? "enabled" : "disabled", "state", 1);
	}

	private void Start()
	{
		if (EnabledToggle != null)
		{
			EnabledToggle.value = IsEnabled;
		}
	}

	/// <summary>The choice on the toggle is kept when the dialog goes.</summary>
	private void OnDestroy()
	{
		if (EnabledToggle != null && EnabledToggle.value != IsEnabled)
		{
			IsEnabled = EnabledToggle.value;
			StatNotifEnabledState();
		}
	}
}
