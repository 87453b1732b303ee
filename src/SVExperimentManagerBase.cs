/*
 * Base for MonoBehaviours that load A/B experiment values at startup and keep them fresh.
 * PopulateExperiments runs as a startup initializer and waits for the proto database. It
 * initializes every proto experiment, loads stored values, starts a pull and waits up to three
 * seconds for the result. It then applies data overrides and raises ExperimentsInitialized. After
 * that, Update counts pollTimer down and repeats pulls with a randomized backoff. Subclasses
 * supply storage, pulling and the way overrides are applied. Separately, override values restored
 * from the user blob are compared with the current ones, and overrides are reapplied only when
 * they differ.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk;

public abstract class SVExperimentManagerBase : MonoBehaviour, IUserBlobCallbacks2
{
	public string kLogGroup = "SVExperimentManager";
	protected string kExperimentsPrefKey = "Experiments";
	/// <summary>
	/// Pulled experiment values keyed by experiment name; SaveExperimentsToPrefs stores this as
	/// JSON, and IsExperimentPulled checks its keys.
	/// </summary>
	protected Dictionary<string, object> _experimentsToSaveToPreferences = new Dictionary<string, object>();
	/// <summary>
	/// Set by SaveExperimentsToPrefs. PopulateExperiments reads it to end its wait early and to
	/// avoid running OverrideData a second time.
	/// </summary>
	protected bool _experimentsSavedToPrefs = false;
	/// <summary>
	/// Overrides restored from the user blob. The same dictionary is returned for blob saving and
	/// mirrored as JSON under kExperimentsOverridePrefKey.
	/// </summary>
	protected Dictionary<string, object> _experimentOverrides = new Dictionary<string, object>();
	protected string kExperimentsOverridePrefKey = "ExperimentsOverride";

	protected static HashSet<string> _experimentsPulled = null;

	public delegate void ExperimentsInitializedHandler();
	public bool ExperimentsLoaded
	{
		get; protected set;
	}

	public event ExperimentsInitializedHandler ExperimentsInitialized;
	protected void RaiseExperimentsInitialized()
	{
		if (ExperimentsInitialized != null)
		{
			ExperimentsInitialized();
		}
	}
	
	/// <summary>
	/// Seconds until the next pull. Update counts it down only while it is positive and
	/// ExperimentsLoaded is true; 1 second is used as a quick retry when a pull fails to start.
	/// </summary>
	protected float pollTimer;
	protected const float kSecondsToWaitOnExperiments = 3; // startup Coroutine in this class waits 3 seconds for experiments to pull
	protected string kPullRateKey = "ExperimentsPullRateMinutes";
	protected static uint retryAttempt = 0;

	protected abstract System.Collections.IDictionary Experiments {get;}
	protected abstract void LogExperimentValues();
	protected abstract void InitializeExperiment(string experimentName, ProtoData experiment);
	protected abstract bool PullExperiments();
	protected abstract void LoadExperimentsFromPrefs();
	protected abstract System.Collections.IDictionary GetProtoExperiments();
	protected abstract void OverrideData(List<ProtoDataOverride> overrides);

	protected static string kExperimentsPulled = "ExperimentsPulled";
	public static event System.Action OnNewExperimentOverrides;
	public void RaiseNewExperimentOverrides()
	{
		if (OnNewExperimentOverrides != null)
		{
			OnNewExperimentOverrides();
		}
	}

	public delegate void OnOverrideValueHandler(string id, string path, string overrideValue);
	public static event OnOverrideValueHandler OnOverrideValue;
	protected static void RaiseOverrideValue(string id, string path, string overrideValue)
	{
		if (OnOverrideValue != null)
		{
			OnOverrideValue(id, path, overrideValue);
		}
	}

	public virtual void Awake()
	{
		ExperimentsLoaded = false;

		SVStartupManager.AddInitializer(PopulateExperiments, new object[]{typeof(SVWellezoAuthInitializer)});
		
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}
	
	protected virtual void OnDestroy()
	{
		WellezoUsersession.PlayerIDChanged -= OnPlayerIDChanged;
	}
	
	public virtual IEnumerator PopulateExperiments()
	{
		if (SVProtoDatabase.instance == null)
		{
			yield return new WaitForEndOfFrame();
		}
		// After one end-of-frame wait, a still-missing database is logged once, and the coroutine
		// then waits frame by frame with no time limit.
		if (SVProtoDatabase.instance == null)
		{
			SVDebugLog.SplunkLogError("SVExperimentManagerBase.PopulateExperiments SVProtoDatabase_instance=null", string.Empty, string.Empty);
			while (SVProtoDatabase.instance == null)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		IDictionary experimentCollection = GetProtoExperiments();
		foreach (object item in experimentCollection.Values)
		{
			ProtoData experiment = item as ProtoData;
			
			InitializeExperiment(experiment.id, experiment);
		}
		
		// Stored values are loaded before the pull, so they are in place if the pull does not
		// finish within the wait below.
		LoadExperimentsFromPrefs();
		
		bool startedPull = PullExperiments();
		if (startedPull)
		{
			SetPollTimer();
			
			// wait for pulled experiments
			float experimentWaitTime = 0.0f;
			// Elapsed time is summed from Time.deltaTime each frame, so at 60 fps the wait lasts
			// about 180 frames unless a saved pull ends it early.
			while (experimentWaitTime < kSecondsToWaitOnExperiments)
			{
				if (_experimentsSavedToPrefs)
				{
					LoadExperimentsFromPrefs();
					break;
				}
				experimentWaitTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			SVDebugLog.SplunkLogError("SVExperimentManagerBase.PopulateExperiments startedPull=false pollTimer=" + pollTimer, string.Empty, string.Empty);
			pollTimer = 1.0f; // next attempt of experiment pull in 1 second
		}

		ExperimentsLoaded = true;
		// When a pull was saved during the wait, SaveExperimentsToPrefs has already applied
		// overrides; otherwise they are applied here from the stored values.
		if (!_experimentsSavedToPrefs)
		{
			OverrideData();
		}
		RaiseExperimentsInitialized();
		
		// Register for experiments refresh
		WellezoUsersession.PlayerIDChanged += OnPlayerIDChanged;
	}
	
	protected bool IsExperimentPulled(string experimentName)
	{
		return _experimentsToSaveToPreferences.ContainsKey(experimentName);
	}
	
	protected void ExperimentLog(string message)
	{
	}

	protected void SaveExperimentsToPrefs()
	{
		// Writes and flushes the JSON, marks the save and then reapplies overrides for every
		// experiment.
		PlayerPrefs.SetString(kExperimentsPrefKey, Legacy.Wellezo.Zdk.ZMiniJSON.Json.Serialize(_experimentsToSaveToPreferences));
		PlayerPrefs.Save();
		_experimentsSavedToPrefs = true;

		OverrideData();
	}
	
	public void ClearExperimentPrefs()
	{
		// Replacing the dictionary and saving stores an empty JSON object and reapplies overrides
		// against it.
		_experimentsToSaveToPreferences = new Dictionary<string, object>();
		SaveExperimentsToPrefs();
	}
	
	protected void OnPlayerIDChanged(string newID, string oldID)
	{
		// A pull is scheduled in 1 second only when the current session already reports the new
		// id.
		if (DapiClientV2.Singleton.CurrentSessionObject != null && DapiClientV2.Singleton.CurrentSessionObject.PlayerId == newID)
		{
			SVDebugLog.SplunkLogError("EosManager.OnPlayerIDChanged oldPollTimer=" + pollTimer, string.Empty, string.Empty);
			pollTimer = 1.0f; // next attempt of experiment pull in 1 second
		}
	}
	
	#region IUserBlobCallbacksSimple Methods
	public BlobSaveDictionary GetBlobDataToSave()
	{
		return new BlobSaveDictionary(_experimentOverrides.GetEnumerator(), true);
	}
	
	public virtual void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		bool dataChanged = false;
		// Counts as a change when the incoming data is null while local overrides exist, or when
		// the counts differ. Otherwise each key is compared, and a missing key or non-string value
		// counts as a change. Example: local {a:"1"} and blob {a:"2"} mark a change.
		if ((membersAndValues == null && _experimentOverrides.Count > 0) || (membersAndValues != null && _experimentOverrides.Count != membersAndValues.Count))
		{
			dataChanged = true;
		}
		else
		{
			foreach (string key in _experimentOverrides.Keys)
			{
				object blobObj, pingObj;
				if (membersAndValues.TryGetValue(key, out blobObj) &&
				    _experimentOverrides.TryGetValue (key, out pingObj) &&
				    blobObj is string && pingObj is string &&
				    CompareExperimentObjectValues(blobObj, pingObj))
				{
					continue;
				}
				dataChanged = true;
				break;
			}
		}

		// The incoming dictionary reference itself is kept, or an empty one when it is null. The
		// JSON mirror is set without a PlayerPrefs.Save call here.
		_experimentOverrides = membersAndValues != null ? membersAndValues : new Dictionary<string, object>();
		PlayerPrefs.SetString(kExperimentsOverridePrefKey, Legacy.Wellezo.Zdk.ZMiniJSON.Json.Serialize(_experimentOverrides));

		if (dataChanged)
		{
			OverrideData();
		}
	}

	protected virtual bool CompareExperimentObjectValues(object objFromBlob, object objFromPref)
	{
		return (string)objFromBlob == (string)objFromPref;
	}
	#endregion
	
	protected void OverrideData(string experimentName = null)
	{
		List<ProtoDataOverride> overrides = new List<ProtoDataOverride>(0);
		
		// Gathers entries from every override table. A non-empty experimentName keeps only that
		// experiment's entries, while null or empty keeps all of them. The subclass then applies
		// the list, values are logged, and both the class event and the engine notification are
		// raised.
		Dictionary<string, ProtoDataOverrideTable> dataOverrideTables = SVProtoDatabase.GetDataByType<ProtoDataOverrideTable>();
		if (dataOverrideTables != null && dataOverrideTables.Count > 0)
		{
			foreach (ProtoDataOverrideTable dataOverrideTable in dataOverrideTables.Values)
			{
				ProtoDataOverride[] entries = dataOverrideTable.Entries;
				if (entries != null)
				{
					for (int i = 0; i < entries.Length; i++)
					{
						if (!string.IsNullOrEmpty (experimentName) && experimentName != entries [i].experimentName) {
							continue;
						}
						
						overrides.Add (entries [i]);
					}
				}
			}
		}
		
		OverrideData(overrides);
		
		LogExperimentValues();
		
		RaiseNewExperimentOverrides();
		SVEngineNotifications.RaiseNewExperimentOverrides();
	}

	protected void SetPollTimer() {
		// Only an expired timer is reset to the backoff value; a timer still positive is left
		// unchanged and logged.
		if (pollTimer <= 0.0f) {
			pollTimer = GetPollTimerOnRetry();
		} else {
			SVDebugLog.SplunkLogError("SVExperimentManagerBase.SetPollTimer pollTimer=" + pollTimer + " > 0 NOT SETTING", string.Empty, string.Empty);
		}
	}

	public virtual void Update()
	{
		// Pulling starts only after PopulateExperiments has set ExperimentsLoaded, and a failed
		// start retries after 1 second instead of backing off.
		if ((pollTimer > 0.0f) && (ExperimentsLoaded))
		{
			pollTimer -= Time.deltaTime;
			if (pollTimer <= 0.0f)
			{
				bool startedPull = PullExperiments();
				if (startedPull)
				{
					SetPollTimer();
				}
				else
				{
					pollTimer = 1.0f; // next attempt of experiment pull in 1 second
				}
			}
		}
	}

	protected float GetPollTimerOnRetry() {
		uint[] backOff = {60,120,240,480,960}; // seconds
		// The modulo keeps the index within the five entries. For example, retryAttempt 2 gives
		// 240 plus Random.Next(0,60), which is 240 to 299 seconds.
		retryAttempt %= (uint)backOff.Length;
		long retryNum = backOff[retryAttempt] + new System.Random().Next(0,60); // added to spread out users' requests
		return retryNum;
	}
}
