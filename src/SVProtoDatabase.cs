using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The content database: every proto record by id, with lookups by type and the game settings.
/// The component becomes instance and loads the records in Awake (Load, written by the game's
/// subclass); the lookups by type are built once and cached.
/// </summary>
public abstract class SVProtoDatabase : MonoBehaviour
{
	public static SVProtoDatabase instance;

	protected ProtoDatabase _protoDB;
	protected Dictionary<string, ProtoData> _datas = new Dictionary<string, ProtoData>();
	/// <summary>Per type: every record of that type or derived from it (Dictionary of string to T).</summary>
	protected Dictionary<Type, IDictionary> _cachedSearches = new Dictionary<Type, IDictionary>();
	/// <summary>Per type: every record of that type or derived from it (SODictionary of T).</summary>
	protected Dictionary<Type, IDictionary> _cachedSOSearches = new Dictionary<Type, IDictionary>();

	protected abstract void Load();

	protected virtual void Awake()
	{
		// Set first, as the loading code reads the records through the static lookups.
		instance = this;
		Load();
	}

	protected virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public static ProtoData GetDataByID(string id)
	{
		ProtoData data;
		if (instance == null || id == null || !instance._datas.TryGetValue(id, out data))
		{
			return null;
		}
		return data;
	}

	/// <summary>The record with the id if it is a T (a class or an interface it implements), else null.</summary>
	public static T GetDataByTypeAndId<T>(string id) where T : class
	{
		return GetDataByID(id) as T;
	}

	/// <summary>
	/// Every record that is a T (of type T or derived from it), by id. With disableAlliance the
	/// caller gets a dictionary of its own rather than the cached one; the content holds no records
	/// apart for it, so it leaves none out.
	/// </summary>
	public static Dictionary<string, T> GetDataByType<T>(bool disableAlliance = false) where T : class
	{
		Dictionary<string, T> all;
		if (instance == null)
		{
			return new Dictionary<string, T>();
		}
		IDictionary cached;
		if (instance._cachedSearches.TryGetValue(typeof(T), out cached))
		{
			all = (Dictionary<string, T>)cached;
		}
		else
		{
			all = new Dictionary<string, T>();
			foreach (KeyValuePair<string, ProtoData> entry in instance._datas)
			{
				T data = entry.Value as T;
				if (data != null)
				{
					all.Add(entry.Key, data);
				}
			}
			instance._cachedSearches[typeof(T)] = all;
		}
		return disableAlliance ? new Dictionary<string, T>(all) : all;
	}

	/// <summary>As GetDataByType, as an SODictionary.</summary>
	public static SODictionary<T> GetSODictionaryByType<T>(bool primaryOnly = false) where T : class
	{
		if (!primaryOnly && instance != null)
		{
			IDictionary cached;
			if (instance._cachedSOSearches.TryGetValue(typeof(T), out cached))
			{
				return (SODictionary<T>)cached;
			}
		}
		SODictionary<T> result = new SODictionary<T>();
		foreach (KeyValuePair<string, T> entry in GetDataByType<T>(primaryOnly))
		{
			result.Add(entry.Key, entry.Value);
		}
		if (!primaryOnly && instance != null)
		{
			instance._cachedSOSearches[typeof(T)] = result;
		}
		return result;
	}

	public static ProtoSetting GetSetting(string id)
	{
		return GetDataByTypeAndId<ProtoSetting>(id);
	}

	/// <summary>The setting's value as a T, or the default when the setting is missing or doesn't convert.</summary>
	public static T GetSettingOrDefault<T>(string id, T defaultValue)
	{
		ProtoSetting setting = GetSetting(id);
		if (setting == null || setting.stringValue == null)
		{
			return defaultValue;
		}
		try
		{
			return (T)Convert.ChangeType(setting.stringValue, typeof(T), CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			return defaultValue;
		}
	}

	/// <summary>The setting's text split at the separator, or null when the setting is missing.</summary>
	public static string[] GetSettingAndSplit(string id, char separator)
	{
		string value = GetSetting(id);
		return value == null ? null : value.Split(separator);
	}
}
