using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's own experiments (ProtoExperiment): each has an integer variant, its proto's
/// defaultValue until a value is assigned. Assignments are kept in the player prefs and an
/// override in the user blob wins over them. There is no assignment service for these
/// experiments, so a pull keeps what is stored and saves it. Using the default of an experiment
/// that was never assigned is reported through OnDefaultExperimentValueUsed.
/// </summary>
public class ExperimentManager : SVExperimentManagerBase
{
	public delegate void DefaultExperimentValueUsedHandler(string experimentName, int val);
	public static event DefaultExperimentValueUsedHandler OnDefaultExperimentValueUsed;

	private readonly Dictionary<string, int> _experiments = new Dictionary<string, int>();

	public static ExperimentManager Instance { get; private set; }

	public override void Awake()
	{
		Instance = this;
		base.Awake();
	}

	protected override void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
		base.OnDestroy();
	}

	protected override IDictionary Experiments
	{
		get { return _experiments; }
	}

	protected override IDictionary GetProtoExperiments()
	{
		return SVProtoDatabase.GetDataByType<ProtoExperiment>(true);
	}

	protected override void InitializeExperiment(string experimentName, ProtoData experiment)
	{
		ProtoExperiment typedExperiment = experiment as ProtoExperiment;
		if (typedExperiment == null)
		{
			return;
		}
		_experiments[experimentName] = typedExperiment.defaultValue;
	}

	protected override void LoadExperimentsFromPrefs()
	{
		if (PlayerPrefs.HasKey(kExperimentsOverridePrefKey))
		{
			Dictionary<string, object> overrides = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(PlayerPrefs.GetString(kExperimentsOverridePrefKey)) as Dictionary<string, object>;
			if (overrides != null)
			{
				_experimentOverrides = overrides;
			}
		}
		if (PlayerPrefs.HasKey(kExperimentsPrefKey))
		{
			Dictionary<string, object> stored = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(PlayerPrefs.GetString(kExperimentsPrefKey)) as Dictionary<string, object>;
			if (stored != null)
			{
				foreach (string experimentName in new List<string>(_experiments.Keys))
				{
					int value;
					object storedValue;
					if (stored.TryGetValue(experimentName, out storedValue) && TryGetInt(storedValue, out value))
					{
						_experiments[experimentName] = value;
					}
				}
				_experimentsToSaveToPreferences = stored;
			}
		}
	}

	/// <summary>
	/// Marks every experiment that is fetched from the server as pulled with its current value and
	/// saves them.
	/// </summary>
	protected override bool PullExperiments()
	{
		foreach (KeyValuePair<string, ProtoExperiment> pair in SVProtoDatabase.GetDataByType<ProtoExperiment>(true))
		{
			int value;
			if (pair.Value.fetchFromServer && _experiments.TryGetValue(pair.Key, out value))
			{
				_experimentsToSaveToPreferences[pair.Key] = value;
			}
		}
		SaveExperimentsToPrefs();
		return true;
	}

	protected override void LogExperimentValues()
	{
		StringBuilder experimentValues = new StringBuilder();
		foreach (KeyValuePair<string, int> pair in _experiments)
		{
			experimentValues.AppendLine(pair.Key.PadLeft(64) + ":" + pair.Value);
		}
		ExperimentLog("Experiment Values:" + System.Environment.NewLine + experimentValues.ToString());
	}

	/// <summary>
	/// Applies each override entry with the value for the experiment's variant.
	/// </summary>
	protected override void OverrideData(List<ProtoDataOverride> overrides)
	{
		foreach (ProtoDataOverride o in overrides)
		{
			string value = o.GetValueForString(GetExperimentVariant(o.experimentName).ToString());
			if (value != null)
			{
				RaiseOverrideValue(o.protoObjectId, o.overrideFieldIndex, value);
			}
		}
	}

	public int GetExperimentVariant(string experimentName)
	{
		object variantOverride;
		int value;
		if (experimentName != null && _experimentOverrides.TryGetValue(experimentName, out variantOverride) && TryGetInt(variantOverride, out value))
		{
			return value;
		}
		if (experimentName == null || !_experiments.TryGetValue(experimentName, out value))
		{
			return 0;
		}
		if (!IsExperimentPulled(experimentName) && OnDefaultExperimentValueUsed != null)
		{
			OnDefaultExperimentValueUsed(experimentName, value);
		}
		return value;
	}

	/// <summary>
	/// Expression function getExperimentVariant('exp_name'); 0 with no manager.
	/// </summary>
	public static object getExperimentVariant(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getExperimentVariant", args, new string[] { "exp_name" });
		return (Instance == null) ? 0 : Instance.GetExperimentVariant((string)args[0]);
	}

	private static bool TryGetInt(object value, out int result)
	{
		result = 0;
		if (value is string)
		{
			return int.TryParse((string)value, out result);
		}
		if (value is int || value is long || value is double)
		{
			result = System.Convert.ToInt32(value);
			return true;
		}
		return false;
	}
}
