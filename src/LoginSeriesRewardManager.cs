/*
 * Builds and serves login series reward data: regular series come from the proto database at
 * initialization, and further regular and paid series are parsed from JSON settings once the
 * experiment manager raises its initialized event. Rewards, dates and series in those settings are
 * read in that order so later sections can refer to earlier ones, and each parsed series gets its
 * dates through the shared eosDates and rewardSeries lists. Progress for each series is saved and
 * restored through the user blob callbacks, keyed by series id. Queries for the active series
 * prefer a paid one over a regular one.
 */
using UnityEngine;
using System.Collections.Generic;

using Facebook.Unity;
using Legacy.Wellezo.Zdk;

/// <summary>
/// Controls access to Protos and Series data for Login Series Rewards.
/// </summary>
public class LoginSeriesRewardManager : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
    /// <summary>
    /// Set by the constructor and cleared in OnDestroy; the static expression function
    /// isPaidFrenzyActive reads it.
    /// </summary>
    public static LoginSeriesRewardManager Instance;

    /// <summary>
    /// Set by refreshData; while it is false the query methods call Initialize themselves.
    /// </summary>
    public bool isInitialized = false;

    /// <summary>
    /// Dates parsed from the settings JSON by every parse call, regular and paid alike;
    /// RefreshDataFromEOS picks from it by series id.
    /// </summary>
    private List<ProtoLoginSeriesReward_Date> eosDates = new List<ProtoLoginSeriesReward_Date>();

    /// <summary>
    /// Setting whose JSON holds the regular series; the three *_KEY constants below name its
    /// reward, date and series sections.
    /// </summary>
    [System.NonSerialized]
    private const string LOGIN_SERIES_REWARD_V2_SETTINGS = "LoginSeriesRewardSeries";

    /// <summary>
    /// Setting whose expression IsPaidFrenzyEnabled evaluates.
    /// </summary>
    [System.NonSerialized]
    private const string PAID_FRENZY_ENABLED_SETTINGS = "PaidFrenzyRewardSeriesEnabled";

    /// <summary>
    /// Setting whose JSON, in the same section layout as the regular one, supplies the paid series.
    /// </summary>
    [System.NonSerialized]
    private const string PAID_FRENZY_SETTINGS = "PaidFrenzyRewardSeries";

    [System.NonSerialized]
    private const string LOGIN_SERIES_REWARD_V2_SERIES_KEY = "SeriesData";

    [System.NonSerialized]
    private const string LOGIN_SERIES_REWARD_V2_DATE_KEY = "DateData";

    [System.NonSerialized]
    private const string LOGIN_SERIES_REWARD_V2_REWARD_KEY = "RewardData";

    public List<LoginSeriesReward_Series> Series
    {
        get;
        protected set;
    }

    public List<LoginSeriesReward_Series> PaidSeries
    {
        get;
        protected set;
    }

    /// <summary>
    /// Rewards parsed from the settings JSON. Initialize resets it, each parse appends to it, and
    /// dates are matched against it by id.
    /// </summary>
    public List<ProtoLoginSeriesReward_Reward> rewardSeries
    {
        get;
        protected set;
    }

    /// <summary>
    /// GetType returns the runtime type, so only an instance of exactly this class, not of a
    /// subclass, is registered as Instance.
    /// </summary>
    public LoginSeriesRewardManager()
	{
        if (base.GetType() == typeof(LoginSeriesRewardManager))
        {
            LoginSeriesRewardManager.Instance = this;
        }
	}

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    public void Awake()
    {
        // A query method may already have run Initialize before Awake.
        if (!isInitialized)
            Initialize();

        // Settings series are parsed only when this event is raised; until then PaidSeries stays
        // the empty list Initialize made.
        EosManager.Instance.ExperimentsInitialized += new SVExperimentManagerBase.ExperimentsInitializedHandler(this.EOSMananger_ExperimentsIntialized);
    }

    /// <summary>
    /// Read the protodata and construct the pieces and dates from the protos.
    /// </summary>
    public void Initialize()
    {
        // Each proto series is wrapped in a LoginSeriesReward_Series. The lists are recreated on
        // every call, so calling Initialize again drops any series added from settings.
        Dictionary<string, ProtoLoginSeriesReward_Series> data = SVProtoDatabase.GetDataByType<ProtoLoginSeriesReward_Series>(true);

        Series = new List<LoginSeriesReward_Series>();
        PaidSeries = new List<LoginSeriesReward_Series>();
        rewardSeries = new List<ProtoLoginSeriesReward_Reward>();

        foreach (ProtoLoginSeriesReward_Series series in data.Values)
        {
            LoginSeriesReward_Series seriesData = new LoginSeriesReward_Series(series);
            Series.Add(seriesData);
        }
        
        // refreshData sets isInitialized, after which the query methods no longer call Initialize.
        refreshData();

        foreach (LoginSeriesReward_Series seriesData in Series)
        {
            seriesData.RefreshDataFromXML();
        }
    }

    /// <summary>
    /// Register to receive user blob callbacks.
    /// </summary>
    public void refreshData()
    {
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
        isInitialized = true;
    }

    /// <summary>
    /// Returns if the Paid Frenzy series is allowed to be displayed or not.
    /// </summary>
    /// <returns></returns>
    public bool IsPaidFrenzyEnabled()
    {
        // A missing setting or one without an expression counts as disabled; otherwise the
        // expression is evaluated with false as its fallback.
        ProtoSetting protoSetting = SVProtoDatabase.GetSetting(PAID_FRENZY_ENABLED_SETTINGS);

        if (protoSetting == null || protoSetting.expressionValue == null)
            return false;

        return protoSetting.expressionValue.EvaluateOrDefault(false);
    }

    private void EOSMananger_ExperimentsIntialized()
    {
        // Both parses share rewardSeries and eosDates, so rewards and dates from the regular
        // settings are still present while the paid settings are parsed.
        parseFeatureDataFromEos(LOGIN_SERIES_REWARD_V2_SETTINGS, Series);
        parseFeatureDataFromEos(PAID_FRENZY_SETTINGS, PaidSeries);
    }

    /// <summary>
    /// Rebuilds the series' date list from scratch out of eosDates, matching on series id. Each
    /// matching date is refreshed with the first reward in rewardSeries whose id equals the date's
    /// rewardId, or without a reward when none matches, and the list is then sorted by start time.
    /// The date objects are the same ones held in eosDates, so the refresh changes them there as
    /// well.
    /// </summary>
    public void RefreshDataFromEOS(LoginSeriesReward_Series oneEosSeries)
    {
        oneEosSeries.data.Dates = new List<ProtoLoginSeriesReward_Date>();
        foreach (ProtoLoginSeriesReward_Date date in eosDates)
        {
            if (date.seriesId == oneEosSeries.data.id)
            {
                ProtoLoginSeriesReward_Reward rewardData = new ProtoLoginSeriesReward_Reward();
                bool foundReward = false;

                foreach (ProtoLoginSeriesReward_Reward reward in rewardSeries)
                {
                    if (date.rewardId == reward.id)
                    {
                        foundReward = true;
                        rewardData = reward;
                        break;
                    }
                }
                if (foundReward)
                {
                    date.Refresh(rewardData, true);
                }
                else
                {
                    date.Refresh(true);
                }

                oneEosSeries.data.Dates.Add(date);
            }
        }

        oneEosSeries.data.Dates.Sort(ProtoLoginSeriesReward_Date.CompareStartTime);
    }

    private void parseFeatureDataFromEos(string settingsKey, List<LoginSeriesReward_Series> loginSeriesOut)
    {
        // Any exception, such as a missing required field, a bad cast or an unknown reward type,
        // ends the parse with nothing reported; whatever was already added to rewardSeries,
        // eosDates or the output list is kept.
        try
        {
            List<string> protoDataErrors = new List<string>(0);
            // These sets live only for this call, so an id repeated between the regular and paid
            // settings is not caught as a duplicate.
            HashSet<string> eosDateIds = new HashSet<string>();
            HashSet<string> eosSeriesIds = new HashSet<string>();

            if (loginSeriesOut == null)
            {
                loginSeriesOut = new List<LoginSeriesReward_Series>();
            }
            // If the setting does not deserialize to a JSON object, settingsData is null and
            // nothing is loaded.
            Dictionary<string, object> settingsData = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize((string)SVProtoDatabase.GetSetting(settingsKey)) as Dictionary<string, object>;
            if (settingsData != null)
            {
                //  Load EOS Rewards
                if (settingsData.ContainsKey(LOGIN_SERIES_REWARD_V2_REWARD_KEY))
                {
                    // Required fields are read with the indexer, so a missing one throws and,
                    // through the catch, stops the rest of this parse.
                    List<object> eosRewards = (List<object>)settingsData[LOGIN_SERIES_REWARD_V2_REWARD_KEY];
                    foreach (Dictionary<string, object> eosReward in eosRewards)
                    {
                        // An id, type, reference id, title key or description key that is empty or
                        // starts with '#' skips the entry without recording an error.
                        string rewardId = eosReward["id"].ToString();
                        if (string.IsNullOrEmpty(rewardId) || rewardId.StartsWith("#"))
                        {
                            continue;
                        }

                        string type = eosReward["type"].ToString();
                        if (string.IsNullOrEmpty(type) || type.StartsWith("#"))
                        {
                            continue;
                        }

                        string rewardReferenceId = eosReward["rewardId"].ToString();
                        if (string.IsNullOrEmpty(rewardReferenceId) || rewardReferenceId.StartsWith("#"))
                        {
                            continue;
                        }

                        int count = System.Convert.ToInt32(eosReward["count"]);

                        string titleKey = eosReward["titleKey"].ToString();
                        if (string.IsNullOrEmpty(titleKey) || titleKey.StartsWith("#"))
                        {
                            continue;
                        }
                        string descriptionKey = eosReward["descriptionKey"].ToString();
                        if (string.IsNullOrEmpty(descriptionKey) || descriptionKey.StartsWith("#"))
                        {
                            continue;
                        }

                        string titleActiveKey = eosReward["titleActiveKey"].ToString();
                        if (string.IsNullOrEmpty(titleKey) || titleKey.StartsWith("#"))
                        {
                            protoDataErrors.Add("Invalid rewardTitleActiveKey for reward: " + rewardId);
                        }

                        string descriptionActiveKey = eosReward["descriptionActiveKey"].ToString();
                        if (string.IsNullOrEmpty(descriptionKey) || descriptionKey.StartsWith("#"))
                        {
                            protoDataErrors.Add("Invalid descriptionActiveKey for reward: " + rewardId);
                        }

                        // Optional: a missing bonusKey, or one starting with '#', becomes an empty
                        // string.
                        string bonusKey = string.Empty;
                        if (eosReward.ContainsKey("bonusKey"))
                        {
                            bonusKey = eosReward["bonusKey"].ToString();

                            if (bonusKey.StartsWith("#"))
                            {
                                bonusKey = string.Empty;
                            }
                        }

                        // Optional: -1 when no duration is given.
                        int duration = -1;
                        if (eosReward.ContainsKey("duration"))
                        {
                            duration = System.Convert.ToInt32(eosReward["duration"]);
                        }

                        // Optional: null when absent. When present it must name an in-app purchase
                        // proto, otherwise the reward is dropped with an error.
                        string iapId = null;
                        if (eosReward.ContainsKey("iapId"))
                        {
                            iapId = eosReward["iapId"].ToString();
                            ProtoInAppPurchase protoIap = null;

                            if (!string.IsNullOrEmpty(iapId))
                            {
                                protoIap = SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(iapId);
                            }

                            if (protoIap == null)
                            {
                                protoDataErrors.Add("Invalid IAP rewardId: " + rewardId + " iapID: " + iapId);
                                continue;
                            }
                        }

                        ProtoLoginSeriesReward_Reward reward = new ProtoLoginSeriesReward_Reward();
                        if (reward != null)
                        {
                            reward.id = rewardId;
                            // Enum.Parse needs the type text to match a member name exactly, case
                            // included; an unknown name throws and ends the parse through the
                            // catch.
                            reward.type = (ProtoLoginSeriesReward_Reward.Type)System.Enum.Parse(typeof(ProtoLoginSeriesReward_Reward.Type), type);
                            reward.rewardId = rewardReferenceId;
                            reward.count = count;
                            reward.titleKey = titleKey;
                            reward.descriptionKey = descriptionKey;
                            reward.titleActiveKey = titleActiveKey;
                            reward.descriptionActiveKey = descriptionActiveKey;
                            reward.bonusKey = bonusKey;
                            reward.duration = duration;
                            reward.iapId = iapId;

                            // Appended to the manager-wide list so dates, in this call or a later
                            // one, can find it by id.
                            rewardSeries.Add(reward);
                        }
                    }
                }

                //  Load EOS Dates
                if (settingsData.ContainsKey(LOGIN_SERIES_REWARD_V2_DATE_KEY))
                {
                    // Rewards are loaded first because each date's reward is looked up among them.
                    List<object> eosDateEntries = (List<object>)settingsData[LOGIN_SERIES_REWARD_V2_DATE_KEY];
                    foreach (Dictionary<string, object> eosDate in eosDateEntries)
                    {
                        // An empty id or one starting with '#' skips the date without recording an
                        // error.
                        string eosDateId = eosDate["id"].ToString();
                        if (string.IsNullOrEmpty(eosDateId) || eosDateId.StartsWith("#"))
                        {
                            continue;
                        }

                        // A repeated date id keeps the first entry and records an error for the
                        // later one.
                        if (eosDateIds.Contains(eosDateId))
                        {
                            protoDataErrors.Add("duplicate: date=" + eosDateId);
                            continue;
                        }

                        string seriesId = eosDate["seriesId"].ToString();
                        if (string.IsNullOrEmpty(seriesId) || seriesId.StartsWith("#"))
                        {
                            protoDataErrors.Add(eosDateId + ", Invalid series Id=" + seriesId);
                            continue;
                        }

                        // The evaluated start and end times are taken as given; no range or order
                        // check is made here.
                        long startTime = System.Convert.ToInt64(eosDate["startTimeEvaluated"]);
                        long endTime = System.Convert.ToInt64(eosDate["endTimeEvaluated"]);

                        string rewardId = eosDate["rewardId"].ToString();
                        // The proto database is tried first. Failing that, rewardSeries is scanned
                        // without stopping, so when several parsed rewards share the id the last
                        // one wins. A date whose reward is found in neither is dropped with an
                        // error.
                        ProtoLoginSeriesReward_Reward beginReward = SVProtoDatabase.GetDataByTypeAndId<ProtoLoginSeriesReward_Reward>(rewardId);

                        if (beginReward == null)
                        {
                            foreach (ProtoLoginSeriesReward_Reward eachReward in rewardSeries)
                            {
                                if (rewardId == eachReward.id)
                                {
                                    beginReward = eachReward;
                                }
                            }
                            if (beginReward == null)
                            {
                                protoDataErrors.Add(eosDateId + ", Invalid reward (not in LoginSeriesReward_Reward_ListSheet or EOS)=" + rewardId);
                                continue;
                            }
                        }

                        ProtoLoginSeriesReward_Date date = new ProtoLoginSeriesReward_Date();

                        if (date != null)
                        {
                            date.id = eosDateId;
                            date.seriesId = seriesId;
                            date.startTimeEvaluated = startTime;
                            date.endTimeEvaluated = endTime;
                            date.rewardId = rewardId;
                            // Stored only in eosDates; a series receives its dates later, in
                            // RefreshDataFromEOS.
                            eosDates.Add(date);
                            eosDateIds.Add(eosDateId);
                        }
                    }
                }

                //  Load EOS Series
                if (settingsData.ContainsKey(LOGIN_SERIES_REWARD_V2_SERIES_KEY))
                {
                    // Series are read last so RefreshDataFromEOS below can see the dates loaded
                    // above.
                    List<object> eosSeries = (List<object>)settingsData[LOGIN_SERIES_REWARD_V2_SERIES_KEY];
                    if (eosSeries != null && eosSeries.Count > 0)
                    {
                        List<LoginSeriesReward_Series> eosSeriesDataList = new List<LoginSeriesReward_Series>();
                        foreach (Dictionary<string, object> eosSeriesData in eosSeries)
                        {
                            string seriesId = eosSeriesData["id"].ToString();
                            if (string.IsNullOrEmpty(seriesId) || seriesId.StartsWith("#"))
                            {
                                continue;
                            }

                            // A repeated series id keeps the first entry and records an error for
                            // the later one.
                            if (eosSeriesIds.Contains(seriesId))
                            {
                                protoDataErrors.Add("duplicate: seriesID=" + seriesId);
                                continue;
                            }

                            string rewardId = eosSeriesData["rewardId"].ToString();
                            // A reward id that is missing from the database or is not a decoration
                            // is recorded as an error, but the series is still loaded.
                            ProtoData rewardData = SVProtoDatabase.GetDataByID(rewardId);

                            if (rewardData != null)
                            {
                                if (!(rewardData is ProtoDecoration))
                                {
                                    protoDataErrors.Add(seriesId + " reward=" + rewardId + " NOT ProtoDecoration!");
                                }
                            }  
                            else
                            {
                                protoDataErrors.Add(seriesId + " reward=" + rewardId + " NOT ProtoData!");
                            }

                            // Each of the seven text keys must be present and must not be empty or
                            // start with '#'; the first bad one records an error and skips the
                            // series.
                            string seriesTitleKey = eosSeriesData["titleKey"].ToString();
                            if (string.IsNullOrEmpty(seriesTitleKey) || seriesTitleKey.StartsWith("#"))
                            {
                                protoDataErrors.Add(seriesId + ", Invalid seriesTitleKey=" + seriesTitleKey);
                                continue;
                            }

                            string seriesRewardPossibleDescriptionKey = eosSeriesData["rewardPossibleDescriptionKey"].ToString();
                            if (string.IsNullOrEmpty(seriesRewardPossibleDescriptionKey) || seriesRewardPossibleDescriptionKey.StartsWith("#"))
                            {
                                protoDataErrors.Add(seriesId + ", Invalid seriesRewardPossibleDescriptionKey=" + seriesRewardPossibleDescriptionKey);
                                continue;
                            }

                            string rewardImpossibleDescriptionKey = eosSeriesData["rewardImpossibleDescriptionKey"].ToString();
                            if (string.IsNullOrEmpty(rewardImpossibleDescriptionKey) || rewardImpossibleDescriptionKey.StartsWith("#"))
                            {
                                protoDataErrors.Add(seriesId + ", Invalid rewardImpossibleDescriptionKey=" + rewardImpossibleDescriptionKey);
                                continue;
                            }

                            string rewardImpossibleLastDateDescriptionKey = eosSeriesData["rewardImpossibleLastDateDescriptionKey"].ToString();
                            if (string.IsNullOrEmpty(rewardImpossibleLastDateDescriptionKey) || rewardImpossibleLastDateDescriptionKey.StartsWith("#"))
                            {
                                protoDataErrors.Add(seriesId + ", Invalid rewardImpossibleLastDateDescriptionKey=" + rewardImpossibleLastDateDescriptionKey);
                                continue;
                            }

                            string cleanupTitleKey = eosSeriesData["cleanupTitleKey"].ToString();
                            if (string.IsNullOrEmpty(cleanupTitleKey) || cleanupTitleKey.StartsWith("#"))
                            {
                                protoDataErrors.Add(seriesId + ", Invalid cleanupTitleKey=" + cleanupTitleKey);
                                continue;
                            }

                            string cleanupBonusDescriptionKey = eosSeriesData["cleanupBonusDescriptionKey"].ToString();
                            if (string.IsNullOrEmpty(cleanupBonusDescriptionKey) || cleanupBonusDescriptionKey.StartsWith("#"))
                            {
                                protoDataErrors.Add(seriesId + ", Invalid cleanupBonusDescriptionKey=" + cleanupBonusDescriptionKey);
                                continue;
                            }

                            string cleanupNoBonusDescriptionKey = eosSeriesData["cleanupNoBonusDescriptionKey"].ToString();
                            if (string.IsNullOrEmpty(cleanupNoBonusDescriptionKey) || cleanupNoBonusDescriptionKey.StartsWith("#"))
                            {
                                protoDataErrors.Add(seriesId + ", Invalid cleanupNoBonusDescriptionKey=" + cleanupNoBonusDescriptionKey);
                                continue;
                            }

                            // Optional flag, false unless the entry sets it.
                            bool skipFinalReward = false;
                            if (eosSeriesData.ContainsKey("skipFinalReward"))
                            {
                                skipFinalReward = System.Convert.ToBoolean(eosSeriesData["skipFinalReward"]);
                            }

                            ProtoLoginSeriesReward_Series eosSeriesProto = new ProtoLoginSeriesReward_Series();
                            if (eosSeriesProto != null)
                            {
                                eosSeriesProto.id = seriesId;
                                eosSeriesProto.rewardId = rewardId;
                                eosSeriesProto.titleKey = seriesTitleKey;
                                eosSeriesProto.rewardPossibleDescriptionKey = seriesRewardPossibleDescriptionKey;
                                eosSeriesProto.rewardImpossibleDescriptionKey = rewardImpossibleDescriptionKey;
                                eosSeriesProto.rewardImpossibleLastDateDescriptionKey = rewardImpossibleLastDateDescriptionKey;
                                eosSeriesProto.cleanupTitleKey = cleanupTitleKey;
                                eosSeriesProto.cleanupBonusDescriptionKey = cleanupBonusDescriptionKey;
                                eosSeriesProto.cleanupNoBonusDescriptionKey = cleanupNoBonusDescriptionKey;
                                eosSeriesProto.skipFinalReward = skipFinalReward;

                                // Collected in a local list and added to the output only after the
                                // loop, so an exception in any entry leaves none of this section's
                                // series in the output.
                                LoginSeriesReward_Series eosSeriesData2 = new LoginSeriesReward_Series(eosSeriesProto);
                                eosSeriesDataList.Add(eosSeriesData2);
                                eosSeriesIds.Add(seriesId);
                            }
                        }

                        // Fully process EOS series only after we process all the fields.
                        foreach (LoginSeriesReward_Series series in eosSeriesDataList)
                        {
                            // fromEos marks the series as parsed from settings rather than the
                            // proto database; each is appended to the caller's list and then given
                            // its dates.
                            series.fromEos = true;
                            loginSeriesOut.Add(series);
                            RefreshDataFromEOS(series);
                        }
                    }
                }
            }
        }
        catch (System.Exception)
        {
        }
    }

    // Destroy is called when this is going away
    // Clear out the singleton instance so it can be re-constructed if needed
    void OnDestroy()
    {
        LoginSeriesRewardManager.Instance = null;

        // Only the regular series are disposed; the paid series are just cleared.
        foreach (LoginSeriesReward_Series series in Series)
        {
            series.Dispose();
        }

        // A new delegate with the same target and method compares equal, so this removes the
        // handler that Awake added.
        EosManager.Instance.ExperimentsInitialized -= new SVExperimentManagerBase.ExperimentsInitializedHandler(this.EOSMananger_ExperimentsIntialized);

        Series.Clear();
        Series = null;

        PaidSeries.Clear();
        PaidSeries = null;
    }

    /// <summary>
    /// Called by the execution controller to get a dictionary of data that has changed and why.
    /// </summary>
    /// <returns>A dictionary of AbstractUserBlobUnityDispatcher.UserBlobUpdateReason objects.</returns>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        // The result always holds both activeSeries and activePaidSeries, each possibly empty and
        // mapping a series id to that series' own save data; series whose NeedsSave returns false
        // are left out.
        BlobSaveDictionary data = new BlobSaveDictionary();

        // Save regular series.
        BlobSaveDictionary activeSeriesSaveData = new BlobSaveDictionary();
        {
            foreach (LoginSeriesReward_Series series in Series)
            {
                if (series.NeedsSave())
                {
                    activeSeriesSaveData.Add(series.data.id, series.GetBlobDataToSave());
                }
            }
        }
        data.Add("activeSeries", activeSeriesSaveData);

        // Save "paid frenzy" series.
        BlobSaveDictionary activePaidSeriesSaveData = new BlobSaveDictionary();
        {
            foreach (LoginSeriesReward_Series paidSeries in PaidSeries)
            {
                if (paidSeries.NeedsSave())
                {
                    activePaidSeriesSaveData.Add(paidSeries.data.id, paidSeries.GetBlobDataToSave());
                }
            }
        }
        data.Add("activePaidSeries", activePaidSeriesSaveData);

        return data;
    }  

    /// <summary>
    /// Called on login to put the user blob data into proper memory structures.
    /// </summary>
    /// <param name="blobData">A dictionary of the AbstractUserBlobUnityDispatcher.UserBlobUpdateReason objects.</param>
    public void RestoreFromBlobData(Dictionary<string, object> blobData)
    {
        // Restore regular series.
        Dictionary<string, System.Object> activeSeriesData = WellezoUtil.GetDictionary<string, object>(blobData, "activeSeries");

        if (activeSeriesData != null)
        {
            foreach (string key in activeSeriesData.Keys)
            {
                // GetSeries also searches paid series, so an id under activeSeries that names a
                // paid series restores into it. An id with no loaded series, such as a settings
                // series not yet parsed, is logged and its data skipped.
                LoginSeriesReward_Series series = GetSeries(key);
                if (series == null)
                {
                    SVDebugLog.SplunkLogError("LoginSeriesRewardManager.RestoreFromBlobData series=" + key + " NOT FOUND");
                }
                else
                {
                    Dictionary<string, System.Object> seriesData = WellezoUtil.GetDictionary<string, object>(activeSeriesData, key);
                    series.RestoreFromBlobData(seriesData);
                }
            }
        }

        // Restore "paid frenzy" series.
        Dictionary<string, System.Object> activePaidSeriesData = WellezoUtil.GetDictionary<string, object>(blobData, "activePaidSeries");

        if (activePaidSeriesData != null)
        {
            foreach (string key in activePaidSeriesData.Keys)
            {
                // Paid ids are looked up only among the paid series.
                LoginSeriesReward_Series paidSeries = GetPaidSeries(key);
                if (paidSeries == null)
                {
                    SVDebugLog.SplunkLogError("LoginSeriesRewardManager.RestoreFromBlobData paid series=" + key + " NOT FOUND");
                }
                else
                {
                    Dictionary<string, System.Object> seriesData = WellezoUtil.GetDictionary<string, object>(activePaidSeriesData, key);
                    paidSeries.RestoreFromBlobData(seriesData);
                }
            }
        }
    }

    /// <summary>
    /// Determines if there is an active season and, if so, what type it is.
    /// </summary>
    /// <returns></returns>
    public LoginSeriesRewardType GetActiveSeriesType()
    {
        // Paid is checked first, so a paid series wins whenever both kinds are active. Both
        // lookups may call Initialize.
        LoginSeriesReward_Series seriesData = GetActivePaidSeries();

        if (seriesData != null)
            return LoginSeriesRewardType.Paid;

        seriesData = GetActiveRegularSeries();

        if (seriesData != null)
            return LoginSeriesRewardType.Regular;

        return LoginSeriesRewardType.None;
    }

    /// <summary>
    /// Returns the first active series of the given type.
    /// </summary>
    /// <param name="seriesType">Indicates which list to get the data from.</param>
    /// <returns></returns>
    public LoginSeriesReward_Series GetActiveSeriesOfType(LoginSeriesRewardType seriesType)
    {
        if (!isInitialized)
            Initialize();

        List<LoginSeriesReward_Series> searchSeries = null;

        // None, or any other value, leaves searchSeries null and the method returns null.
        if (seriesType == LoginSeriesRewardType.Regular)
        {
            searchSeries = Series;
        }
        else if (seriesType == LoginSeriesRewardType.Paid)
        {
            searchSeries = PaidSeries;
        }

        if (searchSeries != null)
        {
            // Returns the first active series in list order; in Series the proto series come
            // before the settings series, which are appended later.
            foreach (LoginSeriesReward_Series series in searchSeries)
            {
                if (series.IsActive())
                {
                    return series;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first active series or null.
    /// </summary>
    /// <returns>Any active series or null.</returns>
    public LoginSeriesReward_Series GetActiveSeries()
    {
        // Finds the type, then searches that list again; a None type gives null.
        return GetActiveSeriesOfType(GetActiveSeriesType());
    }

    /// <summary>
    /// Returns the first active regular series or null.
    /// </summary>
    /// <returns>An active regular series or null.</returns>
    public LoginSeriesReward_Series GetActiveRegularSeries()
    {
        if (!isInitialized)
            Initialize();

        foreach (LoginSeriesReward_Series series in Series)
        {
            if (series.IsActive())
            {
                return series;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first active paid series or null.
    /// </summary>
    /// <returns>An active paid series or null.</returns>
    public LoginSeriesReward_Series GetActivePaidSeries()
    {
        if (!isInitialized)
            Initialize();

        foreach (LoginSeriesReward_Series series in PaidSeries)
        {
            if (series.IsActive())
            {
                return series;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the specified Series data if it exists.
    /// </summary>
    /// <param name="seriesId">The id of the series to get.</param>
    /// <returns>A LoginSeriesReward_Series or null.</returns>
    public LoginSeriesReward_Series GetSeries(string seriesId, bool ignorePaid = false)
    {
        if (!isInitialized)
            Initialize();

        // Regular series are searched first, so if an id exists in both lists the regular one is
        // returned.
        foreach (LoginSeriesReward_Series series in Series)
        {
            if (series.data.id == seriesId)
                return series;
        }

        // Only when ignorePaid is false is the paid list searched next.
        if (false == ignorePaid)
        {
            LoginSeriesReward_Series paidSeries = GetPaidSeries(seriesId);

            if (paidSeries != null)
                return paidSeries;
        }

        return null;
    }

    /// <summary>
    /// Gets the specified Paid series data if it exists.
    /// </summary>
    /// <param name="seriesId">The id of the paid series to get.</param>
    /// <returns>A LoginSeriesReward_Series or null.</returns>
    public LoginSeriesReward_Series GetPaidSeries(string seriesId)
    {
        if (!isInitialized)
            Initialize();

        foreach (LoginSeriesReward_Series series in PaidSeries)
        {
            if (series.data.id == seriesId)
                return series;
        }

        return null;
    }

    public static object isPaidFrenzyActive(ProtoExpressionEvalContext evalContext, object[] args)
    {
        // The answer is boxed as object, the return type the expression evaluator uses; it is true
        // while any paid series is active.
        ProtoExpression.CheckArgCount("isPaidFrenzyActive", args);
        return LoginSeriesRewardManager.Instance.GetActivePaidSeries() != null;
    }
}
