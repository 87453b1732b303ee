using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Tuning values: the content database's ProtoTuning entries (a number or an expression), values the
/// game stores as it plays (which take the place of a database entry of the same id), and
/// timestamps of tuned events. Stored values and timestamps are kept in the player's blob. The
/// static functions are the tuning functions of the content expressions.
/// </summary>
public class TuningManager : MonoBehaviour, IUserBlobCallbacks2
{
	private const string BLOBDATA_VALUES = "values";
	private const string BLOBDATA_TIMESTAMPS = "timestamps";

	public static TuningManager Instance { get; private set; }

	private readonly Dictionary<string, float> _values = new Dictionary<string, float>();
	private readonly Dictionary<string, long> _timestamps = new Dictionary<string, long>();

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public ProtoTuning GetProtoTuning(string tuningId)
	{
		return SVProtoDatabase.GetDataByTypeAndId<ProtoTuning>(tuningId);
	}

	public int EvaluateTuningValue(ProtoExpression expression)
	{
		return expression == null ? 0 : expression.EvaluateOrDefault(0);
	}

	public float GetTuningValue(string tuningId)
	{
		float value;
		_values.TryGetValue(tuningId, out value);
		return value;
	}

	public void SetTuningValue(string tuningId, float value)
	{
		_values[tuningId] = value;
		SVGameManager.RequestSaveUserBlob();
	}

	public long GetTuningTimestamp(string tuningId)
	{
		long timestamp;
		_timestamps.TryGetValue(tuningId, out timestamp);
		return timestamp;
	}

	public void SetTuningTimestamp(string tuningId, long timestamp)
	{
		if (string.IsNullOrEmpty(tuningId))
		{
			return;
		}
		_timestamps[tuningId] = timestamp;
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// The stored value of the id if the game stored one, else the database entry: its expression
	/// evaluated, or its number.
	/// </summary>
	public static float GetDynamicTuningValue(string tuningId)
	{
		float stored;
		if (Instance != null && tuningId != null && Instance._values.TryGetValue(tuningId, out stored))
		{
			return stored;
		}
		ProtoTuning tuning = SVProtoDatabase.GetDataByTypeAndId<ProtoTuning>(tuningId);
		if (tuning == null)
		{
			return 0f;
		}
		if (tuning.expressionValue != null)
		{
			return tuning.expressionValue.EvaluateOrDefault(0f);
		}
		float value;
		return float.TryParse(tuning.stringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
	}

	public static object TuningValue(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("TuningValue", args, new string[] { "valueId" });
		return Instance == null ? 0f : Instance.GetTuningValue((string)args[0]);
	}

	public static object EvaluateTuning(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("EvaluateTuning", args, new string[] { "TuningId" });
		ProtoTuning tuning = SVProtoDatabase.GetDataByTypeAndId<ProtoTuning>((string)args[0]);
		return (tuning == null || tuning.expressionValue == null) ? null : tuning.expressionValue.RPNEvaluate(evalContext);
	}

	public static object DynamicTuningValue(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("DynamicTuningValue", args, new string[] { "valueId" });
		return Mathf.RoundToInt(GetDynamicTuningValue((string)args[0]));
	}

	public static object DynamicTuningValueAsFloat(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("DynamicTuningValueAsFloat", args, new string[] { "valueId" });
		return GetDynamicTuningValue((string)args[0]);
	}

	/// <summary>The dynamic value of the tuning id that the named setting holds.</summary>
	public static object DTValueWithSettingsId(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("DTValueWithSettingsId", args, new string[] { "settingId" });
		ProtoSetting setting = SVProtoDatabase.GetSetting((string)args[0]);
		return (setting == null) ? 0 : Mathf.RoundToInt(GetDynamicTuningValue(setting.stringValue));
	}

	public static object TuningTimestamp(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("TuningTimestamp", args, new string[] { "valueId" });
		return Instance == null ? 0L : Instance.GetTuningTimestamp((string)args[0]);
	}

	/// <summary>Whether offset seconds have passed since the timestamp (false when it was never set).</summary>
	public static object IsPastTuningTimestamp(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("IsPastTuningTimestamp", args, new string[] { "valueId", "offset" });
		long timestamp = Instance == null ? 0L : Instance.GetTuningTimestamp((string)args[0]);
		return timestamp > 0 && SVTime.CurrentUnix() >= timestamp + Convert.ToInt64(args[1], CultureInfo.InvariantCulture);
	}

	/// <summary>Whether offset seconds have not yet passed since the timestamp (false when it was never set).</summary>
	public static object IsBeforeTuningTimestamp(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("IsBeforeTuningTimestamp", args, new string[] { "valueId", "offset" });
		long timestamp = Instance == null ? 0L : Instance.GetTuningTimestamp((string)args[0]);
		return timestamp > 0 && SVTime.CurrentUnix() < timestamp + Convert.ToInt64(args[1], CultureInfo.InvariantCulture);
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary values = new BlobSaveDictionary();
		foreach (KeyValuePair<string, float> kvp in _values)
		{
			values.Add(kvp.Key, kvp.Value);
		}
		BlobSaveDictionary timestamps = new BlobSaveDictionary();
		foreach (KeyValuePair<string, long> kvp in _timestamps)
		{
			timestamps.Add(kvp.Key, kvp.Value);
		}
		return new BlobSaveDictionary()
		{
			{ BLOBDATA_VALUES, values },
			{ BLOBDATA_TIMESTAMPS, timestamps },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_values.Clear();
		_timestamps.Clear();
		Dictionary<string, object> values = membersAndValues.GetDictionary(BLOBDATA_VALUES);
		if (values != null)
		{
			foreach (KeyValuePair<string, object> kvp in values)
			{
				_values[kvp.Key] = Convert.ToSingle(kvp.Value, CultureInfo.InvariantCulture);
			}
		}
		Dictionary<string, object> timestamps = membersAndValues.GetDictionary(BLOBDATA_TIMESTAMPS);
		if (timestamps != null)
		{
			foreach (KeyValuePair<string, object> kvp in timestamps)
			{
				_timestamps[kvp.Key] = Convert.ToInt64(kvp.Value, CultureInfo.InvariantCulture);
			}
		}
	}
}
