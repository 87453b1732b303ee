/*
 * Holds one cruise ship event's state, read from and written to JSON dictionaries, plus up to
 * three leaderboard accessors for the guild total, the excursion standings and the top
 * contributors. LoadJson fills the timing and goal fields, derives the end timestamps and looks up
 * the proto and theme records; SaveJson writes the same keys back. InitializeLeaderboards should
 * follow loading, since the accessors are set up from AllianceId, the templates and the
 * timestamps. Score updates then arrive through a static accessor event and are re-raised as
 * static events carrying Id. Excursions repeat in fixed periods from StartTimestamp, each ending
 * in a cooldown.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Wellezo.Core.Util;
using Wellezo.Zdk;


using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;

public class CruiseShip : ILoadJson, ISaveJson, IDisposable
{
    /// <summary>
    /// The three static events are shared by every ship, so each one passes Id to let listeners
    /// tell ships apart; they are raised from SimpleLeaderboardAccessor_OnScoresUpdated when the
    /// matching board reports new scores.
    /// </summary>
    public static event System.Action<string> HappinessUpdated = null;
    private void RaiseHappinessUpdated()
    {
        if (HappinessUpdated != null)
            HappinessUpdated(Id);
    }

    public static event System.Action<string> TopContributorsUpdated = null;
    private void RaiseTopContributorsUpdated()
    {
        if (TopContributorsUpdated != null)
            TopContributorsUpdated(Id);
    }
	
	public static event System.Action<string> ExcursionStatsUpdated = null;
    private void RaiseExcursionStatsUpdated()
    {
        if (ExcursionStatsUpdated != null)
            ExcursionStatsUpdated(Id);
    }

    #region Properties

    public string Id { get; private set; }
    public string ThemeId { get; private set; }
    public string AllianceId { get; private set; }
    public long StartTimestamp { get; private set; }
    public long EndTimestamp { get; private set; }
    public long LeaderboardEndTimestamp { get; private set; }
    public int DurationSeconds { get; private set; }
    public int ExcursionPeriodSeconds { get; private set; }
    public int ExcursionCooldownSeconds { get; private set; }
    public int ExcursionPrepSeconds { get; private set; }
    public int LeaderboardPeriodSeconds { get; private set; }
    public string LeaderboardTemplate { get; private set; }
    public string ExcursionLeaderboardTemplate { get; private set; }
    public int Goal {get; private set; }
    public int Seed { get; private set; }

    public int ClaimedCount { get; set; }
    public int CompletedCount { get; set; }

    /// <summary>
    /// Claimed orders keyed by order key, each mapping to integer counts; filled from the
    /// "currentClaimedOffers" JSON key and saved back under the same key only when non-empty.
    /// </summary>
    public Dictionary<string, Dictionary<string, int>> CurrentClaimedOrders = new Dictionary<string, Dictionary<string, int>>();

    public ProtoCruiseShip Data { get; private set; }

    public ProtoCruiseShipTheme ThemeData { get; private set; }

    public int PersonalGoal { get { return Data != null ? Data.personalGoal : 0; } }

    #endregion

    #region Leaderboards

	public SimpleLeaderboardAccessor ExcursionLeaderboard { get; private set; }
    public SimpleLeaderboardAccessor TopContributorLeaderboard { get; private set; }
    public SimpleLeaderboardAccessor GuildLeaderboard { get; private set; }
    
    /// <summary>
    /// Top-contributor blob data held until TopContributorLeaderboard exists; RestoreTopContibutors
    /// stores it here and InternalLeaderboardInitialize applies and clears it.
    /// </summary>
    private Dictionary<string, object> _cachedTopContributors = null;

    private long _cachedScore = 0;
    public long GuildScore 
    {
        get 
        {
            // && binds tighter than ||, so with a board present the score is re-read when the
            // board is initialized and not expired, or when nothing is cached yet. Otherwise the
            // last cached value, possibly loaded from "score", is returned, which keeps the final
            // total after the board expires.
            if (GuildLeaderboard != null && (GuildLeaderboard.IsInitialized && !GuildLeaderboard.HasExpired || _cachedScore == 0))
                _cachedScore = GuildLeaderboard.TargetPlayerScore;
            return _cachedScore;
        }
    }

    /// <summary>
    /// Score last marked as seen by MarkScoreSeen; saved as "lasts" so it can be compared with
    /// GuildScore after a reload.
    /// </summary>
    public long PreviousCachedScore { get; private set; }

    /// <summary>
    /// Index of the last milestone toasted; -1 means none, and only values of 0 or more are saved
    /// as "lastm".
    /// </summary>
    public int LastNotifiedMilestone { get; private set; }

    public LeaderboardPlayerData MyContribution 
    {
        get 
        {
            if (TopContributorLeaderboard != null)
                return TopContributorLeaderboard.TargetPlayerData;

            return null;
        }
    }

    public List<LeaderboardPlayerData> ShortenedTopContributors
    {
        get 
        {
            // The count comes from the CruiseShipNumTopContributors setting, and is 3 when that
            // setting is unset.
            if (TopContributorLeaderboard != null)
                return TopContributorLeaderboard.GetTop(SVProtoDatabase.GetSettingOrDefault<int>("CruiseShipNumTopContributors", 3));

            return null;
        }
    }

    public List<LeaderboardPlayerData> AllTopContributors
    {
        get 
        {
            if (TopContributorLeaderboard != null)
                return TopContributorLeaderboard.Scores;

            return null;
        }
    }

    public List<LeaderboardPlayerData> ExcursionScores
    {
        get
        {
            if (ExcursionLeaderboard != null)
                return ExcursionLeaderboard.Scores;
            
            return null;
        }
    }

    /// <summary>
    /// Creates any missing accessors (only the guild board unless allLeaderboards is true) and
    /// initializes them once an alliance id is known. With no stored AllianceId it takes the
    /// current alliance's id. If alliances are not initialized yet, it subscribes to
    /// AllianceInitialized and returns, leaving the accessors created but uninitialized until
    /// AllianceManager_AllianceInitialized runs.
    /// </summary>
    public void InitializeLeaderboards(bool allLeaderboards = false)
    {
        if (GuildLeaderboard == null)
            GuildLeaderboard = new SimpleLeaderboardAccessor();
        if (allLeaderboards)
        {
			if (ExcursionLeaderboard == null)
				ExcursionLeaderboard = new SimpleLeaderboardAccessor();
            if (TopContributorLeaderboard == null)
                TopContributorLeaderboard = new SimpleLeaderboardAccessor();
        }

        if (AllianceId.IsNullOrEmpty())
        {
            if (AllianceManager.CurrentAlliance == null)
            {
                if (!AllianceManager.IsAllianceInitialized)
                {
    				CruiseShipManager.Error("CruiseShip: The alliance is not initialized and we have no alliance id, so we will wait for it.");
    				AllianceManager.AllianceInitialized += AllianceManager_AllianceInitialized;
    				return;
                }
				CruiseShipManager.Error("CruiseShip: The alliance initialized but there is no alliance still!!!");
                return;
            }
            AllianceId = AllianceManager.CurrentAlliance.Id;
        }
		InternalLeaderboardInitialize();
    }
    
    /// <summary>
    /// The guild board is keyed by AllianceId, while the excursion and top-contributor boards are
    /// keyed by the local player id with AllianceId as the third argument. The excursion board
    /// passes 0 for period and end timestamp where the others pass LeaderboardPeriodSeconds and
    /// LeaderboardEndTimestamp.
    /// </summary>
    private void InternalLeaderboardInitialize()
    {
        if (GuildLeaderboard != null)
            GuildLeaderboard.Initialize(AllianceId,
                LeaderboardTemplate,
                "all",
                300,
                LeaderboardPeriodSeconds,
                LeaderboardEndTimestamp,
                20,
                null,
                true,
                false);

		if (ExcursionLeaderboard != null)
        {
			ExcursionLeaderboard.Initialize(SVGameManager.PlayerIDString,
				ExcursionLeaderboardTemplate,
				AllianceId,
				300,
				0,
				0,
				250,
				null,
				false,
				true);
            ExcursionLeaderboard.AddGuildMembersToExpectedCompetitors();
        }

        if (TopContributorLeaderboard != null)
        {
            TopContributorLeaderboard.Initialize(SVGameManager.PlayerIDString,
                                                 LeaderboardTemplate,
                                                 AllianceId,
                                                 300,
                                                 LeaderboardPeriodSeconds,
                                                 LeaderboardEndTimestamp,
                                                 20,
                                                 null,
                                                 false,
                                                 true);
            TopContributorLeaderboard.AddGuildMembersToExpectedCompetitors();

            // Applies contributor data restored before this board existed; RestoreTopContibutors
            // then clears the cache.
            RestoreTopContibutors(_cachedTopContributors);
        }

        // Removing before adding keeps a single subscription when this method runs more than once.
        SimpleLeaderboardAccessor.OnScoresUpdated -= SimpleLeaderboardAccessor_OnScoresUpdated;
        SimpleLeaderboardAccessor.OnScoresUpdated += SimpleLeaderboardAccessor_OnScoresUpdated;
    }

    /// <summary>
    /// The handler is static-event driven, so it receives updates from every accessor and matches
    /// on leaderboard name. Boards that were not created are skipped.
    /// </summary>
    private void SimpleLeaderboardAccessor_OnScoresUpdated(string name, List<LeaderboardPlayerData> players)
    {
		if (GuildLeaderboard != null && GuildLeaderboard.LeaderboardName == name)
		{
            RaiseHappinessUpdated();
		}
		else if (ExcursionLeaderboard != null && ExcursionLeaderboard.LeaderboardName == name)
		{
            // Competitors below CruiseShipManager.UnlockLevel are removed before the event is
            // raised, so listeners only see the remaining entries.
            ExcursionLeaderboard.RemoveCompetitorsUnderLevel( CruiseShipManager.UnlockLevel );
			RaiseExcursionStatsUpdated();
		}
		else if (TopContributorLeaderboard != null && TopContributorLeaderboard.LeaderboardName == name)
		{
            TopContributorLeaderboard.RemoveCompetitorsUnderLevel( CruiseShipManager.UnlockLevel );
			RaiseTopContributorsUpdated();
		}
    }

    /// <summary>
    /// Runs once, since it unsubscribes itself first. With still no alliance, the ship disposes its
    /// leaderboards, so HasLeaderboards then returns false.
    /// </summary>
    private void AllianceManager_AllianceInitialized()
    {
        AllianceManager.AllianceInitialized -= AllianceManager_AllianceInitialized;
        if(AllianceManager.CurrentAlliance == null)
        {
			CruiseShipManager.Error("CruiseShip: The alliance initialized but there is no alliance still!!!");
            Dispose();
            return;
        }
        AllianceId = AllianceManager.CurrentAlliance.Id;
		InternalLeaderboardInitialize();
    }

    /// <summary>
    /// Unsubscribes both handlers, then disposes and nulls each accessor; _cachedTopContributors is
    /// not cleared here.
    /// </summary>
    public void Dispose()
    {
        AllianceManager.AllianceInitialized -= AllianceManager_AllianceInitialized;
        SimpleLeaderboardAccessor.OnScoresUpdated -= SimpleLeaderboardAccessor_OnScoresUpdated;

        if (GuildLeaderboard != null)
        {
            GuildLeaderboard.Dispose();
            GuildLeaderboard = null;
        }

		if (ExcursionLeaderboard != null)
		{
			ExcursionLeaderboard.Dispose();
			ExcursionLeaderboard = null;
		}

        if (TopContributorLeaderboard != null)
        {
            TopContributorLeaderboard.Dispose();
            TopContributorLeaderboard = null;
        }
    }

    /// <summary>
    /// Without a top-contributor board it wraps any cached restore data, so data loaded before the
    /// board existed is saved back unchanged. Returns null when there is nothing to save.
    /// </summary>
    public BlobSaveDictionary GetTopContributorsToSave()
    {
        if (TopContributorLeaderboard == null)
        {
            if (_cachedTopContributors == null)
                return null;
            else
            {
                return new BlobSaveDictionary(_cachedTopContributors.GetEnumerator(), true);
            }
        }
        else
            return TopContributorLeaderboard.GetBlobDataToSave();
    }

    /// <summary>
    /// Null input is ignored. With a board present the data is applied now and the cache is
    /// dropped; otherwise the data is held for InternalLeaderboardInitialize.
    /// </summary>
    public void RestoreTopContibutors(Dictionary<string, object> json)
    {
        if (json == null)
            return;
        if (TopContributorLeaderboard != null)
        {
            TopContributorLeaderboard.RestoreFromBlobData(json);
            _cachedTopContributors = null;
        }
        else
            _cachedTopContributors = json;
    }

    #endregion

    public int CurrentExcursionIndex
    {
        get
        {
            long now = SVTime.CurrentUnix();
            if (now < StartTimestamp)
                return -1;
            // Uses the local clock, and returns -1 before the start. The subtraction and division
            // are long integer math before the float cast, so the result is already truncated:
            // start 1000, period 3600 and now 8300 give 7300 / 3600 = 2.
            return Mathf.FloorToInt((float)((now - StartTimestamp) / ExcursionPeriodSeconds));
        }
    }

    //extra convenience methods so we don't have to repost this logic in a bunch of places
    public bool IsExcursionActive
    {
        get {
            long trueUnix = NetStatus.ServerTime;
            // Uses server time: true only between StartTimestamp and EndTimestamp and before the
            // current excursion's cooldown starts.
            bool excursionIsActive = trueUnix >= StartTimestamp && trueUnix < EndTimestamp && trueUnix < CurrentExcursionEndTimestamp;
            return excursionIsActive;
        }
    }

    public bool ShouldPrepForNextExcursion
    {
        get {
            long trueUnix = NetStatus.ServerTime;
            // Prep time starts ExcursionPrepSeconds before the next excursion: a next start of
            // 11800 and prep of 300 make this true from 11500 while the ship is active.
            bool isPrepTime = IsActive() && trueUnix >= NextExcursionStartTimestamp - ExcursionPrepSeconds;
            return isPrepTime;
        }
    }
    
    /// <summary>
    /// Index 2 with start 1000 and period 3600 gives 1000 + 3 * 3600 = 11800; a cooldown of 600
    /// then puts the current excursion's end at 11200. Before the start the index is -1, so the
    /// next start is StartTimestamp itself.
    /// </summary>
    public long NextExcursionStartTimestamp { get { return StartTimestamp + ((CurrentExcursionIndex + 1) * ExcursionPeriodSeconds); } }
    public long CurrentExcursionEndTimestamp { get { return NextExcursionStartTimestamp - ExcursionCooldownSeconds; } }

    /// <summary>
    /// Negative during the cooldown, since the end falls before the next start.
    /// </summary>
    public int ExcursionTimeRemaining { get { return (int)(CurrentExcursionEndTimestamp - SVTime.CurrentUnix()); } }

    #region Constructors / Public Methods

    public CruiseShip()
    {
        // -1 means no milestone counts as notified yet, and "lastm" is left out of saves.
        LastNotifiedMilestone = -1;
    }
    
    /// <summary>
    /// Merges by round-tripping the other ship's SaveJson, so only saved fields transfer. Keys the
    /// other ship omits, such as a zero goal, keep this ship's values, and claimed orders are
    /// merged per key rather than replaced.
    /// </summary>
    public bool Load(CruiseShip otherShip)
    {
        return LoadJson(otherShip.SaveJson());
    }

    /// <summary>
    /// Returns false for non-dictionary input without touching state. Otherwise every field is
    /// assigned even when the result is false; the result is true only when both the
    /// ProtoCruiseShip for Id and the theme record are found. Most numeric fields default to their
    /// current values so a partial dictionary merges, but the templates default to null and the
    /// standard excursion template, and the excursion timings fall back to game settings.
    /// </summary>
    public bool LoadJson(object o)
    {
        Dictionary<string, object> json = o as Dictionary<string, object>;
        if (json == null)
            return false;

        Id = WellezoUtil.GetOrDefault(json, "id", (string)null);
        ThemeId = WellezoUtil.GetOrDefault(json, "themeId", (string)null);

        if (!Id.IsNullOrEmpty())
        {
            Data = SVProtoDatabase.GetDataByTypeAndId<ProtoCruiseShip>(Id);
            // The theme id from the proto record is used only when the JSON has none.
            if (Data != null && ThemeId == null)
            {
                ThemeId = Data.themeId;
            }
        }

        Goal = WellezoUtil.GetOrDefault(json, "goal", Goal);
        Seed = WellezoUtil.GetOrDefault(json, "seed", Seed);

        ClaimedCount = WellezoUtil.GetOrDefault(json, "claimedCount", ClaimedCount);
        CompletedCount = WellezoUtil.GetOrDefault(json, "completedCount", CompletedCount);

        // The default reads GuildScore, which may take a fresh score from the guild board before a
        // saved "score" value overrides it.
        _cachedScore = WellezoUtil.GetOrDefault(json, "score", GuildScore);
        PreviousCachedScore = WellezoUtil.GetOrDefault(json, "lasts", PreviousCachedScore);
        LastNotifiedMilestone = WellezoUtil.GetOrDefault(json, "lastm", LastNotifiedMilestone);
        AllianceId = WellezoUtil.GetOrDefault(json, "allianceId", AllianceId);
        // Falls back to the current alliance only when no id was stored or already set.
        if (AllianceId == null && AllianceManager.CurrentAlliance != null)
            AllianceId = AllianceManager.CurrentAlliance.Id;
        LeaderboardTemplate = WellezoUtil.GetOrDefault(json, "leaderboardId", (string)null);
		ExcursionLeaderboardTemplate = WellezoUtil.GetOrDefault(json, "excursionLeaderboardId", "CruiseShip_Excursion");
        StartTimestamp = WellezoUtil.GetOrDefault(json, "startTimestamp", StartTimestamp);
        DurationSeconds = WellezoUtil.GetOrDefault(json, "duration", DurationSeconds);
        ExcursionPeriodSeconds = WellezoUtil.GetOrDefault(json, "excursionDuration", (int)SVProtoDatabase.GetSetting("CruiseShipExcursionPeriodSeconds"));
        ExcursionCooldownSeconds = WellezoUtil.GetOrDefault(json, "excursionCooldownDuration", (int)SVProtoDatabase.GetSetting("CruiseShipExcursionCooldownSeconds"));
        ExcursionPrepSeconds = WellezoUtil.GetOrDefault(json, "excursionPrepDuration", (int)SVProtoDatabase.GetSetting("CruiseShipExcursionPrepSeconds"));
        LeaderboardPeriodSeconds = WellezoUtil.GetOrDefault(json, "leaderboardPeriod", (int)SVProtoDatabase.GetSetting("CruiseShipLeaderboardPeriodSeconds"));
        // EndTimestamp stops before the final cooldown, while the leaderboard runs to the full
        // duration: start 0, duration 86400 and cooldown 600 give 85800 and 86400.
        EndTimestamp = StartTimestamp + DurationSeconds - ExcursionCooldownSeconds;
        LeaderboardEndTimestamp = StartTimestamp + DurationSeconds;
        ThemeData = SVProtoDatabase.GetDataByTypeAndId<ProtoCruiseShipTheme>(ThemeId);

        // Entries whose value is not a dictionary are skipped. An order key that is already
        // tracked is replaced, which can happen when merging into an instance with existing orders.
        if (json.ContainsKey("currentClaimedOffers"))
        {
            var offers = WellezoUtil.GetDictionary(json, "currentClaimedOffers") as Dictionary<string, object>;
            if (offers != null)
            {
                foreach (KeyValuePair<string, object> kvp in offers)
                {
                    var order = kvp.Key;
                    var offerText = new Dictionary<string, int>();
                    if (kvp.Value is Dictionary<string, object>)
                    {
                        foreach (var instance in kvp.Value as Dictionary<string, object>)
                        {
                            offerText.Add(instance.Key, Convert.ToInt32(instance.Value));
                        }

                        this.CurrentClaimedOrders[order] = offerText;
                    }
                }
            }
        }

        return Data != null && ThemeData != null;
    }

    /// <summary>
    /// Id, theme, templates and timings are always written; count and score keys only when in their
    /// saved range, so LoadJson keeps the receiving instance's value for omitted keys. Reading
    /// GuildScore here can refresh the cached score.
    /// </summary>
    public Dictionary<string, object> SaveJson()
    {
        var saveData = new Dictionary<string, object> { };

        saveData.Add("id", Id);
        saveData.Add("themeId", ThemeId);
        if (Goal > 0)
            saveData.Add("goal", Goal);
        if (Seed >= 0)
            saveData.Add("seed", Seed);
        if (ClaimedCount > 0)
            saveData.Add("claimedCount", ClaimedCount);
        if (CompletedCount >= 0)
            saveData.Add("completedCount", CompletedCount);
        if (GuildScore > 0)
            saveData.Add("score", GuildScore);
        if (PreviousCachedScore > 0)
            saveData.Add("lasts", PreviousCachedScore);
        if (LastNotifiedMilestone >= 0)
            saveData.Add("lastm", LastNotifiedMilestone);
        saveData.Add("leaderboardId", LeaderboardTemplate);
		saveData.Add("excursionLeaderboardId", ExcursionLeaderboardTemplate);
        saveData.Add("startTimestamp", StartTimestamp);
        saveData.Add("duration", DurationSeconds);
        saveData.Add("excursionDuration", ExcursionPeriodSeconds);
        saveData.Add("excursionCooldownDuration", ExcursionCooldownSeconds);
        saveData.Add("excursionPrepDuration", ExcursionPrepSeconds);
        saveData.Add("leaderboardPeriod", LeaderboardPeriodSeconds);
        if (CurrentClaimedOrders.Count > 0)
        {
            var blobOrders = new Dictionary<string, BlobSaveDictionary>();

            foreach (var pair in CurrentClaimedOrders)
            {
                // Each inner order dictionary is wrapped as its own blob inside the outer blob,
                // matching the nested dictionaries LoadJson reads back.
                blobOrders.Add(pair.Key, new BlobSaveDictionary(pair.Value.GetEnumerator(), true));
            }
        
            saveData.Add("currentClaimedOffers", new BlobSaveDictionary(blobOrders.GetEnumerator(), true));
        }

        return saveData;
    }

    #endregion

    //Special Equals methods because we need to determine if this is the same cruise but not neccessarily
    //the same config.
    public override bool Equals(System.Object obj)
    {
        // Two ships are the same cruise when Id and StartTimestamp match; goals, timings and
        // scores are not compared.
        if (obj is CruiseShip)
        {
            CruiseShip p = obj as CruiseShip;

            // Return true if the fields match:
            return (p.Id == Id) && (p.StartTimestamp == StartTimestamp);
        }

        if (obj is Dictionary<string, object>)
        {
            Dictionary<string, object> dict = obj as Dictionary<string, object>;

            // This lookup uses the key "id", as saved data does.
            return ((WellezoUtil.GetOrDefault(dict, "id", (string)null)) == Id) && ((WellezoUtil.GetOrDefault(dict, "startTimestamp", (long)0)) == StartTimestamp);
        }

        // Any other object, including null, falls back to reference equality.
        return base.Equals(obj);
    }
    
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Two nulls or the same reference are equal. A null first argument with a non-null second is
    /// not, and a null second argument falls through to Equals, which returns false.
    /// </summary>
    public static bool AreEqual(CruiseShip a, CruiseShip b)
    {
        if (System.Object.ReferenceEquals(a, b))
            return true;
        // If one is null, but not both, return false.
        if (a == null)
            return false;

        return a.Equals(b);
    }
    #region State Compare

    public void MarkScoreSeen()
    {
        // Copies the cached score without reading GuildScore, so it marks the value last fetched
        // or loaded.
        PreviousCachedScore = _cachedScore;
    }
    
    /// <summary>
    /// Toasts a milestone reward without redeeming it; Data must be non-null. Negative or
    /// out-of-range milestones, or ones whose loot table peeks as empty, change nothing. Otherwise
    /// the final index uses the goal-reached text and the others use the milestone text,
    /// keySpecifier selects the localization key variant, an alert is added and
    /// LastNotifiedMilestone is set.
    /// </summary>
    public void NotifyMilestone(int milestone, string keySpecifier)
    {
        // If there's no reward yet we don't notifiy the milestone, just mark as seen so we don't check 
        // again.
        if (Data.rewardMilestoneLootIds.Length > milestone && milestone >= 0)
        {
            //Get the reward, but don't redeem, thanks!
            var rewards = LootTableManager.Instance.PeekRewards(Data.rewardMilestoneLootIds[milestone], null);

            if (rewards.Count > 0)
            {
                if (milestone == (Data.rewardMilestoneLootIds.Length - 1))
                {
                    ToasterHelper.ShowTwoIconToaster(
                        ZLoc.T2("Dialogs", "CruiseShip_GoalReached_ToasterInfo" + keySpecifier, new object[] { "reward", rewards[0].NameToken }),
                        "cruiseShip_icon",
                        rewards[0].ProtoItem.icon,
                        string.Empty,
                        string.Empty,
                        3f);
                }
                else
                {
                    ToasterHelper.ShowTwoIconToaster(
                        ZLoc.T2("Dialogs", "CruiseShip_MilestoneReached_ToasterInfo" + keySpecifier, new object[] { "reward", rewards[0].NameToken }),
                        "cruiseShip_icon",
                        rewards[0].ProtoItem.icon,
                        string.Empty,
                        string.Empty,
                        3f);
                }

                SVAlertManager.AddAlert("MilestoneReached", "CruiseShip");

                LastNotifiedMilestone = milestone;
            }
        }
    }

    public void ResetExcursionLeaderboard()
    {
        if (ExcursionLeaderboard != null)
            ExcursionLeaderboard.ForceRefresh(true);
    }

    /// <summary>
    /// With allLeaderboards false only the guild board is required; with true, all three must
    /// exist.
    /// </summary>
    public bool HasLeaderboards(bool allLeaderboards = false)
    {
        if (GuildLeaderboard == null)
            return false;
        if (!allLeaderboards)
            return true;
        return ExcursionLeaderboard != null && TopContributorLeaderboard != null;
    }

    public bool AreAnyLeaderboardsExpired(bool allLeaderboards = false)
    {
        // The HasLeaderboards check guarantees that the dereferenced boards exist; with no boards
        // the result is false rather than expired.
        if (!HasLeaderboards(allLeaderboards))
            return false;
        return (GuildLeaderboard.HasExpired) ||
            (allLeaderboards && (ExcursionLeaderboard.HasExpired || TopContributorLeaderboard.HasExpired));
    }

    public bool AreLeaderboardsInitialized(bool allLeaderboards = false)
    {
        if (!HasLeaderboards(allLeaderboards))
            return false;
        return GuildLeaderboard.IsInitialized &&
            (!allLeaderboards || ExcursionLeaderboard.IsInitialized && TopContributorLeaderboard.IsInitialized);
    }

    public void ForceRefreshLeaderboards(bool resetInitialized = false)
    {
        if (GuildLeaderboard != null)
            GuildLeaderboard.ForceRefresh(resetInitialized);
        if (ExcursionLeaderboard != null)
            ExcursionLeaderboard.ForceRefresh(resetInitialized);
        if (TopContributorLeaderboard != null)
            TopContributorLeaderboard.ForceRefresh(resetInitialized);
    }

    public void AddLocalScoreToLeaderboards(int amount)
    {
        if (GuildLeaderboard != null)
            GuildLeaderboard.AddExpectedPoints(amount);
        if (ExcursionLeaderboard != null)
            ExcursionLeaderboard.AddExpectedPoints(amount);
        if (TopContributorLeaderboard != null)
            TopContributorLeaderboard.AddExpectedPoints(amount);
    }
    #endregion

    /// <summary>
    /// Uses EndTimestamp, which excludes the final cooldown, so the ship counts as ended and not
    /// active during that last cooldown window even though its leaderboard runs on.
    /// </summary>
    public bool HasEnded()
    {
        long now = NetStatus.ServerTime;
        return EndTimestamp <= now;
    }

    public bool IsActive()
    {
        long now = NetStatus.ServerTime;
        // Half-open range: active from StartTimestamp up to but not including EndTimestamp.
        return StartTimestamp <= now && EndTimestamp > now;
    }

    public bool IsNotYetActive()
    {
        long now = NetStatus.ServerTime;
        return StartTimestamp > now;
    }

    //for debug, can be removed later
    public void DEBUG_OVERRIDE_THEME(ProtoCruiseShipTheme overrideTheme)
    {
        // The override lasts until the next LoadJson, which reassigns ThemeData.
        ThemeData = overrideTheme;
    }
}
