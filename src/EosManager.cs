/*
 * Manages EOS A/B experiment assignments and conversion-event logging on top of the shared
 * experiment manager base. Each experiment starts as a proto default, saved assignments from
 * PlayerPrefs replace it, and PullExperiments then sends a request whose reply
 * OnExperimentsReceived applies, saves and announces. Readers go through GetExperimentVariant,
 * where a string override takes precedence over the assigned variant. OverrideData turns variants
 * and their variables into proto value overrides. Events are queued and sent in batches, and each
 * one stays queued until the server confirms it. Alliance events force a short poll so guild
 * experiments are requested once the alliance is known.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Legacy.Wellezo.Zdk;
using Wellezo.Zdk.Services.Common;

/// <summary>
/// Holds one entry per proto-defined experiment, keyed by name; the busy flags limit the game to
/// one assignment request and one event batch in flight at a time.
/// </summary>
public class EosManager : SVExperimentManagerBase, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
	public const string SOURCE_APP_ID = "YOUR_EOS_APP_ID";  // EOS AppId

	/// <summary>
	/// Static and filled by callers of ParseDetailedExperiments; nothing in this class reads it.
	/// </summary>
	public static Dictionary<string, DetailedEosExperiment> DetailedExperiments;
	/// <summary>
	/// Experiment names the server reported with EXPERIMENT_DOES_NOT_EXIST; entries are only added,
	/// never cleared here.
	/// </summary>
	public HashSet<string> MissingExperiments = new HashSet<string>();

	/// <summary>
	/// Created in Awake and set to null in OnDestroy; the keys are fixed by InitializeExperiment
	/// and later code only replaces the values.
	/// </summary>
	private SODictionary<EosExperiment> _experiments;
	/// <summary>
	/// Set when an assignment request is sent, and cleared by OnExperimentsReceived or when the
	/// send call fails, so PullExperiments refuses overlapping pulls.
	/// </summary>
	private bool _experimentsBusy;
	/// <summary>
	/// Same guard for event batches: set before LogEvents, cleared on its callback or when the call
	/// returns false.
	/// </summary>
	private bool _logEventBusy;
	/// <summary>
	/// Request attributes keyed by name; a repeated AddAttribute overwrites the value and nothing
	/// removes entries, so every value ever added is sent with later requests.
	/// </summary>
	private Dictionary<string, string> _attributes = new Dictionary<string, string>();
	/// <summary>
	/// Events waiting for server confirmation, in queue order; a successful send does not empty it,
	/// only confirmed entries are removed.
	/// </summary>
	private List<EosEvent> _queuedEvents = new List<EosEvent>(0);

	public static EosManager Instance
	{
		get { return SVSingleton<EosManager>.Get(); }
	}

	public static event Action OnUpdateAttributes;                   // callback for when we should update attributes

	/// <summary>
	/// Lets listeners add attributes; PullExperiments raises it after its own UpdateAttributes and
	/// before the attributes are handed to the request.
	/// </summary>
	public static void RaiseUpdateAttributes()
	{
		if (OnUpdateAttributes != null)
		{
			OnUpdateAttributes();
		}
	}

	public delegate void DefaultExperimentValueUsedHandler(string experimentName, string val);
	public event DefaultExperimentValueUsedHandler OnDefaultExperimentValueUsed;

	public void RaiseDefaultExperimentValueUsed(string experimentName, string val)
	{
		if (OnDefaultExperimentValueUsed != null)
		{
			OnDefaultExperimentValueUsed(experimentName, val);
		}
	}

	protected override IDictionary Experiments
	{
		get
		{
			return _experiments;
		}
	}

	/// <summary>
	/// Seeds the experiment with its proto default as the variant and with no variables or event
	/// payload, so reads work before any pull or saved data.
	/// </summary>
	protected override void InitializeExperiment(string experimentName, ProtoData experiment)
	{
		ProtoEosExperiment typedExperiment = experiment as ProtoEosExperiment;
		
		if (experiment == null)
		{
			return;
		}
		
		_experiments[experimentName] = new EosExperiment(experimentName, typedExperiment.defaultValue, null, null);
	}
	
	protected override void LogExperimentValues()
	{
		StringBuilder experimentValues = new StringBuilder();

		foreach (KeyValuePair<string, object> kvp in _experiments)
		{
			// PadLeft(64) right-aligns names in a column; longer names are kept whole. The value
			// comes from GetExperimentVariant, so overrides are what gets logged.
			experimentValues.AppendLine(kvp.Key.PadLeft(64) + ":" + GetExperimentVariant(kvp.Key));
		}
		
		ExperimentLog("Experiment Values:" + Environment.NewLine + experimentValues.ToString());
	}

	public override void Awake()
	{
		// These pref key names are the ones LoadExperimentsFromPrefs reads and that the saved
		// assignments are stored under.
		kLogGroup = "SVEosManager";
		kExperimentsPrefKey = "EosExperimentsv3";
		kExperimentsOverridePrefKey = "EosExperimentsOverridev3";
		kPullRateKey = "ExperimentsPullRateMinutesEosv3";
		
		_experiments = new SODictionary<EosExperiment>();	// do this once, before Awake() in the 'base'
		
		// All three alliance signals share one handler, which shortens the poll timer so guild
		// experiments get requested soon.
		AllianceManager.AllianceInitialized += RefreshAllianceExperiments;
		AllianceManager.CurrentAllianceChanged += RefreshAllianceExperiments;
		AllianceManager.AllianceQuit += AllianceManager_AllianceQuit;
		
		base.Awake();
	}

	protected override void OnDestroy()
	{
		_experiments = null; //done once in base.Awake() so do it here in OnDestroy
		
		// Unsubscribes the same three handlers as Awake; AllianceManager's events are static, and
		// a handler left on them would keep the destroyed manager reachable and still called.
		AllianceManager.AllianceInitialized -= RefreshAllianceExperiments;
		AllianceManager.CurrentAllianceChanged -= RefreshAllianceExperiments;
		AllianceManager.AllianceQuit -= AllianceManager_AllianceQuit;
		
		base.OnDestroy();
	}

    /// <summary>
    /// Lets the check in Update run only once per manager lifetime.
    /// </summary>
    protected bool pulledGuildExperiments = false;
    /// <summary>
    /// Set by RefreshAllianceExperiments; Update logs an error if the alliance is initialized
    /// before this callback was seen.
    /// </summary>
    protected bool allianceInitializedCallback = false;
	
	/// <summary>
	/// Runs its check once, on the first frame the alliance is initialized, then defers to the base
	/// update.
	/// </summary>
	public override void Update () 
	{
        //Special Distro 2012 Logic - pull guild experiments when the player joins or creates a guild
        if (!pulledGuildExperiments && AllianceManager.IsAllianceInitialized)
        {
            // A missing callback is only logged; the pull still proceeds on whatever timer is set.
            if (!allianceInitializedCallback)
            {
                //this is an error because we should have received this message before entering in this block of code.
                SVDebugLog.SplunkLogError("EosManager.Update AllianceManager.IsAllianceInitialized=true pulledGuildExperiments=false allianceInitializedCallback=false pollTimer=" + pollTimer, string.Empty, string.Empty);
            }
            //This is an error because we should never have a poll timer <= 0
            if (pollTimer > 1f || pollTimer <= 0f)
            {
                // RefreshAllianceExperiments leaves the timer at 1, so a valid value lies in (0,
                // 1]; for example 0.4 passes, while 0 or 5 is logged and replaced with a 60-second
                // wait.
                SVDebugLog.SplunkLogError("EosManager.Update AllianceManager.IsAllianceInitialized=true pulledGuildExperiments=false pollTimer=" + pollTimer + " > 1 || <= 0", string.Empty, string.Empty);
                pollTimer = 60.0f;                
            }
            pulledGuildExperiments = true;
        }

		base.Update();
	}

	protected override IDictionary GetProtoExperiments()
	{
		return SVProtoDatabase.GetDataByType<ProtoEosExperiment>(true);
	}
	
	public override IEnumerator PopulateExperiments()
	{
		return base.PopulateExperiments();
	}

	public void AddAttribute (string attributeName, string attributeValue)
	{
		_attributes [attributeName] = attributeValue;
	}

	/// <summary>
	/// Flattens the attributes into name=value pairs joined by semicolons, e.g. {a:1, b:2} gives
	/// "a=1;b=2"; an empty dictionary gives an empty string.
	/// </summary>
	public string GetAttributesAsHeaderPayload()
	{
		if (_attributes == null)
		{
			return string.Empty;
		}
		
		string[] attributes = new string[_attributes.Count];
		int attributesIx = 0;
		
		foreach (KeyValuePair<string, string> kvp in _attributes)
		{
			attributes[attributesIx] = kvp.Key + "=" + kvp.Value;
			attributesIx++;
		}
		
		return string.Join(";", attributes);
	}

	/// <summary>
	/// Each requested experiment is sent as a one-key map naming it; PullExperiments builds one per
	/// experiment that passes ShouldGetExperiment.
	/// </summary>
	private Dictionary<string, object> GetExperimentPayload(string experimentName)
	{
		Dictionary<string, object> payload = new Dictionary<string, object>() { { "experiment", experimentName } };
		
		return payload;
	}

	/// <summary>
	/// Callback for WellezoEosManager.GetAssignments. Only a 200 reply with a "data" list counts as
	/// a pull: it updates experiments, saves them and raises the pulled notifications. Any other
	/// outcome counts a retry and sets a backoff poll time without saving.
	/// </summary>
	private void OnExperimentsReceived(ServiceClientResult<string> result)
	{
		// Cleared first, on every path, so a failed reply never blocks the next pull.
		_experimentsBusy = false;
		
		if (result != null && result.Response != null && !string.IsNullOrEmpty(result.Response.Text) && result.Response.Status == 200)
		{
			Dictionary<string, object> jsonObj = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(result.Response.Text) as Dictionary<string, object>;

			if (jsonObj != null)
			{
				// A reply without a "data" list falls to the else branch below, is treated like a
				// failed request and skips saving and notifications.
				IEnumerable data = jsonObj.ContainsKey("data") ? jsonObj["data"] as IEnumerable : null;
				
				if (data != null)
				{					
					foreach(object x in data)
					{
						Dictionary<string, object> element = x as Dictionary<string, object>;

						string experimentName = element.ContainsKey("experiment") ? element["experiment"].ToString() : "NULL experiment name";
						
						if (element.ContainsKey("error"))
						{
							Dictionary<string, object> err = element["error"] as Dictionary<string, object>;
							
							string errCode = err.ContainsKey("code") ? err["code"] as string : "No Code From Server";
							string errMsg = err.ContainsKey("message") ? err["message"] as string : "No Message From Server";
														
							// Only a missing experiment is remembered and dropped from the save
							// dictionary, so its stale assignment is not written back; other
							// errors keep the earlier value.
							if (errCode.Equals("EXPERIMENT_DOES_NOT_EXIST"))
							{
								SVDebugLog.SplunkLogError(kLogGroup + " Error occured for experiment '" + experimentName + "': " + errCode + " - " + errMsg, string.Empty, string.Empty);								
								MissingExperiments.Add (experimentName);
								_experimentsToSaveToPreferences.Remove (experimentName);
							}
							else	// some other error happened
							{
								SVDebugLog.SplunkLogError(kLogGroup + " Error occured for experiment '" + experimentName + "': " + errCode + " - " + errMsg, string.Empty, string.Empty);
							}
						}
						else
						{				
							// The variant is read under the key "variant", the same string as
							// EOS_VARIANT_PREFIX; variables and event payload are optional and
							// stay null when absent.
							string variant = element.ContainsKey(EOS_VARIANT_PREFIX) ? (string) element[EOS_VARIANT_PREFIX] : null;
							Dictionary<string, object> variables = element.ContainsKey("variables") ? (Dictionary<string, object>) element["variables"] : null;
							string eventPayload = element.ContainsKey("eventPayload") ? (string) element["eventPayload"] : null;
							
							// These may be null, in that case just return the value with no previous argument
							EosExperiment experiment = new EosExperiment(experimentName, variant, variables, eventPayload);
							_experiments[experimentName] = experiment;
							_experimentsToSaveToPreferences[experimentName] = experiment.SerializableData;
						}
					}

					// A usable data list resets the retry count, even if every element in it
					// carried an error.
					SVExperimentManagerBase.retryAttempt = 0;   // reset the count if we have at least one valid one
				}
				else
				{
					// Backoff paths increment retryAttempt before GetPollTimerOnRetry reads it, so
					// each consecutive failure produces a new poll time.
					SVDebugLog.SplunkLogError("EosManager.OnExperimentsReceived data=null pollTimer=" + pollTimer, string.Empty, string.Empty);
					++SVExperimentManagerBase.retryAttempt;	
					pollTimer = GetPollTimerOnRetry();
					return;
				}
			}
			else
			{
				SVDebugLog.SplunkLogError("EosManager.OnExperimentsReceived _experimentData=null pollTimer=" + pollTimer, string.Empty, string.Empty);
				++SVExperimentManagerBase.retryAttempt;	
				pollTimer = GetPollTimerOnRetry();
				return;
			} 

			// Saving happens only after all elements are applied, so the stored set matches
			// _experimentsToSaveToPreferences as rebuilt above.
			SaveExperimentsToPrefs();
			
			// isFirstPull makes the first-pulled notification fire only once per manager; the
			// general pulled notification follows on every successful reply.
			if (isFirstPull)
			{
				SVEngineNotifications.RaiseExperimentsFirstPulled();
				isFirstPull = false;
			}

			SVEngineNotifications.RaiseExperimentsPulled();
		}
		else
		{
			//Check if we return something but something wrong on the response. 
			if (result != null && result.Response != null)
			{
				// Covers replies that arrived with a non-200 status or empty text; both lead to
				// the same retry path as a null result.
				SVDebugLog.SplunkLogError("EosManager.OnExperimentsReceived request_response=not_null request_response_status=" + result.Response.Status + " text=" + result.Response.Text + " pollTimer=" + pollTimer, string.Empty, string.Empty);
			}
			else
			{
				SVDebugLog.SplunkLogError("EosManager.OnExperimentsReceived request_response=null pollTimer=" + pollTimer, string.Empty, string.Empty);
			}
			++SVExperimentManagerBase.retryAttempt;	
			pollTimer = GetPollTimerOnRetry();
			return;
		}
	}
		
	/// <summary>
	/// Static parser for the detailed experiment listing. It returns an empty dictionary for a null
	/// or non-200 response, or for unparseable or data-less JSON, so callers get a dictionary
	/// object in each of these cases.
	/// </summary>
	public static Dictionary<string, DetailedEosExperiment> ParseDetailedExperiments(HTTP.Response response)
	{
		Dictionary<string, DetailedEosExperiment> experiments = new Dictionary<string, DetailedEosExperiment>();
		
		// An "error" object in the body is read but does not stop parsing; any "data" list beside
		// it is still processed.
		if (response != null && response.status == 200)
		{		
			Dictionary<string, object> commonJsonObj = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(response.Text) as Dictionary<string, object>;
		
			if (commonJsonObj != null)
			{
				if (commonJsonObj.ContainsKey("error") && commonJsonObj["error"] != null)
				{
					Dictionary<string, object> err = commonJsonObj["error"] as Dictionary<string, object>;
					
					string errCode = err.ContainsKey("code") ? err["code"] as string : "No Code From Server";
                    string errMsg = err.ContainsKey("message") ? err["message"] as string : "No Message From Server";
				}
				
				IEnumerable data = commonJsonObj.ContainsKey("data") ? commonJsonObj["data"] as IEnumerable : null;
				
				if (data != null)
				{
                    
					foreach(object x in data)
					{
						Dictionary<string, object> element = x as Dictionary<string, object>;
				
						// Elements without "name" share this placeholder key, so several of them
						// collapse into one entry, the last one.
						string experimentName = "NULL experiment name";
						if(element.ContainsKey("name"))
						{
							experimentName = element["name"].ToString ();
						}
												
						DetailedEosExperiment expObj = new DetailedEosExperiment();
						expObj.experimentName = experimentName;
						
						// Parse Configuration
						if(element.ContainsKey("configuration"))
						{
							Dictionary<string, object> configuration = element["configuration"] as Dictionary<string, object>;
							
							Dictionary<string, object> eosConfig = null;
							
							// Variants are read only from the configuration entry under
							// WellezoConstants.EosConfiguration; without it, or without a
							// "variants" list, the experiment's variants stay unset.
							string eosConfigKey = WellezoConstants.EosConfiguration;
							if(configuration.ContainsKey(eosConfigKey))
							{
								eosConfig = configuration[eosConfigKey] as Dictionary<string, object>;
							}
							
							if(eosConfig != null)
							{
								IEnumerable variants = eosConfig.ContainsKey("variants") ? eosConfig["variants"] as IEnumerable : null;
								
								if(variants != null)
								{
									List<DetailedEosVariant> variantsArray = new List<DetailedEosVariant>();
									foreach(object variant in variants)
									{
										Dictionary<string, object> variantEntry = variant as Dictionary<string, object>;
								
										DetailedEosVariant variantObj = new DetailedEosVariant();
										
										if(variantEntry.ContainsKey("name"))
										{
											variantObj.variantName = variantEntry["name"].ToString ();
										}
										
										if(variantEntry.ContainsKey("description"))
										{
											variantObj.description = variantEntry["description"].ToString ();
										}
										
										if(variantEntry.ContainsKey("variables"))
										{
											Dictionary<string, object> variables = variantEntry["variables"] as Dictionary<string, object>;
											// The variables are copied into a new dictionary, so
											// later changes to the parsed JSON object do not reach
											// variantObj.
											variantObj.variables = new Dictionary<string, object>();
											foreach(var kv in variables)
											{
												variantObj.variables[kv.Key] = kv.Value;
											}
										}
										
										variantsArray.Add (variantObj);
									}
									
									expObj.variants = variantsArray.ToArray();
								}
							}
						}
						
						// A repeated experiment name overwrites the earlier entry.
						experiments[expObj.experimentName] = expObj;
					}
				}
			}
		}
		return experiments;
	}
	
	/// <summary>
	/// Refreshes the attributes sent with each pull: average of the last 5 hard-currency spends,
	/// app version, guild id and the guild id modulo a proto setting.
	/// </summary>
	private void UpdateAttributes ()
	{
		// always update attributes before doing the pull. Getters are responsible for raising events
		// to gather the relevant pieces of data
		AddAttribute("request.custom.AvgLast5Transactions", IAPManager.GetAvgSpentOnLastTransactions(PurchaseCategory.HardCurrency, 5).ToString());
		AddAttribute("request.custom.AppVersion", Legacy.Wellezo.Zdk.WellezoConstants.AppVersionRequiredByForcedUpdate.ToStringInvariant());
		long guildId = 0;
		// Example: modVal 10 and guild id "12345" give modId 5, sent as
		// "request.custom.GuildIdMod10" = "5". With no alliance, or an id that is not a long, both
		// values are -1.
		int modVal = (int)SVProtoDatabase.GetSetting("GuildExperimentModValue");
		int modId = 0;
		if (AllianceManager.CurrentAlliance != null && long.TryParse(AllianceManager.CurrentAlliance.Id, out guildId))
		{
			modId = (int)(guildId % modVal);
		}
		else
		{
			guildId = -1;
			modId = -1;
		}
		AddAttribute("request.custom.GuildId", guildId.ToString());
		// The attribute name includes modVal, so each distinct setting value adds a different key.
		AddAttribute("request.custom.GuildIdMod" + modVal, modId.ToString());
	}

	/// <summary>
	/// Returns false only when offline, when there is no session or player id, or when a pull is
	/// already in flight. Otherwise it returns true even if nothing was sent, after setting a
	/// fallback poll time.
	/// </summary>
	protected override bool PullExperiments()
	{
		if (!NetStatus.IsOnline())
		{
			SVDebugLog.SplunkLogError("EosManager.PullExperiments internet not available", string.Empty, string.Empty);
			return false;
		}
		
		if (DapiClientV2.Singleton.CurrentSessionObject == null || string.IsNullOrEmpty(DapiClientV2.Singleton.CurrentSessionObject.PlayerId))
		{
			SVDebugLog.SplunkLogError("EosManager.PullExperiments auth not ready (dapi session or player id)", string.Empty, string.Empty);
			return false;
		}
		
		// Checked before UpdateAttributes so a refused call leaves the attributes untouched.
		if (_experimentsBusy) 
		{
			SVDebugLog.SplunkLogError(kLogGroup + " Cached _httpCall already in use, you should check it before calling SendExperimentsRequest", string.Empty, string.Empty);
			return false;
		}
		
		// Attributes are refreshed before the experiment list is built; RaiseUpdateAttributes
		// below lets listeners add more before sending.
		UpdateAttributes();
		
		List<Dictionary<string, object>> experimentPayloads = new List<Dictionary<string, object>>(0);
		
		foreach (KeyValuePair<string, object> kvp in _experiments)
		{		
			string experiment = kvp.Key;
			EosExperiment expObj = kvp.Value as EosExperiment;
			
			if (ShouldGetExperiment(expObj))
			{
				Dictionary<string, object> payload = GetExperimentPayload(experiment);
				experimentPayloads.Add(payload);
			}
		}
		
		if (experimentPayloads.Count > 0)
		{
			_experimentsBusy = true;
			
			// The busy flag is set before the request goes out, so a callback that arrives during
			// GetAssignments still clears it.
			RaiseUpdateAttributes();
			
			// An empty attribute set is passed as null rather than as an empty dictionary.
			Dictionary<string, string> attributes = (_attributes != null && _attributes.Count > 0) ? _attributes : null;
			
			// A false return means the request was not sent: the busy flag is released and the
			// next try waits 60 seconds.
			if (!Legacy.Wellezo.Zdk.WellezoEosManager.GetAssignments(experimentPayloads, attributes, OnExperimentsReceived))
			{
				_experimentsBusy = false;
				SVDebugLog.SplunkLogError("EosManager.PullExperiments !WellezoEosManager.GetAssignments pollTimer=" + pollTimer, string.Empty, string.Empty);
				pollTimer = 60f; // don't wanna spam the server if the query fails to fire at least once a minute
			}
		}
		else
		{
			SVDebugLog.SplunkLogError("EosManager.PullExperiments desiredExperimentsCount=" + experimentPayloads.Count + " <= 0 pollTimer=" + pollTimer, string.Empty, string.Empty);
			pollTimer = 60.0f;// Shouldn't get here, just default to one minute if we somehow do
		}
		
		LogExperimentEvents(); // try logging events back here in case LogEvent was called before we had an auth code
		// Runs even when the pull was not sent, so queued events get another chance on each poll.
		return true;
	}
	
	/// <summary>
	/// Cleared by the first successful OnExperimentsReceived.
	/// </summary>
	private bool isFirstPull = true;

	/// <summary>
	/// Experiments without a matching proto are never requested; guild experiments are requested
	/// only after the alliance is initialized.
	/// </summary>
	bool ShouldGetExperiment(EosExperiment experiment)
	{
		if (experiment == null)
		{
			return false;
		}

		ProtoEosExperiment proto = SVProtoDatabase.GetDataByTypeAndId<ProtoEosExperiment>(experiment.experimentName);
		if (proto == null)
		{
			return false;
		}
		
		if (proto.isGuild)
		{
			// Specific restrictions on guild experiments
			return AllianceManager.IsAllianceInitialized;
		}
		
		return true;
	}
	
	/// <summary>
	/// Wired to alliance initialized, changed and quit in Awake.
	/// </summary>
	void RefreshAllianceExperiments()
	{
		// A 1-second poll timer after alliance changes. Update also reads
		// allianceInitializedCallback to tell whether this ran before initialization was seen.
		pollTimer = 1;
        allianceInitializedCallback = true;
	}
	
	void AllianceManager_AllianceJoin(string allianceId, bool isOwner)
	{
		RefreshAllianceExperiments();
	}
	
	void AllianceManager_AllianceQuit(string allianceId)
	{
		RefreshAllianceExperiments();
	}

	/// <summary>
	/// Restores overrides and saved assignments. Saved entries are applied only to names already
	/// seeded in _experiments; names not seeded stay in the save dictionary untouched.
	/// </summary>
	protected override void LoadExperimentsFromPrefs()
	{			
		if (PlayerPrefs.HasKey(kExperimentsOverridePrefKey))
		{
			Dictionary<string, object> experiments = (Dictionary<string, object>) Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(PlayerPrefs.GetString(kExperimentsOverridePrefKey));
		
			if (experiments != null)
			{
				_experimentOverrides = experiments;
			}
		}
		if (PlayerPrefs.HasKey(kExperimentsPrefKey))
		{
			Dictionary<string, object> experiments = (Dictionary<string, object>) Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(PlayerPrefs.GetString(kExperimentsPrefKey));
			
			if (experiments != null)
			{
				// Keys are copied first because assigning into _experiments while enumerating it
				// would invalidate the enumerator.
				List<string> orderedKeys = new List<string> (_experiments.Keys);
				
				foreach (string experimentName in orderedKeys)
				{
					if (experiments.ContainsKey(experimentName))
					{
						_experiments[experimentName] = new EosExperiment((Dictionary<string, object>) experiments[experimentName]);	
					}
				}
			}
			else
			{
				// Saved text that does not parse to an object resets the save dictionary to empty;
				// if the pref key is absent, the save dictionary is left as it was.
				experiments = new Dictionary<string, object>();
			}
			
			_experimentsToSaveToPreferences = experiments;
		}
	}
	
	/*
	 * RESULT DATA HELPERS
	 **/
	
	public string GetExperimentVariant(string experimentName)
	{
		// Order of lookup: a string override, then the assigned variant, then an empty string for
		// unknown or null/empty names.
		if (string.IsNullOrEmpty(experimentName))
		{
			return string.Empty;
		}

		// test to see if this experiment has an override
		object variantOverride = null;
		// Overrides are read from the singleton Instance, not from this object; a non-string
		// override value is ignored and lookup falls through to the assignment.
		if (Instance != null && Instance._experimentOverrides.TryGetValue(experimentName, out variantOverride))
		{
			string v = variantOverride as string;
			if (v != null)
			{
				return v;
			}
		}

		if (_experiments == null)
		{
			return string.Empty;
		}
		
		EosExperiment experiment;
		if (_experiments.TryGetValue(experimentName, out experiment))
		{
			return experiment.variant;
		}

		return string.Empty;
	}

	/// <summary>
	/// Accepts "variantN" in any case, a bare integer, "holdout" or "control". Examples: "Variant3"
	/// gives 3, "7" gives 7, "control" gives true with 0, while "variant" or "variantX" gives false
	/// with 0.
	/// </summary>
	public bool TryParseIntFromVariantString(string variantString, out int result)
	{
		result = 0;
		var hasInt = false;
		if (!string.IsNullOrEmpty(variantString))
		{
			var lcaseVariationString = variantString.ToLowerInvariant();
			// The comparison is done on the lowercased string, so the prefix matches "VARIANT" as
			// well.
			if (lcaseVariationString.StartsWith(EOS_VARIANT_PREFIX)
				&& int.TryParse(lcaseVariationString.Substring(EOS_VARIANT_PREFIX.Length), out result))
			{
				hasInt = true;
			}
			else if (lcaseVariationString == EOS_VARIANT_HOLDOUT
				|| lcaseVariationString == EOS_VARIANT_CONTROL)
			{
				hasInt = true;
			}
			else if (int.TryParse(lcaseVariationString, out result))
			{
				hasInt = true;
			}
		}
		return hasInt;
	}
	
	// warning: this will return 0 if the variant isn't an int variant.
	public int GetExperimentVariantAsInt(string experimentName)
	{
		// this just tries to convert a string variant into an int.  It doesn't bother with 
		// isEnabled or isValid checks
		int result = 0;
		// Holdout and control map to 0 without a log line; only unparseable variants are logged.
		var variant = GetExperimentVariant(experimentName);
		if (!TryParseIntFromVariantString(variant, out result))
		{
			ExperimentLog("Cannot map EOS experiment variant to int: " + experimentName + "=\"" + variant + "\". Defaulting to 0.");
		}
		return result;
	}
	
	/// <summary>
	/// Reads through Instance, so it returns the singleton's dictionary even when called on another
	/// object.
	/// </summary>
	public SODictionary<EosExperiment> GetExperiments()
	{
		return ((EosManager)EosManager.Instance)._experiments;
	}
	
	public EosExperiment GetExperiment(string name)
	{
		return _experiments[name];
	}

	/// <summary>
	/// Expression-engine entry points: the argument count is checked against one named parameter,
	/// then args[0] is cast to string and resolved through the singleton.
	/// </summary>
	public static object getExperimentVariant(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getExperimentVariant", args, new string[] { "experimentName" });
		
		string experimentName = (string) args[0];
		
		return Instance.GetExperimentVariant(experimentName);
	}
	
	public static object getExperimentVariantAsInt(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getExperimentVariantAsInt", args, new string[] { "experimentName" });

		string experimentName = (string) args[0];
		
		return Instance.GetExperimentVariantAsInt(experimentName);
	}
	
	/// <summary>
	/// Returns the experiment's variables only when it is valid; variantName does not affect the
	/// result.
	/// </summary>
	private Dictionary<string, object> GetVariables(EosExperiment experiment, string variantName)
	{
		Dictionary<string, object> variables = null;

		// NOTE: having a variation without variables is perfectly valid!
		if (experiment.isValid && experiment.variables != null)
		{
			variables = experiment.variables;
		}

		return variables;
	}

	/// <summary>
	/// Applies experiment values to proto data in two passes: per-override values chosen by the
	/// current variant, then every variable of each valid experiment whose name matches a
	/// ProtoSetting id.
	/// </summary>
	protected override void OverrideData (List<ProtoDataOverride> overrides)
	{
		foreach (ProtoDataOverride o in overrides)
		{
			string experimentName = o.experimentName;
			string variantName = GetExperimentVariant(experimentName);
			
			// A null value means the override has nothing for this variant and nothing is raised.
			string valStr = o.GetValueForString(variantName);
			if (valStr != null)
			{
				string overrideField = o.overrideFieldIndex;
				
				if (valStr.StartsWith(EOS_OVERRIDE_VALUE_VARIABLE_PREFIX))
				{
					// handle the case where it's a variable name
					string varName = valStr.Substring(EOS_OVERRIDE_VALUE_VARIABLE_PREFIX.Length);
					// Example: "VARIABLE=maxTroops" looks up "maxTroops" in this experiment's
					// variables and raises its string value. If the variable is missing, nothing
					// is raised, and the continue below keeps the literal text from being used.
					EosExperiment expt = GetExperiment(experimentName);
					Dictionary<string, object> vars = GetVariables(expt, variantName);
					
					if (expt.isValid && vars != null && vars.ContainsKey (varName))
					{
						string varVal = vars[varName].ToString();
						SVExperimentManagerBase.RaiseOverrideValue(o.protoObjectId, overrideField, varVal);
					}
					continue;
				}
				
				// Plain values are raised as given, without checking whether the experiment is
				// valid.
				SVExperimentManagerBase.RaiseOverrideValue(o.protoObjectId, overrideField, valStr);
			}
		}

		// iterate over the experiments and get the values
		foreach(KeyValuePair<string, object> kvp in _experiments)
		{
			EosExperiment exp = kvp.Value as EosExperiment;
			if (exp == null)
			{
				continue;
			}
			
			// Variant names come through GetExperimentVariant, so an override can change which
			// variant is used.
			string variantName = GetExperimentVariant(exp.experimentName);
			Dictionary<string, object> variables = GetVariables(exp, variantName);
			
			if (variables == null)
			{
				continue;
			}
			
			// get the setting override from the variant
			foreach(KeyValuePair<string, object> kvp2 in variables)
			{
				// is there an override for this protoId?
				ProtoData pd = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(kvp2.Key);
				
				if (pd == null)
				{
					// We don't check at this level, because it's important for 'ProtoExpressionEvalEnvironment' decorators to work
					continue;
				}

				// Only ProtoSetting entries are overridden here; other proto types found by the
				// same id are skipped.
				if (pd is ProtoSetting)
				{
					if (exp.isValid)
					{
						(pd as ProtoSetting).isOverridden = true;
						(pd as ProtoSetting).stringValue = kvp2.Value.ToString();
					}
				}
			}
		}
	}

	/*
	 * EVENT LOGGING API:
	 * 
	 * Following our events on EOS, so we can track conversions in our game.
	 **/
		 
	public void QueueExperimentEvent(string experiment, EosEventType type, Dictionary<string, object> attributes = null)
	{
		// Events for experiments not in _experiments are dropped with no queueing or log.
		if (!_experiments.ContainsKey(experiment))
		{
			// Dev warning already made to the experiment name / type
			return;
		}

		// The experiment's event payload, which may be null, is copied into the event as it is
		// queued, so a later pull does not change it.
		string payload = _experiments[experiment].eventPayload; // may be null
		_queuedEvents.Add(new EosEvent(experiment, type, payload, attributes));
		
		LogExperimentEvents();
	}

	private void LogExperimentEvents()
	{
		// Only one batch is in flight; events added meanwhile wait in the queue and are sent with
		// the next call after the callback clears the flag.
		if (_logEventBusy)
		{
			return;
		}
		
		if (_queuedEvents.Count < 1)
		{
			return;
		}

		// Optional.  Sends information along with ALL experiments being logged
		Dictionary<string, string> attributes = (_attributes != null && _attributes.Count > 0) ? _attributes : null;

		// Sends every queued event, including ones sent before that were not confirmed, so an
		// event is resent until a success entry removes it.
		_logEventBusy = true;

		// we can't use a lambda inside of the ToLogData function because it needs to be serializable
		// and it's not a codegenned serializable.
		Func<EosEvent, Dictionary<string, object>> logDataLambda = (delegate(EosEvent x) { return x.ToLogData(); });
		
		// A false return means nothing was sent; the flag is released so the next
		// QueueExperimentEvent or PullExperiments can retry.
		if (!Legacy.Wellezo.Zdk.WellezoEosManager.LogEvents(_queuedEvents.Select(logDataLambda).ToList(), attributes, OnLogEventsReceived))
		{
			_logEventBusy = false;
		}
	}

	/// <summary>
	/// Removes from the queue only the events the server marks as successful; failed or unmentioned
	/// ones stay for the next batch.
	/// </summary>
	private void OnLogEventsReceived(ServiceClientResult<string> result)
	{
		_logEventBusy = false;

		if (result != null && result.Response != null && result.Response.Status == 200 && !string.IsNullOrEmpty(result.Response.Text))
		{
			Dictionary<string, object> jsonObj = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(result.Response.Text) as Dictionary<string, object>;

			if (jsonObj != null)
			{
				IEnumerable data = jsonObj.ContainsKey("data") ? jsonObj["data"] as IEnumerable : null;
				
				if (data != null)
				{					
					foreach(object x in data)
					{
						Dictionary<string, object> element = x as Dictionary<string, object>;
						
						string experimentName = element.ContainsKey("experiment") ? element["experiment"].ToString() : null;
						string type = element.ContainsKey("type") ? element["type"].ToString() : null;
						bool success = element.ContainsKey("success") ? (bool) element["success"] : false;
						
						// A missing "success" key counts as failure.
						if (success)
						{
							RemoveExperimentEventFromQueue(experimentName, type);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Maps the server's type text back to the enum: "result" to Result, "view" to View; any other
	/// text, or an empty experiment name, removes nothing.
	/// </summary>
	private void RemoveExperimentEventFromQueue(string experimentName, string type)
	{
		if (string.IsNullOrEmpty(experimentName))
		{
			return;
		}
		
		EosEventType evType = EosEventType.View;
		
		if (type == "result")
		{
			evType = EosEventType.Result;
		}
		else if (type != "view")
		{
			return;
		}
		
		// Find value in queued events
		int foundIndex = -1;
		// Only the first matching event is removed, so two queued views of one experiment need two
		// success entries to clear both.
		for (int i = 0, iMax = _queuedEvents.Count; i < iMax; ++i)
		{
			EosEvent ev = _queuedEvents[i];
			
			if (ev.ExperimentName == experimentName && ev.Type == evType)
			{
				foundIndex = i;
				break;
			}
		}
		
		if (foundIndex > -1)
		{
			_queuedEvents.RemoveAt(foundIndex);
		}
	}
	
	/* 
	 *  SYSTEM VARIABLES 
	 **/
    public const string EOS_VARIANT_PREFIX = "variant";
    /// <summary>
    /// Holdout and control are the non-numeric variants that TryParseIntFromVariantString still
    /// accepts, both as 0; the VARIABLE= prefix marks override values that name a variant variable.
    /// </summary>
    public const string EOS_VARIANT_HOLDOUT = "holdout";
    public const string EOS_VARIANT_CONTROL = "control";
    public const string EOS_OVERRIDE_VALUE_VARIABLE_PREFIX = "VARIABLE=";
}
