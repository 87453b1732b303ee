using System;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using UnityEngine;

/// <summary>
/// Runtime settings: named values that can change without a new build. They are read from the
/// "ZRuntime" text resource (a JSON object) when the manager starts and again on CheckNow; a
/// key that is missing, or whose value does not convert, reads as the caller's default.
/// </summary>
public class SVZRuntime : MonoBehaviour
{
	private const string kResourceName = "ZRuntime";

	public static SVZRuntime Instance { get; private set; }

	/// <summary>Raised once the first settings are in.</summary>
	public static event Action ZRuntimeLoaded;
	/// <summary>Raised when a later check finds different settings.</summary>
	public static event Action ZRuntimeChanged;

	private static Dictionary<string, object> values = new Dictionary<string, object>();
	private static string loadedText;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		Load();
		if (ZRuntimeLoaded != null)
		{
			ZRuntimeLoaded();
		}
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>Reads the settings again and tells listeners if they changed.</summary>
	public void CheckNow()
	{
		string previous = loadedText;
		Load();
		if (loadedText != previous && ZRuntimeChanged != null)
		{
			ZRuntimeChanged();
		}
	}

	public static T GetOrDefault<T>(string key, T defaultValue)
	{
		object value;
		if (!values.TryGetValue(key, out value) || value == null)
		{
			return defaultValue;
		}
		if (value is T)
		{
			return (T)value;
		}
		try
		{
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			return defaultValue;
		}
	}

	/// <summary>A list setting: a JSON array, or a string of comma-separated items. Null when missing.</summary>
	public static List<string> GetList(string key)
	{
		object value;
		if (!values.TryGetValue(key, out value) || value == null)
		{
			return null;
		}
		List<string> list = value as List<string>;
		if (list != null)
		{
			return new List<string>(list);
		}
		List<string> items = new List<string>();
		foreach (string item in Convert.ToString(value, CultureInfo.InvariantCulture).Split(','))
		{
			if (item.Trim().Length > 0)
			{
				items.Add(item.Trim());
			}
		}
		return items;
	}

	private static void Load()
	{
		TextAsset asset = Resources.Load<TextAsset>(kResourceName);
		string text = asset != null ? asset.text : string.Empty;
		loadedText = text;
		Dictionary<string, object> parsed = new Dictionary<string, object>();
		if (!string.IsNullOrEmpty(text))
		{
			JsonData data = JsonMapper.ToObject(text);
			foreach (string key in data.Keys)
			{
				parsed[key] = ToValue(data[key]);
			}
		}
		values = parsed;
	}

	private static object ToValue(JsonData data)
	{
		if (data == null) return null;
		if (data.IsString) return (string)data;
		if (data.IsBoolean) return (bool)data;
		if (data.IsInt) return (int)data;
		if (data.IsLong) return (long)data;
		if (data.IsDouble) return (double)data;
		if (data.IsArray)
		{
			List<string> list = new List<string>();
			for (int i = 0; i < data.Count; i++)
			{
				list.Add(Convert.ToString(ToValue(data[i]), CultureInfo.InvariantCulture));
			}
			return list;
		}
		return data.ToJson();
	}
}
