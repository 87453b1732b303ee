/*
 * Shared helpers for proto-defined actions: LogError sends "FTUE: "-prefixed errors to the remote
 * log, and ToggleHUD shows or hides the current HUD or named children of it.
 */
using UnityEngine;

// contains the static methods for proto defined actions

public class GameProtoActions
{
	private static bool kVerboseLogging = false;
	public static void Log(string message)
	{
		if (kVerboseLogging)
		{
		}
	}
	public static void LogError(string message)
	{
		string error = "FTUE: " + message;
		// The runtime setting defaults to true, so errors are sent unless it is explicitly turned
		// off.
		if (SVZRuntime.GetOrDefault("FTUE_Error_Splunk", true))
		{
			SVDebugLog.SplunkLog (error);
		}
	}

	public static void ToggleHUD(bool enabled, string hudObjectNames = null)
	{
		Log ("ToggleHUD attempt, hudObjectNames: " + hudObjectNames + " enabled: " + WellezoConvert.ToStringInvariant(enabled));
		if (SVUIManager.Instance.CurrentHud)
		{
			if (string.IsNullOrEmpty(hudObjectNames))
			{
				SVUIManager.Instance.CurrentHud.gameObject.SetActive(enabled);
			}
			else
			{
                HUD hud = SVUIManager.Instance.CurrentHud.GetComponent<HUD>();
				if (hud != null)
				{
					// Spaces are stripped before splitting, so "Top, Bottom" yields
					// ["Top","Bottom"]; names not found under the HUD are skipped.
					string[] objectNames = hudObjectNames.Replace(" ", "").Split(',');
					foreach (string s in objectNames)
					{
						Transform t = hud.transform.Find(s);
						if (t != null)
						{
							t.gameObject.SetActive(enabled);
							Log ("ToggleHUD, hudElement: " + s + " enabled: " + WellezoConvert.ToStringInvariant(enabled));
						}
					}
				}
			}
		}
	}
}
