using UnityEngine;

namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The device's saved preferences (flags and counters that outlive a session), kept in PlayerPrefs.
	/// </summary>
	public static class Preferences
	{
		public static int GetInt(string key, int defaultValue)
		{
			return PlayerPrefs.GetInt(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}
	}
}
