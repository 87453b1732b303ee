using System;
using UnityEngine;

/// <summary>
/// The advertising id that goes with tracking. The host has no platform advertising id, so the
/// id is made once per install and kept in the player prefs.
/// </summary>
public class DeviceAdvertisingID
{
	private const string kPrefKey = "DeviceAdvertisingID";

	private static DeviceAdvertisingID _singleton;

	public static DeviceAdvertisingID Singleton
	{
		get
		{
			if (_singleton == null)
			{
				_singleton = new DeviceAdvertisingID();
			}
			return _singleton;
		}
	}

	public string ID
	{
		get
		{
			string id = PlayerPrefs.GetString(kPrefKey, string.Empty);
			if (string.IsNullOrEmpty(id))
			{
				id = Guid.NewGuid().ToString();
				PlayerPrefs.SetString(kPrefKey, id);
				PlayerPrefs.Save();
			}
			return id;
		}
	}
}
