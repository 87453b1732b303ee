/*
 * Applies experiment override values to loaded proto data and republishes each attempt as its own
 * event. Initialize hooks the experiment manager's override notification. Each notification looks
 * up the proto by id, writes the value at the given path, and raises OnOverrodeValue with the
 * field name the override reported.
 */
using System;
using UnityEngine;

public class GameExperimentOverrideManager
{
	private static readonly string kLogGroup = typeof(GameExperimentOverrideManager).Name;

	public delegate void OnOverrodeValueHandler(string id, string path, string overrideValue, string fieldName);
	public static event OnOverrodeValueHandler OnOverrodeValue;
	protected static void RaiseOverrodeValue(string id, string path, string overrideValue, string fieldName)
	{
		if (OnOverrodeValue != null)
		{
			OnOverrodeValue(id, path, overrideValue, fieldName);
		}
	}

	public static void Initialize()
	{
		// Removing before adding keeps repeated Initialize calls from subscribing the handler
		// twice.
		SVExperimentManagerBase.OnOverrideValue -= OnOverrideValue;
		SVExperimentManagerBase.OnOverrideValue += OnOverrideValue;
	}
	
	private static void OnOverrideValue(string id, string path, string overrideValue)
	{
		ProtoData protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(id);
		if (protoData == null)
		{
			return;
		}
		
		string fieldName = null;
		try
		{
			fieldName = SVProtoSerializer2Overrides.OverrideValue(protoData, path, overrideValue);
		}
		catch (Exception e)
		{
			SVDebugLog.SplunkLog("GameExperimentOverrideManager.OnOverrideValue id=" + id + " path=" + path + " overrideValue=" + overrideValue + " exception=" + e);
		}
		
		// Still raised after a caught exception, with fieldName left null in that case.
		RaiseOverrodeValue(id, path, overrideValue, fieldName);
	}
}
