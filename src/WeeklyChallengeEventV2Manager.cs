/*
 * Runs a weekly points challenge for the player through a Solid.State machine driven by the
 * Trigger enum. The path goes from not started, to active for everyone, to active for this player,
 * then active, reward, tournament reward, league promotion and cool-down, and back to active;
 * reset and disable branches leave from most states. Awake registers the expression functions and
 * builds the machine with a nested EventContext, but the machine only starts once entity loading
 * completes, and every transition is forwarded to EventV2Manager. EventContext holds the
 * per-player data: point thresholds derived from tuning, experiments, level and engagement, rolled
 * reward cards, timestamps and score history, all written to and read from the user blob. A nested
 * tournament context ties the challenge points to a periodic leaderboard, schedules local
 * notifications and pays out leaderboard rewards through a dialog.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using Solid.State;
using UnityEngine;
using System.Linq;

public class WeeklyChallengeEventV2Manager : EventTypeV2Manager {
    /// <summary>
    /// Inputs for the machine built in SetUpMachine. No state there declares a transition for
    /// StartTutorial or StartReward, so only the other triggers move this machine.
    /// </summary>
    public enum Trigger {
        ActivateForAll,
        ActivateForMe,
        StartTutorial,
        StartChallenge,
        EndChallenge,
        StartReward,
        EndReward,
        ResetEvent,
        DisableEvent
    }

    /// <summary>
    /// Describes one tournament payout that could not be shown because no leaderboard snapshot
    /// existed for its start time. CollectTournamentRewards fills it, and the tournament blob
    /// stores it under the same short keys as the live values.
    /// </summary>
    [Serializable]
    public struct FailedGrantData {
        public long StartTimestamp;
        public int LastRank;
        public string LastLeague;
    }
    /// <summary>
    /// Created in SetUpMachine during Awake. Before that it is null, which is why GetState and
    /// GetStateName check for null first.
    /// </summary>
    private SolidMachine<Trigger> _machine;
    /// <summary>
    /// Tier indices in the order they were added. Duplicates are kept, and GetNewlyAttainedTier
    /// hands out this same list object rather than a copy.
    /// </summary>
    private List<int> _newlyAttainedTiers = new List<int>();

    /// <summary>
    /// Static, so every subscriber hears rewards from any manager instance. It is raised from the
    /// rating reward dialog callbacks with the trimmed reward list, or with an empty list when no
    /// tier was reached.
    /// </summary>
    public static event Action<List<KeyValuePair<string, int>>> OnRewardCollected;
    public static void RaiseRewardCollected(List<KeyValuePair<string, int>> rewards) {
        if (OnRewardCollected != null) {
            OnRewardCollected(rewards);
        }
    }

    /// <summary>
    /// Always true for this event type.
    /// </summary>
    public override bool IsPersistent() {
        return true;
    }

    /// <summary>
    /// Set once in SetUpMachine to the EventContext that the machine also holds. The wcContext and
    /// GetContext casts depend on that.
    /// </summary>
    public override IEventTypeV2Context Context { get; protected set; }

    public static event Action<IEventTypeV2Context, bool> OnSpinRewardsEvent;
    /// <summary>
    /// Fires only when there are subscribers. The spinning flag is passed through unchanged.
    /// </summary>
    public void RaiseSpinRewardsEvent(IEventTypeV2Context context, bool spinning) {
        if (OnSpinRewardsEvent != null) {
            OnSpinRewardsEvent(context, spinning);
        }
    }

    public static event Action<IEventTypeV2Context, int, int> OnRewardSelected;
    /// <summary>
    /// Passes the tier and slot indices through to subscribers unchanged. The values are not
    /// checked here.
    /// </summary>
    public void RaiseRewardSelected(IEventTypeV2Context context, int tierIdx, int slotIdx) {
        if (OnRewardSelected != null) {
            OnRewardSelected(context, tierIdx, slotIdx);
        }
    }

    public static event Action<IEventTypeV2Context> OnResetState;
    /// <summary>
    /// The context must be an EventContext. Its cached thresholds are dropped before listeners run,
    /// so any threshold they read is rebuilt from the current levels and progress.
    /// </summary>
    public void RaiseResetState(IEventTypeV2Context context) {
        (context as EventContext).ResetCachedRewardThresholds();
        if (OnResetState != null) {
            OnResetState(context);
        }
    }

    //Weekly Challenge Event Helper Functions
    private EventContext wcContext {
        // Returns null if Context holds some other context type. CalculateArbitraryTierValues
        // checks for that before reading levels.
        get { return Context as EventContext; }
    }

    public List<int> GetNewlyAttainedTier() {
        // Returns the live list. A caller that keeps it will later see it emptied by
        // RemoveAllNewlyAttainedTiers.
        return _newlyAttainedTiers;
    }
    public void AddNewlyAttainedTier(int tierIdx) {
        _newlyAttainedTiers.Add(tierIdx);
    }
    public void RemoveAllNewlyAttainedTiers() {
        // The predicate always returns true, so the list is emptied in place. Any reference handed
        // out earlier is emptied as well.
        _newlyAttainedTiers.RemoveAll(x => { return true; });
    }

    public EventContext GetContext() {
        // Same cast as wcContext. The result is null when Context is not an EventContext.
        EventContext context = Context as EventContext;

        return context;
    }

    /// <summary>
    /// Returns null before the machine exists, and also when the current state is not an
    /// EventV2StateBase.
    /// </summary>
    public override EventV2StateBase GetState() {
        if (_machine == null) {
            return null;
        }
        
        return _machine.CurrentState as EventV2StateBase;
    }

    /// <summary>
    /// Returns the short class name, such as WeeklyChallengeEventV2ActiveState. The expression
    /// functions below compare against such strings, so renaming a state class changes their
    /// results.
    /// </summary>
    public override string GetStateName() {
        if (_machine == null || _machine.CurrentState == null) {
            return String.Empty;
        }
        
        return _machine.CurrentState.GetType().Name;
    }
    
    /// <summary>
    /// The order here matters. The entity-load handler is subscribed and the expression functions
    /// are registered before the machine is built. The machine is not started here;
    /// OnEntitiesLoaded starts it.
    /// </summary>
    public override void Awake() {
        SVEntityChunkManager.LoadAddedEntitiesComplete += this.OnEntitiesLoaded;
        ProtoExpressionInit();
        SetUpMachine();
    }
    
    public override void OnDestroy() {
        base.OnDestroy();
        
        // Removes the handler from the static event so that a destroyed manager is not called on a
        // later entity load.
        SVEntityChunkManager.LoadAddedEntitiesComplete -= this.OnEntitiesLoaded;

        if (_machine != null) {
			// Stops the machine so that its current state is exited when the object goes away.
			_machine.Stop();
        }
    }

    /// <summary>
    /// Starts the machine once entities exist, then announces the session start with whatever state
    /// the machine is now in.
    /// </summary>
    public void OnEntitiesLoaded() {
        if (_machine != null) {
            _machine.Start();
        }
        
        EventV2Manager.Instance.RaiseEventSessionStart(Context, _machine.CurrentState as EventV2StateBase);
        // Session-start stats are sent only when the player is in the event and the manager's stat
        // switch allows it. They cover current points, the top-tier threshold and the tier
        // progress as a whole percent.
        if (IsActiveForMe() && Context != null && Context is EventContext && !StatManager.Instance.SkipSessionStartStats) {
            int[] thresholdData = wcContext.GetRewardThresholdFromSaveData;
            StatManager.Instance.TrackCount("game_stats", "wpc_points_earned", "session_start", wcContext.getCurrentEventPoints());
            if (thresholdData != null) {
                // The last threshold is the highest tier's requirement, which is the full point
                // target for the week.
                StatManager.Instance.TrackCount("game_stats", "wpc_points_ask", "session_start", thresholdData[thresholdData.Length - 1]);
            }
            // Progress is a 0–1 value scaled to a percent and truncated. For example, 0.427
            // becomes 42.
            StatManager.Instance.TrackCount("game_stats", "wpc_progress_percent", "session_start", (int)(wcContext.getTierNormalizedProgress() * 100));
        }
    }
    
    public override void Initialize(ProtoEventV2 protoData) {
        // The base class sets up the event first, so the context's proto data is available for the
        // lines below.
        base.Initialize(protoData);

        EventContext context = GetContext();
        if (context == null) {
            return;
        }
        
        // Only the first tournament config is used. With no configs, Tournament stays null, and
        // the blob save and expression functions treat that as no tournament.
        if (context.ProtoWeeklyChallengeEvent.tournamentConfigs != null && context.ProtoWeeklyChallengeEvent.tournamentConfigs.Length > 0) {
            context.Tournament = new WeeklyChallengeTournamentContext(context, context.ProtoWeeklyChallengeEvent.tournamentConfigs[0]);
        }

        // Registers the manager so that GetBlobDataToSave and RestoreFromBlobData below take part
        // in the user blob save.
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
    }

    public override bool IsEligibleForAll() {
        // The event's experiment must have variant 1 or higher before the base eligibility rules
        // are checked. Variant 0 or lower excludes the player.
        if (EosManager.Instance.GetExperimentVariantAsInt(Context.ProtoEventV2.experiment) < 1) {
            return false;
        }
        
        return base.IsEligibleForAll();
    }

    private void SetUpMachine() {
        // The context is created first and passed into the machine. The machine is then stored
        // back on the context, so states and context can each reach the other.
        EventContext context = new EventContext();
        _machine = new SolidMachine<Trigger>(context);
        _machine.OnInvalidTrigger(OnInvalidTrigger);
        context.Machine = _machine;
        Context = context;
        
        // Every transition is passed to StateMachineOnTransitioned, which reports it to
        // EventV2Manager.
        _machine.Transitioned += StateMachineOnTransitioned;
        
        // define machine states
        _machine
            .State<WeeklyChallengeEventV2NotStartedState>()
            .IsInitialState()
            .On(Trigger.ActivateForAll)       .GoesTo<WeeklyChallengeEventV2ActiveForAllState>()
            .On(Trigger.DisableEvent)         .GoesTo<WeeklyChallengeEventV2DisabledState>();
        
        // ActivateForMe moves a player into the event. ResetEvent and DisableEvent are also
        // accepted here.
        _machine
            .State<WeeklyChallengeEventV2ActiveForAllState>()
            .On(Trigger.ResetEvent)           .GoesTo<WeeklyChallengeEventV2NotStartedState>()
            .On(Trigger.ActivateForMe)       .GoesTo<WeeklyChallengeEventV2ActiveForMeState>()
            .On(Trigger.DisableEvent)        .GoesTo<WeeklyChallengeEventV2DisabledState>();

        // StartChallenge begins the actual challenge period for this player.
        _machine
            .State<WeeklyChallengeEventV2ActiveForMeState>()
            .On(Trigger.ResetEvent)           .GoesTo<WeeklyChallengeEventV2NotStartedState>()
            .On(Trigger.DisableEvent)         .GoesTo<WeeklyChallengeEventV2DisabledState>()
            .On(Trigger.StartChallenge)       .GoesTo<WeeklyChallengeEventV2ActiveState>();
        
        // The tutorial state can only reset or start the challenge. No trigger in this table leads
        // into it.
        _machine
            .State<WeeklyChallengeEventV2TutorialState>()
            .On(Trigger.ResetEvent)           .GoesTo<WeeklyChallengeEventV2NotStartedState>()
            .On(Trigger.StartChallenge)       .GoesTo<WeeklyChallengeEventV2ActiveState>();
        
        // EndChallenge moves on to rating rewards. Only ResetEvent is accepted besides it.
        _machine
            .State<WeeklyChallengeEventV2ActiveState>()
            .On(Trigger.ResetEvent)           .GoesTo<WeeklyChallengeEventV2NotStartedState>()
            .On(Trigger.EndChallenge)         .GoesTo<WeeklyChallengeEventV2RewardState>();

        // EndReward is reused by the three reward stages. The same trigger advances to a different
        // next stage depending on the current state.
        _machine
            .State<WeeklyChallengeEventV2RewardState>()
            .On(Trigger.ResetEvent)           .GoesTo<WeeklyChallengeEventV2NotStartedState>()
            .On(Trigger.EndReward)            .GoesTo<WeeklyChallengeEventV2TournamentRewardState>();

        // The second EndReward moves from tournament rewards on to league promotion.
        _machine
            .State<WeeklyChallengeEventV2TournamentRewardState>()
            .On(Trigger.ResetEvent)           .GoesTo<WeeklyChallengeEventV2NotStartedState>()
            .On(Trigger.EndReward)            .GoesTo<WeeklyChallengeEventV2LeaguePromoteState>();

        // League promotion either goes into cool-down on EndReward or straight back into a new
        // challenge on StartChallenge. It can also be disabled.
        _machine
            .State<WeeklyChallengeEventV2LeaguePromoteState>()
            .On(Trigger.ResetEvent)           .GoesTo<WeeklyChallengeEventV2NotStartedState>()
            .On(Trigger.EndReward)            .GoesTo<WeeklyChallengeEventV2CoolDownState>()
            .On(Trigger.StartChallenge)       .GoesTo<WeeklyChallengeEventV2ActiveState>()
            .On(Trigger.DisableEvent)         .GoesTo<WeeklyChallengeEventV2DisabledState>();
            
        // StartChallenge from cool-down closes the weekly loop back to the active state.
        _machine
            .State<WeeklyChallengeEventV2CoolDownState>()
            .On(Trigger.ResetEvent)           .GoesTo<WeeklyChallengeEventV2NotStartedState>()
            .On(Trigger.StartChallenge)       .GoesTo<WeeklyChallengeEventV2ActiveState>();
    }

    private void OnInvalidTrigger(Type state, Trigger triggerType) {
        // Passes the trigger's enum name and the state type to the base class's error handler.
        ThrowInvalidTriggerError(state, triggerType.ToString());
    }

    private void StateMachineOnTransitioned(object sender, TransitionedEventArgs eventArgs) {
        // State has transitioned
        SolidMachine<Trigger> machine = sender as SolidMachine<Trigger>;
        // Ignores a sender that is not this machine type, since CurrentState could not be read
        // from it.
        if (machine == null) {
            return;
        }

        // fire an event to notify listeners
        EventV2Manager.Instance.RaiseEventTransition(Context, machine.CurrentState as EventV2StateBase);
    }

    /// <summary>
    /// Returns null until the context, the machine and its state all exist, so an early save writes
    /// nothing for this event.
    /// </summary>
    public override BlobSaveDictionary GetBlobDataToSave() {
        EventContext context = GetContext();
        if (context == null || _machine == null || _machine.CurrentState == null) {
            return null;
        }

        BlobSaveDictionary saveData = new BlobSaveDictionary();
        // Stores the full type name, with any namespace, because SetStateFromStorage takes this
        // string back when restoring.
        saveData.Add("State", _machine.CurrentState.GetType().ToString());
        saveData.Add("Context", context.GetBlobDataToSave());
        return saveData;
    }
    
    public override void RestoreFromBlobData(Dictionary<string, object> savedData) {
        EventContext context = GetContext();
        if (context == null) {
            return;
        }
        
        // Fills the context from its saved sub-dictionary before the machine's state is changed.
        context.RestoreFromBlobData(savedData.GetDictionary("Context"));
        // Falls back to an empty string when there is no saved state. In that case the machine
        // keeps the state it already had.
        string savedState = savedData.GetOrDefault("State", string.Empty);
        if (!string.IsNullOrEmpty(savedState)) {
            _machine.SetStateFromStorage(savedState);
        }
    }

    public static bool IsValidQuest(IEventTypeV2Context context, string questId) {
        // Passes straight through to the base class's static check.
        return EventTypeV2Manager.IsValidQuest(context, questId);
    }

    public static EventContext GetCurrentContext() {
        // Looks up one fixed event id. Returns null when that event is missing or has another
        // context type.
        IEventTypeV2Context eventContext = EventV2Manager.GetEventContextStatic("WeeklyChallenge_1");
        if (eventContext != null && eventContext is EventContext) {
            var context = eventContext as EventContext;
            return context;
        }

        return null;
    }
    
    /// <summary>
    /// Class to store reward information for weekly challenge events.
    /// </summary>
    public class EventContext : EventTypeV2Context {
        /// <summary>
        /// One rolled reward card. CanBeGranted is not written by GetBlobDataToSave, so restored
        /// cards all have it false.
        /// </summary>
        public class Reward {
            private string _itemName;
            private int _amount;
            private int _tierIndex;

            /// <summary>
            /// New cards start with CanBeGranted false. GenerateRewards flags one card per tier
            /// after shuffling.
            /// </summary>
            public Reward(string item, int amount, int tierIndex) {
                _itemName = item;
                _amount = amount;
                _tierIndex = tierIndex;
                CanBeGranted = false;
            }

            /// <summary>
            /// Used when restoring. The name stays null and the numbers stay 0 until
            /// RestoreFromBlobData runs.
            /// </summary>
            public Reward() { }
            
            public string ItemName => _itemName;
            public int Amount => _amount;
            public int TierIndex => _tierIndex;
            public bool CanBeGranted { get; set; }
            
            // Blob Save Functions
            public BlobSaveDictionary GetBlobDataToSave() {
                // Uses short keys for item, amount and tier index. RestoreFromBlobData reads the
                // same keys.
                BlobSaveDictionary saveData = new BlobSaveDictionary();
                saveData.Add("ri", _itemName);
                saveData.Add("ra", _amount);
                saveData.Add("tidx", _tierIndex);
                return saveData;
            }

            public void RestoreFromBlobData(Dictionary<string, object> saveData) {
                // Each field falls back to its current value, so a missing key leaves that field
                // as it was.
                _itemName = saveData.GetOrDefault("ri", _itemName);
                _amount = saveData.GetOrDefault("ra", _amount);
                _tierIndex = saveData.GetOrDefault("tidx", _tierIndex);
            }
        }

        /// <summary>
        /// Backing field for PrevEventPoints. The blob saves PrevChallengePoints, not this value.
        /// </summary>
        private int _prevEventPoints = 0;
        /// <summary>
        /// One inner list per entry of rewardTiers, in that order. A tier whose experiment did not
        /// match gets an empty list.
        /// </summary>
        private List<List<Reward>> _rewardLists = new List<List<Reward>>();
        /// <summary>
        /// Score history. Its TotalScore of 0 marks a first-week player in the threshold formula.
        /// </summary>
        private WeeklyChallengeEventV2ScoreHistory _weeklyHistory = new WeeklyChallengeEventV2ScoreHistory();
        /// <summary>
        /// Null means the thresholds must be rebuilt. It is filled lazily by
        /// GetRewardThresholdFromSaveData, cleared by ResetCachedRewardThresholds and
        /// SetRewardThresholdSaveData, and saved with the blob.
        /// </summary>
        private int[] _cachedRewardThresholds = null;

        public int PrevEventPoints {
            get {
                return _prevEventPoints;
            }
            set {
                _prevEventPoints = value;
            }
        }
        public WeeklyChallengeTournamentContext Tournament { get; set; }
        /// <summary>
        /// Returns the live outer list, so callers see later generation and reset changes.
        /// </summary>
        public List<List<Reward>> RewardLists {
            get {return _rewardLists;}
        }

        public void ResetCachedRewardThresholds() {
            // Forces the next threshold read to recompute from the current levels and progress.
            _cachedRewardThresholds = null;
        }

        /// <summary>
        /// Holds the SolidMachine set in SetUpMachine. It is typed as object by the base class.
        /// </summary>
        public override object Machine { get; set; }

        public SolidMachine<Trigger> WeeklyChallengeMachine {
            // Null if Machine holds another type.
            get { return Machine as SolidMachine<Trigger>; }
        }
        /// <summary>
        /// A 0–1 ratio set by SetPrevProgress. It feeds the previous-progress bonus in the
        /// threshold formula.
        /// </summary>
        public float PrevChallengeProgress { get; set; }
        /// <summary>
        /// Points held when SetPrevProgress last ran. They are saved with the blob.
        /// </summary>
        public int PrevChallengePoints { get; set; }
        /// <summary>
        /// Experiment variant captured in SetRewardThresholdSaveData. ResetBlobData sets it back to
        /// 0.
        /// </summary>
        public int NumRewardsExp { get; set; }
        
        /// <summary>
        /// Index into the threshold's madMultipliers. ResetBlobData sets it to -1, which marks the
        /// challenge data as invalid.
        /// </summary>
        public int EngagementLvl { get; set; }
        /// <summary>
        /// Player level captured when the challenge starts. It is clamped into the threshold's
        /// level range when thresholds are built.
        /// </summary>
        public int ThresholdLvl { get; set; }
    
        /// <summary>
        /// Saved and restored with the blob. Nothing else in this context changes it.
        /// </summary>
        public int TotalCompletions { get; set; }
        
        public bool ShouldDisable { get; set; }
        
        /// <summary>
        /// Computes the end of the cycle that contains the stored start, rather than the cycle for
        /// now. Example: event start 1000, challenge 600 s, cool-down 100 s, stored start 1700. The
        /// cycle length is 700, so 700/700 gives index 1, the start is 1700 and the end is 2300.
        /// </summary>
        public long ChallengeEndTimestamp {
            get {
                // A stored start of 0 is not caught by this check. Passing 0 below makes
                // CalculateCurrentChallengeStartTimestamp use the current time instead.
                if (ChallengeStartTimestamp < 0)
                    return -1;
                
                long currentStart = CalculateCurrentChallengeStartTimestamp(ChallengeStartTimestamp);
                // This happens when the stored start lies before the event's own StartTimestamp,
                // or when proto data is missing.
                if (currentStart < 0)
                    return -1;

                return currentStart + ProtoWeeklyChallengeEvent.challengeTimeSeconds;
            }
        }

        /// <summary>
        /// Set by SetRewardThresholdSaveData to the current cycle start. It is -1 after
        /// ResetBlobData or when absent on restore.
        /// </summary>
        public long ChallengeStartTimestamp { get; set; }
        public long ChallengeCooldownTimestamp { get; set; }
        /// <summary>
        /// Highest time seen so far. The time calculations never use a value earlier than this,
        /// which guards against the device clock moving backwards.
        /// </summary>
        public long ChallengeLastTimestamp { get; set; }
        public void RestoreHistory(Dictionary<string, object> data) {
            // Replaces the whole history object rather than merging into it.
            _weeklyHistory = new WeeklyChallengeEventV2ScoreHistory(data);
        }
        public void AddWeeklyHistory(int score, int tierIndex) {
            // Delegates to the history object. Which tier counters change depends on that class.
            _weeklyHistory.UpdateHistory(score, tierIndex);
        }

        public WeeklyChallengeEventV2ScoreHistory GetWeeklyHistory() {
            return _weeklyHistory;
        }

        public ProtoWeeklyChallengeEventV2 ProtoWeeklyChallengeEvent {
            get {
                // Null when the event's proto is of another type. Most methods below then return
                // early or null.
                return ProtoEventV2 as ProtoWeeklyChallengeEventV2;
            }
        }
        public bool IsChallengeDisabled() {
            if (ProtoEventV2 == null)
                return false;
            
            // Asks EventV2Manager for the state registered under this event's id, rather than
            // reading this context's own machine.
            EventV2StateBase state = EventV2Manager.GetEventStateStatic(ProtoEventV2.id);
            return (state is WeeklyChallengeEventV2DisabledState);
        }
        
        public bool IsChallengeDataValid() {
           // All three fail after ResetBlobData, which sets the levels and start to -1. Thresholds
           // then stay null until SetRewardThresholdSaveData runs again.
           return EngagementLvl >= 0 && ThresholdLvl > 0 && ChallengeStartTimestamp > 0;
        }
        
        /// <summary>
        /// Returns the first threshold entry the player qualifies for, so entry order in the proto
        /// decides priority. Returns null when none matches.
        /// </summary>
        public ProtoWeeklyChallengeEventV2Threshold getThreshold() {
            if (ProtoWeeklyChallengeEvent == null || ProtoWeeklyChallengeEvent.thresholds == null) {
                return null;
            }

            foreach (ProtoWeeklyChallengeEventV2Threshold protoThreshold in ProtoWeeklyChallengeEvent.thresholds) {
                bool addIfNoMatch = true;
                // An entry counts as gated only with both an experiment name and at least one
                // variant. Otherwise it matches everyone.
                if (!string.IsNullOrEmpty(protoThreshold.experimentName) && protoThreshold.variants != null && protoThreshold.variants.Length > 0) {
                    addIfNoMatch = InExperiment(protoThreshold.experimentName, protoThreshold.variants);
                }
                if (addIfNoMatch) {
                    return protoThreshold;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns false for an empty name or an empty variant list. Otherwise it fetches the
        /// player's variant and looks for it in the list. For example, variants [1, 3] with the
        /// player on 3 gives true.
        /// </summary>
        private bool InExperiment(string expName, int[] expVariants) {
            bool matchingExp = false;
            if (!string.IsNullOrEmpty(expName) && expVariants != null && expVariants.Length > 0) {
                int expVariant = EosManager.Instance.GetExperimentVariantAsInt(expName);
                foreach (int var in expVariants) {
                    if (var == expVariant) {
                        matchingExp = true;
                        break;
                    }
                }
            }

            return matchingExp;
        }

        /// <summary>
        /// A cycle is the challenge time plus the cool-down time, counted in whole cycles from the
        /// event's StartTimestamp. Example: start 1000, challenge 500, cool-down 200 gives a cycle
        /// of 700. At time 2500 the delta is 1500, the index is 2 and the result is 2400.
        /// </summary>
        public long CalculateCurrentChallengeStartTimestamp(long time = 0) {
            if (ProtoWeeklyChallengeEvent == null) {
                return -1;
            }

            long challengeLength = ProtoWeeklyChallengeEvent.challengeTimeSeconds + ProtoWeeklyChallengeEvent.coolDownTimeSeconds;
            long timestamp = time;
            // Time 0 means "now". Only this path reads the clock and moves ChallengeLastTimestamp.
            if (timestamp == 0) {
                timestamp = SVTime.CurrentUnix();
                // If the clock went back, the last seen time is used. Otherwise the last seen time
                // is moved forward to now.
                if (ChallengeLastTimestamp > timestamp) {
                    timestamp = ChallengeLastTimestamp;
                } else {
                    ChallengeLastTimestamp = timestamp;
                }
            }
            long deltaStart = timestamp - StartTimestamp;
            // The event has not started yet for this time, so -1 is returned.
            if (deltaStart < 0) {
                return -1;
            }
            
            // Integer division floors to the current cycle, so any time inside a cycle maps to
            // that cycle's start.
            long challengeIndex =  deltaStart / challengeLength;
            long start = challengeIndex * challengeLength + StartTimestamp;
            return start;
        }

        public long CalculateCurrentChallengeEndTimestamp(long time = 0) {
            long start = CalculateCurrentChallengeStartTimestamp(time);
            // Adds only the active challenge length to the cycle start. The cool-down is not
            // included.
            return start + ProtoWeeklyChallengeEvent.challengeTimeSeconds;
        }

        public int getCurrentEventPoints() {
            // Event points are the inventory count of the proto's points currency item. Nothing is
            // stored in this context.
            return InventoryHelper.Currency.GetCount(ProtoWeeklyChallengeEvent.eventPointsItemId);
        }

        /// <summary>
        /// Gives each tier an equal share of the bar and fills that share linearly between the
        /// previous and current threshold. Example: thresholds [100, 300, 600] with 200 points
        /// stops at i=1. 1/3 plus (200-100)/((300-100)*3) = 0.333 + 0.167 = 0.5.
        /// </summary>
        private float getTierNormalizedProgress_Internal(int points) {
            int[] thresholdData = GetRewardThresholdFromSaveData;
            // With no thresholds available, progress reads as 0 rather than 1.
            if (thresholdData == null) {
                return 0;
            }
            
            int numTiers = thresholdData.Length;
            int playerPointValue = points;
            float thresholdTotal = 0;
            for (int i = 0; i < numTiers; ++i) {
                if (playerPointValue < thresholdData[i]) {
                    thresholdTotal = (float)i / (float)numTiers;
                    // The first tier measures from zero points.
                    float lastPointThreshold = ((i == 0f) ? 0f : thresholdData[i-1]);
                    float relativeThresholdProgress = ((playerPointValue - lastPointThreshold) / ((thresholdData[i] - lastPointThreshold) * numTiers));
                    float progress = thresholdTotal + relativeThresholdProgress;
                    if (progress > 1f) {
                        progress = 1f;
                    }
                    return progress;
                }
            }
            
            // Points at or above every threshold mean a full bar.
            return 1f;
        }
        
        public float getTierNormalizedProgress() {
            // Uses the player's current inventory points.
            return getTierNormalizedProgress_Internal(getCurrentEventPoints());
        }

        public float getTierNormalizedPointsForValue(int points) {
            // Same calculation as getTierNormalizedProgress, but for any point value the caller
            // passes in.
            return getTierNormalizedProgress_Internal(points);
        }

        /// <summary>
        /// A property with side effects: it can fill the cache and request a save. The validity,
        /// threshold and engagement checks run before the cache lookup, so a cached array is never
        /// returned while the data is invalid.
        /// </summary>
        public int[] GetRewardThresholdFromSaveData {
            get {
                if (!IsChallengeDataValid() || ProtoWeeklyChallengeEvent == null) {
                    return null;
                }

                // getThreshold can return null if no entry matches, and then no thresholds exist.
                ProtoWeeklyChallengeEventV2Threshold threshold = getThreshold();

                // An engagement level past the multiplier table gives no thresholds. Negative
                // levels are already rejected by IsChallengeDataValid.
                if (threshold == null || EngagementLvl >= threshold.madMultipliers.Length) {
                    return null;
                }

                if (_cachedRewardThresholds != null) {
                    return _cachedRewardThresholds;
                }

                // The number of tiers comes from the selected entry's tierMultipliers, not from
                // rewardTiers.
                int numTiers = threshold.tierMultipliers.Length;
                _cachedRewardThresholds = new int[numTiers];
                // Clamps the level into [MinLvl, MaxLvl] and subtracts MinLvl. Example: range
                // 10–50 with level 30 gives 20.
                float lvlPctAdd = (Mathf.Max(Mathf.Min(ThresholdLvl, threshold.LvlPctAdd_MaxLvl), threshold.LvlPctAdd_MinLvl) -
                                    threshold.LvlPctAdd_MinLvl);// -   now scaled from 0 to 1.0
                // Divides by the range width, so 20/40 gives 0.5.
                lvlPctAdd /= (threshold.LvlPctAdd_MaxLvl - threshold.LvlPctAdd_MinLvl);
                // Maps 0–1 linearly onto [MinPct, MaxPct]. Example: 0 to 0.4 with 0.5 gives 0.2.
                lvlPctAdd = threshold.LvlPctAdd_MinPct + lvlPctAdd * (threshold.LvlPctAdd_MaxPct - threshold.LvlPctAdd_MinPct);
                
                // Bonus from last week's progress. Example: multiplier 0.5, progress 0.8 and
                // subtract 0.5 give 0.15. Progress below the subtract value makes the bonus
                // negative.
                float prevProgressPercentAddBonus = threshold.prevProgressPercentMultiplier * (PrevChallengeProgress - threshold.prevProgressPercentSubtract); 
    
                // Combines into one scale factor. With the numbers above, 0.2 + 0.15 + 1 = 1.35.
                lvlPctAdd += prevProgressPercentAddBonus + 1.0f;
                
                int defaultTierBase = (int)SVProtoDatabase.GetSetting("WeeklyChallenge_DefaultTierBase");
                // The tier base defaults to 400 when the setting reads 0. Example: 1.35 × 400 =
                // 540.
                float thresholdBase = lvlPctAdd * threshold.tierBaseValue.EvaluateOrDefault(defaultTierBase == 0 ? 400 : defaultTierBase);
                // Scales by the engagement multiplier. A multiplier of 1.0 keeps 540.
                thresholdBase *= threshold.madMultipliers[EngagementLvl];

                float wrrExtraMultiplier = (float)SVProtoDatabase.GetSetting("WRR_FirstWeekMultiplier");
                // A player whose history total is 0 is treated as being in their first week and
                // gets extra points added to every tier.
                bool newWrrPlayer = _weeklyHistory.TotalScore == 0 ? true : false;
                
                for (int i = 0; i < numTiers; ++i) {
                    // Each tier is the base times its multiplier, rounded. Multipliers [1, 2, 3]
                    // give 540, 1080 and 1620.
                    _cachedRewardThresholds[i] = Mathf.RoundToInt(thresholdBase * threshold.tierMultipliers[i]);
                    if (newWrrPlayer) {
                        // Adds the first-week fraction. A setting of 0.2 turns 540, 1080 and 1620
                        // into 648, 1296 and 1944.
                        _cachedRewardThresholds[i] = Mathf.RoundToInt(_cachedRewardThresholds[i] + (_cachedRewardThresholds[i] * wrrExtraMultiplier));
                    }
                    // A non-positive tier returns null at once instead of a usable array.
                    if (_cachedRewardThresholds[i] <= 0) {
                        return null;
                    }
                }
                
                // The cache is part of the saved data, so a save is requested as soon as new
                // thresholds exist.
                SVGameManager.RequestSaveUserBlob();

                return _cachedRewardThresholds;
            }
        }

        /// <summary>
        /// Returns the highest tier index whose threshold the points meet, or -1. This relies on
        /// the thresholds rising from tier to tier. Example: [100, 300, 600] with 350 points gives
        /// 1, and with 50 points gives -1.
        /// </summary>
        public int getTierAttained() {
            int tierAttained = -1;
            int[] thresholdData = GetRewardThresholdFromSaveData;
            if (thresholdData == null) {
                return tierAttained;
            }

            int currentPoints = getCurrentEventPoints();
            int length = thresholdData.Length; 
            // The loop stops at the first threshold not reached, so later tiers are never checked.
            for (var i = 0; i < length; ++i) {
                if (currentPoints >= thresholdData[i]) {
                    tierAttained = i;
                } else {
                    //stop the loop early
                    return tierAttained;
                }
            }

            return tierAttained;
        }

        /// <summary>
        /// Does nothing without proto data or a reward dialog name. Otherwise the named dialog is
        /// queued with InitRewardDialog as its setup callback.
        /// </summary>
        public void CollectRewards() {
            if (ProtoEventV2 == null) {
                return;
            }

            if (string.IsNullOrEmpty(ProtoEventV2.RewardDialog)) {
                return;
            }
            
            SVDialog rewardDialogPrefab = SVUIManager.Instance.GetCustomDialogPrefab(ProtoEventV2.RewardDialog);
            SVUIManager.Instance.QueueDialog(rewardDialogPrefab, new Action<GameObject, object>(InitRewardDialog));
        }

        /// <summary>
        /// Needs the ratings reward view model on the dialog. Without it, nothing is wired up and
        /// no reward event is raised.
        /// </summary>
        public void InitRewardDialog(GameObject dialog, object data) {
            WeeklyChallengeEventV2_RatingsRewardViewModel rewardModel = dialog.GetComponent<WeeklyChallengeEventV2_RatingsRewardViewModel>();
            if (rewardModel != null) {
                rewardModel.Initialize(null, this);
                // Takes the first card of each tier that has one, as item and amount pairs. Tiers
                // with empty card lists are skipped, so list positions can differ from tier
                // indices.
                List<KeyValuePair<string, int>> rewards = GetTierRewards().Select(x => new KeyValuePair<string, int>(x.ItemName, x.Amount)).ToList();
                // getTierAttained returns -1 when no tier was reached, which makes this 0.
                int numRewards = getTierAttained() + 1;
                if (numRewards > 0) {
                    rewardModel.Setup(rewards, numRewards, () => {
                        // Keeps only the first numRewards entries before raising the event.
                        // Example: 3 rewards with tier 1 reached gives 2, so the third entry is
                        // removed.
                        if (numRewards < rewards.Count) {
                            rewards.RemoveRange(numRewards, rewards.Count - numRewards);
					    }
					    SVUIManager.Instance.CloseDialog(dialog);
					    RaiseRewardCollected(rewards);
					});
                } else {
                    // When nothing was earned, tapping the scrim closes the dialog and raises the
                    // event with an empty list.
                    SVDialog svDialog = dialog.GetComponent<SVDialog>();
                    SVButtonCallDelegate dialogScrimAction = svDialog.dialogScrim.AddComponent<SVButtonCallDelegate>();
                    dialogScrimAction.Clicked += caller => {rewards.Clear();SVUIManager.Instance.CloseDialog(dialog);RaiseRewardCollected(rewards);};
                }
            }
        }

        /// <summary>
        /// Calls GetRewardCardTier for each reward tier. That call may generate the cards, and
        /// tiers it returns null for are skipped.
        /// </summary>
        private List<Reward> GetTierRewards() {
            List<Reward> listRewards = new List<Reward>();

            ProtoWeeklyChallengeRewardTier[] rewardTiers = ProtoWeeklyChallengeEvent.rewardTiers;
            int numTiers = rewardTiers.Length;
            for (int i = 0; i < numTiers; ++i) {
                Reward reward = GetRewardCardTier(i);
                if (reward != null) {
                    listRewards.Add(reward);
                }
            }

            return listRewards;
        }

        public void GrantRatingsRewards() {
            // Each getTierAttained call reads the inventory again. All three calls here see the
            // same points unless something changes the currency in between.
            if (getTierAttained() < 0) {                
                StatManager.Instance.TrackCount("game_stats", "dialog", "WPC_UI", "no_win", 1);
            }

            //track if the player granted all the rewards also if he got 0
            if (getTierAttained() >= 0) {
                // Counted once per grant when at least one tier was reached.
                StatManager.Instance.TrackCount("hud_clicks", "wpc", "collect_all", 1);
            }

            int numTiers = ProtoWeeklyChallengeEvent.rewardTiers.Length;
            int tierAttained = getTierAttained();
            // Only tiers up to the reached one are granted, and only if that tier index exists in
            // rewardTiers.
            if (tierAttained >= 0 && tierAttained < numTiers) {
                for (int i = 0; i <= tierAttained; ++i) {
                    // Grants card 0 of each tier, the first card after the shuffle in
                    // GenerateRewards. Tiers without cards are skipped.
                    Reward reward = GetRewardCardTier(i);
                    if (reward == null) {
                        continue;
                    }
                    ItemReward rewardItem = new ItemReward(reward.ItemName, reward.Amount, 0);
                    rewardItem.GrantSilently(true, true, false);
                    // Each grant is tracked with the 1-based count of tiers reached. For example,
                    // tier 2 is logged as "3".
                    StatManager.Instance.TrackCount("hud_clicks", "dialog", "wrr_rewards", ((tierAttained + 1).ToStringInvariant()), reward.ItemName, reward.Amount);
                }
            }

            //track point change
            TrackPointChange();

            // Requests a save so that the granted items are kept.
            SVGameManager.RequestSaveUserBlob();
        }

        private void TrackPointChange() {
            // Uses the manager reference inherited from the base context. Nothing is tracked while
            // the event is disabled.
            if (manager.GetState() is WeeklyChallengeEventV2DisabledState) {
                return;
            }

            int[] thresholdData = GetRewardThresholdFromSaveData;
            float max = 0;
            if (thresholdData != null && thresholdData.Length > 0) {
                max = thresholdData[thresholdData.Length - 1];
            }
            // Tracks nothing when there are no thresholds, since max stays 0.
            if (max != 0) {      
                thresholdData = GetRewardThresholdFromSaveData;
                float userScore = 0;
                if (thresholdData != null && thresholdData.Length > 0) {
                    userScore = thresholdData[thresholdData.Length - 1];
                }

                // The score as a percent of max, minus 100, truncated to an integer.
                int percentile = (int)(((userScore / max) * 100) - 100);
                StatManager.Instance.TrackCount("game_actions", "wpc", "point_change", percentile.ToString(), 1);
            }
        }

        /// <summary>
        /// Generates rewards on first use if none exist or restore left them empty. A tier whose
        /// experiment did not match has an empty list, and null is returned for it.
        /// </summary>
        public Reward GetRewardCardTier(int tierIdx, int cardIdx=0) {
            // The first access rolls the cards. The rewards are then kept until ResetRewards or a
            // new SetRewardThresholdSaveData.
            if (_rewardLists == null || _rewardLists.Count == 0) {
                GenerateRewards();
            }
            
            // tierIdx must be a valid tier index. A card index past the tier's list returns null,
            // which covers tiers whose experiment did not match.
            if (_rewardLists[tierIdx].Count <= cardIdx) {
                return null;
            }
            return _rewardLists[tierIdx][cardIdx];
        }

        public void GenerateRewards() {
            //learn about the structure of the reward tiers
            int numThresholds = ProtoWeeklyChallengeEvent.thresholds[0].tierMultipliers.Length;
            // Appends one list per reward tier, so the caller must clear old lists first, as
            // SetRewardThresholdSaveData does.
            foreach (var rewardTier in ProtoWeeklyChallengeEvent.rewardTiers) {
                // Tiers the player is not in keep this empty list, so indices still line up with
                // rewardTiers.
                List<Reward> cardInfo = new List<Reward>(0); //hold 0 elements alloc later if needed
                // A tier with no experiment name applies to everyone. Otherwise the player's
                // variant must be one of the tier's variants.
                if (string.IsNullOrEmpty(rewardTier.experimentName) || InExperiment(rewardTier.experimentName, rewardTier.variants)) {
                    WeightedProtoIdList idList = new WeightedProtoIdList(rewardTier.lootTableId);
                    // Each slot draws one weighted entry and rolls its loot table. Every item and
                    // amount pair that comes back becomes a card, so a slot can add more than one
                    // card.
                    for (int i = 0; i < ProtoWeeklyChallengeEvent.numSlotsPerTier; ++i) {
                        if (idList != null) {
                            string randomEntry = idList.GetRandomEntry();
                            var lootArgs = new LootArgs(randomEntry);
                            var lootTableDoobers = LootTableManager.Instance.RollDoobers(lootArgs, null);
                            foreach (var doobPair in lootTableDoobers) {
                                Reward card = new Reward(doobPair.Key, doobPair.Value, rewardTier.tierIdx);
                                cardInfo.Add(card);
                            }
                        }
                    }

                    // After the shuffle, whichever card lands first is the one flagged as
                    // grantable, so the choice is random across all rolled cards.
                    cardInfo.InPlaceShuffle();
                    cardInfo[0].CanBeGranted = true;
                }
                // Added even when empty, which keeps tier positions stable.
                _rewardLists.Add(cardInfo);
            }
        }

        /// <summary>
        /// Clears each inner list before the outer one, so inner lists handed out earlier are
        /// emptied too.
        /// </summary>
        private void ResetRewards() {
            if (_rewardLists != null) {
                foreach (var tierList in _rewardLists) {
                    if (tierList != null) {
                        tierList.Clear();
                    }
                }
                _rewardLists.Clear();
            }
        }
        
        /// <summary>
        /// Starts a new challenge for the player. The order is the current cycle start (which also
        /// moves ChallengeLastTimestamp), fresh reward cards, a cleared cache, then new levels. The
        /// next threshold read therefore recomputes from the new inputs. Always returns true.
        /// </summary>
        public bool SetRewardThresholdSaveData() {
            ChallengeStartTimestamp = CalculateCurrentChallengeStartTimestamp();
            ResetRewards();
            GenerateRewards();
            _cachedRewardThresholds = null;
            
            EngagementLvl = GetEngagementLevel();
            SVLevelManager levelManager = SVLevelManager.Instance;
            // Without a level manager the level is 0. IsChallengeDataValid then fails, and no
            // thresholds are produced.
            ThresholdLvl = (levelManager == null) ? 0 : levelManager.Level;
            NumRewardsExp = EosManager.Instance.GetExperimentVariantAsInt("tt_weeklychallenge_reward_choice");
            
            return true;
        }
        
        private int GetEngagementLevel() {
        	// Always two slots. If the setting has fewer entries, the remaining slots stay 0.
        	int[] engagementThresholdArray = new int[2];
            // The setting is split on ';', so a value like "5;20" gives the two limits 5 and 20.
            string[] stringArray = SVProtoDatabase.GetSettingAndSplit("WeeklyChallengeEngagementThresholds", ';');
            for (int i = 0; i < stringArray.Length && i < engagementThresholdArray.Length; i++) {
                int result = 0;
                // Any entry that is not an integer gives -1, which later marks the challenge data
                // as invalid.
                if (!int.TryParse(stringArray[i], out result)) {
                    return -1;	//failed
                }
                engagementThresholdArray[i] = result;
            }
			return EngagementTracker.GetEngagementLevel(engagementThresholdArray[0], engagementThresholdArray[1]);
        }

        /// <summary>
        /// Records current points, then the ratio of those points to the top threshold, clamped to
        /// 0–1. Example: 450 of 600 gives 0.75, and 900 gives 1. The points are stored even when
        /// there are no thresholds, and false is returned then.
        /// </summary>
        public bool SetPrevProgress() {
            PrevChallengePoints = getCurrentEventPoints();
            int[] thresholdData = GetRewardThresholdFromSaveData;
            if (thresholdData == null || thresholdData.Length == 0) {
                return false;
            }

            PrevChallengeProgress = Mathf.Max(Mathf.Min((float)PrevChallengePoints / thresholdData[thresholdData.Length - 1], 1.0f), 0.0f);
            return true;
        }
        
        /// <summary>
        /// When used, previous progress must be taken before the points are removed and before the
        /// levels become -1. Both are needed to compute thresholds.
        /// </summary>
        public void ResetBlobData(bool setPrevProgress=true) {
            if (setPrevProgress) {
                SetPrevProgress();
            }

            int eventPoints = getCurrentEventPoints();
            // Removes all event points, so the next challenge starts from zero.
            InventoryHelper.Currency.Remove(ProtoWeeklyChallengeEvent.eventPointsItemId, eventPoints, "Reset WPC Pts");
            // With these set to -1, the threshold getter returns null before it reaches the cache,
            // until SetRewardThresholdSaveData runs again.
            ChallengeStartTimestamp = -1;
            ChallengeCooldownTimestamp = -1;
            ThresholdLvl = -1;
            EngagementLvl = -1;
            NumRewardsExp = 0;
        }

        public override BlobSaveDictionary GetBlobDataToSave() {
            var saveData = new BlobSaveDictionary();
            
            var rewardListsData = new BlobSaveDictionary();
            // Tiers are keyed "0_tier", "1_tier" and so on. RestoreFromBlobData reads the same
            // pattern.
            for (int i = 0; i < _rewardLists.Count; ++i) {
                var tierData = new BlobSaveList();
                foreach (var reward in _rewardLists[i]) {
                    tierData.Add(reward.GetBlobDataToSave());
                }
                rewardListsData.Add(i + "_tier", tierData);
            }
            saveData.Add("wcp_rewards", rewardListsData);
            
            saveData.Add("wcp_start", ChallengeStartTimestamp);
            saveData.Add("wcp_cool", ChallengeCooldownTimestamp);
            saveData.Add("wcp_last", ChallengeLastTimestamp);
            saveData.Add("wcp_lvl", ThresholdLvl);
            saveData.Add("wcp_progress", PrevChallengeProgress);
            saveData.Add("wcp_prevpts", PrevChallengePoints);
            saveData.Add("wcp_engagement", EngagementLvl);
            saveData.Add("wcp_numrewards", NumRewardsExp);
            saveData.Add("wcp_completions", TotalCompletions);
            // With no tournament config, Tournament is null here and nothing is saved for it.
            if (Tournament != null) {
                // Tournament data is saved only when a tournament context exists.
                saveData.Add("wrr_to", Tournament.GetBlobDataToSave());
            }

            if (_cachedRewardThresholds != null) {
				// The cached thresholds are saved so that they stay the same across sessions
				// instead of being recomputed from changed inputs.
				saveData.Add("wcp_reward_treshes", new BlobSaveList(_cachedRewardThresholds.GetEnumerator()));
            }

            if (_weeklyHistory != null) {
                saveData.Add("WPC_history", _weeklyHistory.GetBlobDataToSave());
            }
            
            return saveData;
        }
        
        public override void RestoreFromBlobData(Dictionary<string, object> savedData) {
            // Without saved reward lists the restore stops here, leaving every other field at its
            // current value.
            var rewardListsData = savedData.GetDictionary("wcp_rewards");
            if (rewardListsData == null) {
                return;
            }

            for (int i = 0; i < rewardListsData.Count; ++i) {
                // Reads tiers by index up to the dictionary's size. A missing key is skipped, so
                // the following tiers move down one position in _rewardLists.
                var tierData = rewardListsData.GetList("" + i + "_tier");
                if (tierData == null) {
                    continue;
                }

                var rewardList = new List<Reward>(tierData.Count);
                for (int j = 0; j < tierData.Count; ++j) {
                    Reward reward = new Reward();
                    Dictionary<string, object> saveData = tierData[j];
                    reward.RestoreFromBlobData(saveData);
                    rewardList.Add(reward);
                }
                // Appends to whatever _rewardLists already holds.
                _rewardLists.Add(rewardList);
            }

            // Missing timestamps and levels default to -1, which IsChallengeDataValid treats as no
            // active challenge data.
            ChallengeStartTimestamp = savedData.GetOrDefault("wcp_start", -1);
            ChallengeCooldownTimestamp = savedData.GetOrDefault("wcp_cool", -1);
            ChallengeLastTimestamp = savedData.GetOrDefault("wcp_last", -1);
            ThresholdLvl = savedData.GetOrDefault("wcp_lvl", -1);
            PrevChallengeProgress = savedData.GetOrDefault("wcp_progress", 0f);
            PrevChallengePoints = savedData.GetOrDefault("wcp_prevpts", 0);
            EngagementLvl = savedData.GetOrDefault("wcp_engagement", -1);
            NumRewardsExp = savedData.GetOrDefault("wcp_numrewards", 0);
            TotalCompletions = savedData.GetOrDefault("wcp_completions", 0);
            
            var tournamentData = savedData.GetDictionary("wrr_to");
            if (tournamentData != null) {
                // Saved tournament data is passed to the tournament context created in Initialize.
                this.Tournament.RestoreFromBlobData(tournamentData);
            }
            var historyData = savedData.GetDictionary("WPC_history");
            if (historyData != null) {
                RestoreHistory(historyData);
            }

			// Missing thresholds leave the cache null, so they are recomputed on the next read.
			var rewardTresholds = savedData.GetList<object>("wcp_reward_treshes");
            if (rewardTresholds != null) {
                this._cachedRewardThresholds = new int[rewardTresholds.Count];
                for (int i=0; i<rewardTresholds.Count && i<_cachedRewardThresholds.Length; ++i) {
                    // Convert.ToInt32 accepts whichever boxed numeric type the list holds.
                    this._cachedRewardThresholds[i] = Convert.ToInt32(rewardTresholds[i]);
                }
            } else {
                this._cachedRewardThresholds = null;
            }
        }
    }

    /// <summary>
    /// Expression function: true while the player is in the active or tutorial-active state and the
    /// seconds since ChallengeStartTimestamp lie within the inclusive offset range. Example: start
    /// 1000, now 4600 and offsets 3600–7200 give a delta of 3600, so true.
    /// </summary>
    public static object GetWeeklyChallengeInTimeRangeFromStart(ProtoExpressionEvalContext evalContext, object[] args) {
        // Checks for three arguments: event id, start offset and end offset.
        ProtoExpression.CheckArgCount("GetWeeklyChallengeInTimeRangeFromStart", args, new[] { "eventId", "startTimeOffset", "endTimeOffset" });

        string eventId = (string)args[0];
        // Casting to int unboxes, so the offsets must arrive boxed as int.
        int startTimeOffset = (int)args[1];
        int endTimeOffset = (int)args[2];

        if (string.IsNullOrEmpty(eventId)) {
            return false;
        }

        IEventTypeV2Context eventContext = EventV2Manager.GetEventContextStatic(eventId);
        if (eventContext != null && eventContext is EventContext) {
            var context = eventContext as EventContext;

            // No recorded challenge start means the time window cannot be true.
            if (context.ChallengeStartTimestamp <= 0) {
                return false;
            }

            // Compares state class names as strings, so these must match the type names
            // GetStateName returns.
            var currentStateName = context.manager.GetStateName();
            if (currentStateName != "WeeklyChallengeEventV2ActiveState" &&
                currentStateName != "WeeklyChallengeEventV2TutorialActiveState" ) {
                return false;
            }

            long timestamp = SVTime.CurrentUnix();
            // Same clock guard as in CalculateCurrentChallengeStartTimestamp: a clock that went
            // back uses the last seen time, and a later clock moves the last seen time forward.
            if (timestamp < context.ChallengeLastTimestamp) {
                //If the current timestamp is less than the last timestamp it is likely that the player manipulated the clock
                timestamp = context.ChallengeLastTimestamp;
            } else {
                context.ChallengeLastTimestamp = timestamp;
            }

            long deltaTimestamp = timestamp - context.ChallengeStartTimestamp;
            // Both ends of the range are included.
            return deltaTimestamp >= startTimeOffset && deltaTimestamp <= endTimeOffset;
        }

        return false;
    }

    /// <summary>
    /// Expression function returning the tier index reached, or -1 for an empty id or a context
    /// that is missing or of another type.
    /// </summary>
    public static object GetWeeklyChallengeTierAttained(ProtoExpressionEvalContext evalContext, object[] args) {
        ProtoExpression.CheckArgCount("GetWeeklyChallengeTierAttained", args, new[] { "eventId" });

        string eventId = (string)args[0];
        IEventTypeV2Context eventContext = EventV2Manager.GetEventContextStatic(eventId);
        if (string.IsNullOrEmpty(eventId)) {
            return -1;
        }

        if (eventContext != null && eventContext is EventContext) {
            var context = eventContext as EventContext;
            return context.getTierAttained();
        }

        return -1;
    }    
    
    /// <summary>
    /// Expression function returning IsChallengeDisabled for the given event, or false when the id
    /// or context is missing.
    /// </summary>
    public static object IsWeeklyChallengeDisabled(ProtoExpressionEvalContext evalContext, object[] args) {
        ProtoExpression.CheckArgCount("IsWeeklyChallengeDisabled", args, new[] { "eventId" });

        string eventId = (string)args[0];
        IEventTypeV2Context eventContext = EventV2Manager.GetEventContextStatic(eventId);
        if (string.IsNullOrEmpty(eventId)) {
            return false;
        }

        if (eventContext != null && eventContext is EventContext) {
            var context = eventContext as EventContext;
            return context.IsChallengeDisabled();
        }
        
        return false;
    }

    /// <summary>
    /// Expression function: true only when the event has a tournament context and that tournament
    /// reports itself active.
    /// </summary>
    public static object IsWeeklyChallengeTournamentActive(ProtoExpressionEvalContext evalContext, object[] args) {
        ProtoExpression.CheckArgCount("IsWeeklyChallengeTournamentActive", args, new[] { "eventId" });

        string eventId = (string)args[0];
        if (string.IsNullOrEmpty(eventId)) {
            return false;
        }

        IEventTypeV2Context eventContext = EventV2Manager.GetEventContextStatic(eventId);
        if (eventContext != null && eventContext is EventContext) {
            var context = eventContext as EventContext;
            return (context.Tournament != null) && context.Tournament.IsActive;
        }

        return false;
    }

    /// <summary>
    /// Expression function: true only in the active-for-me state, from just after the current cycle
    /// start until one hour (3600 s) before the challenge period ends. Example: a 604800 s
    /// challenge allows 1 to 601199 s after the start.
    /// </summary>
    public static object CanShowWeeklyChallengeIntroMOTD(ProtoExpressionEvalContext evalContext, object[] args) {
        bool canShowMOTD = false;
        ProtoExpression.CheckArgCount("CanShowWeeklyChallengeIntroMOTD", args, new[] { "eventId" });
        
        string eventId = (string)args[0];
        IEventTypeV2Context eventContext = EventV2Manager.GetEventContextStatic(eventId);
        if (string.IsNullOrEmpty(eventId)) {
            return false;
        }
        
        if (eventContext != null
            && eventContext is EventContext
            && EventV2Manager.GetEventStateNameStatic(eventId) == "WeeklyChallengeEventV2ActiveForMeState") {
            var context = eventContext as EventContext;
            // Computing the start with no argument also moves ChallengeLastTimestamp forward to
            // now.
            long challengeStart = context.CalculateCurrentChallengeStartTimestamp();
            long currentTimestamp = SVTime.CurrentUnix();
            // Brings the last seen time up to now. The delta below still uses the real clock.
            if (context.ChallengeLastTimestamp < currentTimestamp) {
                context.ChallengeLastTimestamp = currentTimestamp;
            }
            long deltaTime = currentTimestamp - challengeStart;
            if (deltaTime > 0 && deltaTime < context.ProtoWeeklyChallengeEvent.challengeTimeSeconds - 3600)  {
                canShowMOTD = true;
            }
        }
        
        return canShowMOTD;
    }

    /// <summary>
    /// Registers every expression function under the name tuning expressions call, with the
    /// parameter names as a quoted list. Awake also calls this directly.
    /// </summary>
    [ProtoExpressionMethodTableSetup]
    private static void ProtoExpressionInit() {
        ProtoExpression.RegisterFunction("CanShowWeeklyChallengeIntroMOTD", "'eventId'", CanShowWeeklyChallengeIntroMOTD);
        ProtoExpression.RegisterFunction("IsWeeklyChallengeTournamentActive", "'eventId'", IsWeeklyChallengeTournamentActive);
        ProtoExpression.RegisterFunction("GetWeeklyChallengeTierAttained", "'eventId'", GetWeeklyChallengeTierAttained);
        ProtoExpression.RegisterFunction("IsWeeklyChallengeDisabled", "'eventId'", IsWeeklyChallengeDisabled);
        ProtoExpression.RegisterFunction("GetWeeklyChallengeInTimeRangeFromStart", "'eventId', 'startTimeOffset', 'endTimeOffset'", GetWeeklyChallengeInTimeRangeFromStart);
        ProtoExpression.RegisterFunction("GetTotalWinsForTier", "'eventId', 'tier'", GetTotalWinsForTier);
    }

    /// <summary>
    /// The same threshold formula as GetRewardThresholdFromSaveData, but for any supplied threshold
    /// entry and without caching or saving. It returns null for a missing context, an out-of-range
    /// engagement level or any tier at or below zero.
    /// </summary>
    public int[] CalculateArbitraryTierValues(ProtoWeeklyChallengeEventV2Threshold thresholdData) {
        if (wcContext == null) {
            return null;
        }

        if (wcContext.EngagementLvl < 0 || wcContext.EngagementLvl >= thresholdData.madMultipliers.Length) {
            return null;
        }

        // The tier count follows the supplied entry's multipliers.
        int numTiers = thresholdData.tierMultipliers.Length;
        int[] bases = new int[numTiers];
        
        // Clamps and normalizes the level exactly as the cached getter does, so both give the same
        // numbers for the same entry.
        float lvlPctAdd = (Mathf.Max(Mathf.Min(wcContext.ThresholdLvl, thresholdData.LvlPctAdd_MaxLvl), thresholdData.LvlPctAdd_MinLvl) -
                           thresholdData.LvlPctAdd_MinLvl);// -   now scaled from 0 to 1.0
        lvlPctAdd /= (thresholdData.LvlPctAdd_MaxLvl - thresholdData.LvlPctAdd_MinLvl);
        lvlPctAdd = thresholdData.LvlPctAdd_MinPct + lvlPctAdd * (thresholdData.LvlPctAdd_MaxPct - thresholdData.LvlPctAdd_MinPct);
        
        float prevProgressPercentAddBonus = thresholdData.prevProgressPercentMultiplier * (wcContext.PrevChallengeProgress - thresholdData.prevProgressPercentSubtract); 
        
        lvlPctAdd += prevProgressPercentAddBonus + 1.0f;
        
        // A setting of 0 falls back to a base of 400, as in the cached getter.
        int defaultTierBase = (int)SVProtoDatabase.GetSetting("WeeklyChallenge_DefaultTierBase");
        float thresholdBase = lvlPctAdd * thresholdData.tierBaseValue.EvaluateOrDefault(defaultTierBase == 0 ? 400 : defaultTierBase);
        // Always true here, because negative levels were rejected above.
        if (wcContext.EngagementLvl >= 0) {
            thresholdBase *= thresholdData.madMultipliers[wcContext.EngagementLvl];
        }
       
        // First-week players, whose history total is 0, get this fraction added to every tier.
        float wrrExtraMultiplier = (float)SVProtoDatabase.GetSetting("WRR_FirstWeekMultiplier");
        bool newWrrPlayer = wcContext.GetWeeklyHistory().TotalScore == 0 ? true : false;
        
        for (int i = 0; i < numTiers; ++i) {
            bases[i] = Mathf.RoundToInt(thresholdBase * thresholdData.tierMultipliers[i]);
            if (newWrrPlayer) {
                bases[i] = Mathf.RoundToInt(bases[i] + (bases[i] * wrrExtraMultiplier));
            }
            if (bases[i] <= 0) {
                return null;
            }
        }
        return bases;
    }

    /// <summary>
    /// Expression function mapping tier 0, 1 and 2 to the history's Bronze, Silver and Gold counts.
    /// Any other index, an empty id or a missing context gives 0.
    /// </summary>
    public static object GetTotalWinsForTier(ProtoExpressionEvalContext evalContext, object[] args) {
        ProtoExpression.CheckArgCount("GetWeeklyChallengeTierAttained", args, new[] { "eventId", "tier" });

        string eventId = (string)args[0];
        int tierIndex = (int)args[1];

        IEventTypeV2Context eventContext = EventV2Manager.GetEventContextStatic(eventId);
        if (string.IsNullOrEmpty(eventId)) {
            return 0;
        }

        int numWinsForTier = 0;
        if (eventContext != null && eventContext is EventContext) {
            var context = eventContext as EventContext;
            var weekly_history = context.GetWeeklyHistory();
            // Only three tiers are mapped. Other indices keep the default of 0.
            switch (tierIndex)
            {
            case 0:
                numWinsForTier = weekly_history.BronzeTier;
                break;
            case 1:
                numWinsForTier = weekly_history.SilverTier;
                break;
            case 2:
                numWinsForTier = weekly_history.GoldTier;
                break;
            default:
                break;
            }
        }
        return numWinsForTier;
    }

    /// <summary>
    /// Tournament state for one challenge context. It holds the reels, the lazily resolved
    /// leaderboard, the start time of the period the player last took part in, and failed payout
    /// records, and it schedules the tournament's local notifications.
    /// </summary>
    public class WeeklyChallengeTournamentContext {
        // Members & Properties
        private EventContext _parentContext;
        /// <summary>
        /// The first tournament config from the event proto. Id, reels and leaderboard id all come
        /// from it.
        /// </summary>
        private ProtoWeeklyChallengeTournament _tournamentData;
        /// <summary>
        /// One reel per configured buff reel. It stays null when the config lists none.
        /// </summary>
        public RewardReel[] Reels;
        private string _lastSeenLeague;
        /// <summary>
        /// Set while a payout is in progress, so a second CollectTournamentRewards call does
        /// nothing until the dialog finishes or fails.
        /// </summary>
        private bool _isRewarding;
        
        /// <summary>
        /// Saved with the blob. AssignLeaderboard sets it when it is empty.
        /// </summary>
        private string _leaderboardId;
        public  PeriodicLeaderboard _leaderboard;
        /// <summary>
        /// Set when a score is pushed to the leaderboard. TryScheduleNotifications only reschedules
        /// when it is set.
        /// </summary>
        private bool _scoreIsDirty = false;
        /// <summary>
        /// Makes CheckInitialize push the points at least once per session even when the
        /// leaderboard already shows the same score.
        /// </summary>
        private bool _hasSetScoreThisSession = false;

        /// <summary>
        /// Notification ids. ScheduleNotifications removes all five before adding any, so each
        /// schedule replaces the previous set.
        /// </summary>
        private const string kNotifStart = "WRRT_Start";
        private const string kNotifAlmostEnd = "WRRT_Almost_Over";
        private const string kNotifCollect = "WRRT_Collect";
        private const string kNotifLostRank = "WRRT_LostRank";
        private const string kNotifFreeBoost = "WRRT_Free_Boost";
        /// <summary>
        /// Lost-rank notifications are only set for ranks 0–2 from GetCurrentRank.
        /// </summary>
        private const int kMaxRanksToNotify = 3;
        /// <summary>
        /// The almost-over notification fires this many hours, 86400 s, before the period ends.
        /// </summary>
        private const int kHoursUntilOver = 24;
        private const int kLostRankMinSeconds = 2 * 3600; // 7200 seconds = 2 hours
        /// <summary>
        /// The free-boost reminder fires this many seconds after scheduling.
        /// </summary>
        private const int kFreeBoostCooldown = 600; // 600s = 10 min

        /// <summary>
        /// Blocks overlapping final-score requests in GetFinalScores. The request callback clears
        /// it.
        /// </summary>
        private bool _gettingFinalScores;
        /// <summary>
        /// Static event raised after each collection attempt with the tournament id and the rolled
        /// rewards, or null when nothing was rolled.
        /// </summary>
        public static event Action<string, List<BaseReward>> OnTournamentCollectionComplete;

        private void RaiseTournamentCollectionComplete(List<BaseReward> rollRewards = null) {
            if (OnTournamentCollectionComplete != null) {
                OnTournamentCollectionComplete(Id, rollRewards);
            }
        }

        /// <summary>
        /// Reels are built immediately. The leaderboard is only resolved when Leaderboard is first
        /// read.
        /// </summary>
        public WeeklyChallengeTournamentContext(EventContext parentContext, ProtoWeeklyChallengeTournament tournamentData) {
            _parentContext = parentContext;
            _tournamentData = tournamentData;
            InitializeReels();
        }

        public PeriodicLeaderboard Leaderboard {
            get {

                // The leaderboard is resolved once the leaderboard manager is ready. A failed
                // attempt is logged and tried again on the next read, and a successful one also
                // schedules notifications.
                if (_leaderboard == null && LeaderboardManager.Instance != null && LeaderboardManager.Instance.IsInitialized) {
                    var success = InitializeLeaderboard();
                    if (!success) {
                        SVDebugLog.SplunkLog("Cannot find the leaderboard for Tournament " + Id, string.Empty, string.Empty);
                    }
                }

                return _leaderboard;
            }
        }

        // Saved Members
        private const string kReelsSaveKey = "r";
        /// <summary>
        /// Short blob keys. The failed-grant records reuse the start, rank and league keys inside
        /// each record.
        /// </summary>
        private const string kLastStartTimeKey = "t";
        private const string kLastRankKey = "lr";
        private const string kLastLeagueKey = "ll";
        private const string kLeaderboardKey = "lb";
        private const string kFailedHistory = "f";
        /// <summary>
        /// Limit used when choosing which failed payout records to write.
        /// </summary>
        private const int kMaxFailHistory = 3;
        
        /// <summary>
        /// Start time of the period the player last took part in. A value of -1 or 0 means not yet
        /// set, and first-time setup in CheckInitialize and InitializeLeaderboard depends on that.
        /// </summary>
        private long _lastStartTimestamp = -1;
        /// <summary>
        /// Rank and league are captured on each save while active, so a failed payout can record
        /// where the player stood.
        /// </summary>
        private int _lastSeenRank = -1;
        private List<FailedGrantData> _failedGrantHistory = new List<FailedGrantData>();

        // Properties

        public string Id {
            // An empty string without tournament data, which also affects the tuning key built in
            // GetFirstStartTimestamp.
            get { return _tournamentData != null ? _tournamentData.id : string.Empty; }
        }

        public bool CanSurfaceFeature {
            // Reading Leaderboard here may trigger its lazy setup.
            get { return Leaderboard != null && Leaderboard.IsUnlocked; }
        }

        public bool IsActive {
            get {
                // Active needs a ready, unlocked leaderboard and a recorded start before the next
                // period's start. Once the leaderboard moves past that start, this turns false
                // until a payout moves the start forward.
                return Leaderboard != null && Leaderboard.IsActive && Leaderboard.IsInitialized && Leaderboard.IsUnlocked && _lastStartTimestamp > 0 && _lastStartTimestamp < this.NextTournamentStartTimestamp;
            }
        }

        /// <summary>
        /// Reports whether a finished period still has to be paid out. It returns false with no
        /// leaderboard or no recorded start.
        /// </summary>
        public bool NeedsPayout {
            get {
                if (Leaderboard == null || _lastStartTimestamp <= 0) {
                    return false;
                }
                
                // If the leaderboard has changed.
                if (_lastStartTimestamp < Leaderboard.StartTimestamp) {
                    // The leaderboard has moved on to a later period than the one the player took
                    // part in.
                    return true;
                }

                // If we're on the right leaderboard but it's over and we've caught up to it.
                return _lastStartTimestamp < Leaderboard.EndTimestamp && _parentContext.ChallengeLastTimestamp > Leaderboard.EndTimestamp;
            }
        }

        /// <summary>
        /// Before any start is recorded, the first start comes from tuning. After that it is the
        /// later of the leaderboard's next start and the recorded start, or 0 with no leaderboard.
        /// </summary>
        public long NextTournamentStartTimestamp {

            get {
                if (_lastStartTimestamp <= 0) {
                    return GetFirstStartTimestamp();
                }

                return Leaderboard != null ? Math.Max(Leaderboard.NextStartTimestamp, _lastStartTimestamp) : 0;
            }
        }

        /// <summary>
        /// Returns 0 with no leaderboard.
        /// </summary>
        public long TournamentEndTimestamp {
            get { return Leaderboard != null ? Leaderboard.EndTimestamp : 0; }
        }

        public int CurrentRank {
            // Assumes the leaderboard exists. The argument and ranking come from the leaderboard
            // class.
            get { return Leaderboard.GetCurrentRank(true); }
        }

        public int CurrentScore {
            get { return Leaderboard.GetPlayerScore(false); }
            set {
                // Scores are only pushed while active. Otherwise an error is logged and nothing
                // changes.
                if( IsActive && Leaderboard != null ) {
                    Leaderboard.SetPlayerScore(value);
                    _scoreIsDirty = true;
                }else{
                    SVDebugLog.SplunkLogError("WeeklyChallengeEventV2Manager CurrentScore Set failed: IsActive=false OR Leaderboard=null", string.Empty, string.Empty);
                }
            }
        }

        public void TryScheduleNotifications() {
            // Reschedules only after a score has been pushed, since rank-based notifications
            // depend on it.
            if (_scoreIsDirty)
                ScheduleNotifications();
        }

        /// <summary>
        /// On first use, takes the current period's start and pushes points when a period is
        /// running; otherwise it waits for the next start. Later calls push points while active if
        /// none were pushed this session or the leaderboard score differs.
        /// </summary>
        public void CheckInitialize() {
            if (_lastStartTimestamp <= 0) {
                // Initialize to the start of the tournament in case we don't have a saved time
                if (Leaderboard.IsActive) {
                    // Joining mid-period counts the player's current challenge points as their
                    // tournament score.
                    _lastStartTimestamp = Leaderboard.StartTimestamp;
                    CurrentScore = _parentContext.getCurrentEventPoints();
                } else {
                    _lastStartTimestamp = Leaderboard.NextStartTimestamp;
                }
            } else if (Leaderboard.IsActive) {
                if (!_hasSetScoreThisSession || CurrentScore != _parentContext.getCurrentEventPoints()) {
                    CurrentScore = _parentContext.getCurrentEventPoints();
                    _hasSetScoreThisSession = true;
                }
            }
        }

        public long GetFirstStartTimestamp() {
            // The first start is a tuning timestamp keyed by the tournament id plus "_active".
            return TuningManager.Instance.GetTuningTimestamp(this.Id + "_active");
        }

        public void ScheduleNotifications() {
            LocalNotificationManager.Instance.RemoveLocalNotification(kNotifAlmostEnd);
            LocalNotificationManager.Instance.RemoveLocalNotification(kNotifStart);
            LocalNotificationManager.Instance.RemoveLocalNotification(kNotifCollect);
            LocalNotificationManager.Instance.RemoveLocalNotification(kNotifLostRank);
            LocalNotificationManager.Instance.RemoveLocalNotification(kNotifFreeBoost);

            // Old notifications are always cleared first, so a locked or missing leaderboard ends
            // with none scheduled.
            if (Leaderboard == null || !Leaderboard.IsUnlocked) {
                return;
            }

            string localized;
            LocalNotif localNotif;

            // While active, a collect notification is set at the period's end time.
            if (IsActive) {
                // ScheduleEndNotification
                localized = ZLoc.T("App", kNotifCollect);
                localNotif = new LocalNotif(kNotifCollect, 2, localized, Leaderboard.EndTimestamp, "timer_reward", "weekly_challenge_tournament", null, null, null);
                LocalNotificationManager.Instance.SetLocalNotification(localNotif);
                
                
                // ScheduleLostRankSoonNotification
                
                // Only for Faux Leaderboards
                if (Leaderboard is FauxLeaderboard) {
                    // Only simulated leaderboards can estimate when someone will pass the player,
                    // so the lost-rank notification depends on that estimate.
                    int currentRank = Leaderboard.GetCurrentRank(true);
                    if (currentRank < kMaxRanksToNotify) {
                        var members = Leaderboard.GetMembers(false);

                        BaseLeaderboardMember nextHighestRankedMember = null;
                        // Uses the member at list position currentRank + 1, if the list has one.
                        if (currentRank + 1 < members.Count) {
                            nextHighestRankedMember = members[currentRank + 1];
                        }

                        if (nextHighestRankedMember != null) {
                            long approxTimestampForNextRank = (Leaderboard as FauxLeaderboard).GetApproximateTimestampForNextPass();
                          
                          
                            // A non-positive estimate means no pass is expected, so nothing is
                            // scheduled.
                            if (approxTimestampForNextRank > 0) {
                                // Localization keys are 1-based, so rank 0 uses "Place_1".
                                string rankLoc = ZLoc.T2("Dialogs", "Place_" + (currentRank + 1).ToStringInvariant());
                                localized = ZLoc.T2("App", kNotifLostRank, "name", nextHighestRankedMember.GetDisplayName(), "rank", rankLoc);
                                localNotif = new LocalNotif(kNotifLostRank, 2, localized, (long)approxTimestampForNextRank, "feature_reminder", "weekly_challenge_tournament", null, null, null);
                                LocalNotificationManager.Instance.SetLocalNotification(localNotif);
                            }
                        }
                    }
                }
            }
            
            // Tournament Start Notification
            localized = ZLoc.T("App", kNotifStart);
            // The start notification is always set for the next tournament start, whether active
            // or not.
            localNotif = new LocalNotif(kNotifStart, 2, localized, NextTournamentStartTimestamp, "timer_feature_ready", "weekly_challenge_tournament", null, null, null);
            LocalNotificationManager.Instance.SetLocalNotification(localNotif);

            //There is a tournament in progress
            if (_lastStartTimestamp > 0) {
                // Example: an end at 1,000,000 schedules for 913,600. If the period is not active
                // or that moment has passed, the next period's end minus 86400 is used instead.
                long notifCollectTimeStart = Leaderboard.EndTimestamp - (kHoursUntilOver * 3600);
                if (!IsActive || _parentContext.ChallengeLastTimestamp >= notifCollectTimeStart)
                    notifCollectTimeStart = Leaderboard.NextEndTimestamp - (kHoursUntilOver * 3600);

                localized = ZLoc.T2("App", kNotifAlmostEnd, new object[] { "hours", kHoursUntilOver });
                localNotif = new LocalNotif(kNotifAlmostEnd, 2, localized, notifCollectTimeStart, "timer_expiring", "weekly_challenge_tournament", null, null, null);
                LocalNotificationManager.Instance.SetLocalNotification(localNotif);
            }

            // Free Slot Machine Notification
            if (HasFreeSpin()) {
                // The free-boost reminder is set 600 s after now, not at a reel-specific time.
                var timestamp = SVTime.CurrentUnix() + kFreeBoostCooldown;

                localized = ZLoc.T("App", kNotifFreeBoost);
                localNotif = new LocalNotif(kNotifFreeBoost, 2, localized, timestamp, "feature_reminder", "weekly_challenge_tournament", null, null, null);
                LocalNotificationManager.Instance.SetLocalNotification(localNotif);

            }
        }

        /// <summary>
        /// True only while active and when some reel has a free spin or a spin price of 0.
        /// </summary>
        public bool HasFreeSpin() {
            if (IsActive) {
                foreach (var reel in Reels) {
                    if (reel.HasFreeSpin() || reel.GetSpinPurchasePrice() == 0) {
                        return true;
                    }
                }
            }

            return false;
        }
           
        // Private functions
        /// <summary>
        /// Creates or assigns the leaderboard for a given Tournament context.
        /// </summary>
        private bool InitializeLeaderboard() {
            // Returns false while the leaderboard manager does not exist, so the Leaderboard
            // getter tries again later.
            if (LeaderboardManager.Instance == null) {
                return false;
            }

            // With no saved id, the id is taken from the tournament config.
            if (string.IsNullOrEmpty(_leaderboardId)) {
                AssignLeaderboard();
            }

            _leaderboard = LeaderboardManager.Instance.GetLeaderboardById(_leaderboardId) as PeriodicLeaderboard;

            if (_leaderboard == null) {
                return false;
            }

            // _leaderboard is already set at this point, so reading Leaderboard here returns it
            // without re-entering this method. First-time setup records a start and pushes points
            // if a period is running.
            if (_lastStartTimestamp <= 0) {
                SetNewLastStartTimestamp();
                if (Leaderboard.IsActive) {
                    CurrentScore = _parentContext.getCurrentEventPoints();
                }
            }
            
            // Called on every successful setup, so notifications match the newly resolved
            // leaderboard.
            ScheduleNotifications();
            return true;
        }

        public void AssignLeaderboard() {
            // Uses the real leaderboard id from the config. A save and a fresh lookup happen only
            // when the id changes.
            string newLeaderboardId = _tournamentData.realLeaderboardId;
            if (newLeaderboardId != _leaderboardId) {
                _leaderboardId = newLeaderboardId;
                SVGameManager.RequestSaveUserBlob();
                _leaderboard = LeaderboardManager.Instance.GetLeaderboardById(_leaderboardId) as PeriodicLeaderboard;
            }
            // Called whether or not the id changed.
            LeaderboardManager.Instance.UpdateLeaguesEnabled();
        }

        private void InitializeReels() {
            // Reels stay null when no buff reels are configured. Code that loops over them must
            // allow for that.
            if (_tournamentData.tournamentBuffReels != null && _tournamentData.tournamentBuffReels.Length > 0) {
                Reels = new RewardReel[_tournamentData.tournamentBuffReels.Length];
                for (int i = 0; i < Reels.Length; ++i) {
                    Reels[i] = new RewardReel(_tournamentData.tournamentBuffReels[i]);
                }
            }
        }

        /// <summary>
        /// Expires every reel, then requests a save so the expired reel state is kept.
        /// </summary>
        public void ExpireReels() {
            if (Reels != null && Reels.Length > 0) {
                for (int i = 0; i < Reels.Length; ++i) {
                    Reels[i].ExpireReel();
                }
            }

            SVGameManager.RequestSaveUserBlob();
        }

        /// <summary>
        /// Collects the boost shown by each reel's current reward, then at most one active boost
        /// that is eligible for sale. Nothing is returned when Reels is null.
        /// </summary>
        public List<string> GetPlayerBoostIds() { 
            var boosts = new List<string>();
            if (Reels != null) {
                foreach (var reel in Reels) {
                    var currentReward = reel.GetCurrentViewableRewardData();
                    if (currentReward != null) {
                        var boostReward = currentReward as BoostReward;
                        if (boostReward != null) {
                            boosts.Add(boostReward.ItemId);
                        }
                    }
                }

                foreach (var boost in BoostManager.Instance.ActiveBoosts) {
                    if (ItemManager.Instance.IsItemEligibleForSale(boost.Data)) {
                        boosts.Add(boost.id);
                        // Stops after the first eligible active boost, so at most one is added.
                        break;
                    }
                }
            }

            return boosts;
        }

        /// <summary>
        /// Returns the id with the highest multiplier, or null for no ids. The named market boost
        /// replaces whatever came before it, but a later id with a higher multiplier can still win.
        /// Example: a×3, market×2, b×4 ends on b.
        /// </summary>
        public string GetPlayerTopBoostId() {
            string topBoostId = null;
            int topBoostMultiplier = 0;
            foreach (string id in GetPlayerBoostIds()) {
                var boostMultiplier = BoostReward.GetBoostMultiplier(id);
                if (topBoostId == null || boostMultiplier > topBoostMultiplier || id == "WRRPoints_x2_boost_Market") {
                    topBoostId = id;
                    topBoostMultiplier = boostMultiplier;
                }
            }

            return topBoostId;
        }

        /// <summary>
        /// Outside the active state, the rewarding-time check is skipped. In the active state
        /// before rewarding time it returns false. It is true only when the tournament needs a
        /// payout and a real leaderboard reports that it needs final scores.
        /// </summary>
        public bool NeedFinalScores()
        {
            WeeklyChallengeEventV2Manager manager = _parentContext.manager as WeeklyChallengeEventV2Manager; 
            if(null != manager ){

                var state = manager.GetState();

                if(state != null ){

                    WeeklyChallengeEventV2ActiveState activeState = state as WeeklyChallengeEventV2ActiveState;

                    if( activeState != null ){
                        // Still inside the challenge period, so no final scores are needed yet.
                        if (!activeState.IsTimeForRewarding()) {
                            return false;
                        }
                    }else{
                        SVDebugLog.SplunkLogError("WeeklyChallengeEventV2Manager.NeedFinalScores activeState=null !", string.Empty, string.Empty);
                    }

                }else{
                    SVDebugLog.SplunkLogError("WeeklyChallengeEventV2Manager.NeedFinalScores state=null !", string.Empty, string.Empty);
                }
            }else{
                SVDebugLog.SplunkLogError("WeeklyChallengeEventV2Manager.NeedFinalScores WeeklyChallengeEventV2Manager=null !", string.Empty, string.Empty);
            }


            // Simulated leaderboards are not RealLeaderboard, so they never need final scores
            // here.
            if (_parentContext.Tournament != null && _parentContext.Tournament.Leaderboard != null && _parentContext.Tournament.NeedsPayout ) {
                RealLeaderboard realLb = _parentContext.Tournament.Leaderboard as RealLeaderboard;
                if( realLb != null )
                    if (realLb.NeedFinalScores()) {
                        return true;
                    }
            }else{
                if( _parentContext == null )
                    SVDebugLog.SplunkLogError("WeeklyChallengeEventV2Manager.NeedFinalScores _parentContext=null !", string.Empty, string.Empty);
                else if(_parentContext.Tournament == null )
                    SVDebugLog.SplunkLogError("WeeklyChallengeEventV2Manager.NeedFinalScores _parentContext_Tournament=null !", string.Empty, string.Empty);
                else if(_parentContext.Tournament.NeedsPayout == false )
                    SVDebugLog.SplunkLogError("WeeklyChallengeEventV2Manager.NeedFinalScores _parentContext_Tournament_NeedsPayout=false !", string.Empty, string.Empty);

            }
            return false;
        }

        public void GetFinalScores()
        {
            // Requests final scores once at a time. The flag clears in the callback whether or not
            // the request succeeded.
            if( NeedFinalScores() && !_gettingFinalScores ){                
                _gettingFinalScores = true;
                RealLeaderboard realLb = _parentContext.Tournament.Leaderboard as RealLeaderboard;
                if( realLb != null )
                    realLb.GetFinalScores((bool success) =>
                    {
                        _gettingFinalScores = false;
                    });//try to get invariably the final results          
            }
        }

        public bool ShouldPromptOnlineCollect() {
            // Same condition as NeedFinalScores.
            return NeedFinalScores();
        }

        public void PromptOnlineCollect() {
            if (ShouldPromptOnlineCollect()) {                
                // Shows a two-second info toast.
                ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "WeeklyChallenge_GEM_Info_Tournament_OnlineCollect"), 2f);
            }
        }

        /// <summary>
        /// Pays out the period starting at _lastStartTimestamp. With a snapshot, a reward dialog is
        /// queued and it finishes the payout. Without one, the failure is recorded, the start moves
        /// forward, a save is requested and completion is raised with no rewards.
        /// </summary>
        public void CollectTournamentRewards() {
            if (!_isRewarding) {
                _isRewarding = true;
                // The snapshot is looked up by the recorded start, so this must run before
                // SetNewLastStartTimestamp moves it.
                var historicalData = Leaderboard.GetLeaderboardSnapshotFromTimestamp(_lastStartTimestamp);
                if (historicalData != null) {
                    SVDialog rewardDialogPrefab = SVUIManager.Instance.GetCustomDialogPrefab("WPC_Leaderboard_Reward");
                    SVUIManager.Instance.QueueDialog(rewardDialogPrefab, new Action<GameObject, object>(InitializeRewardDialog), historicalData);
                } else {
                    SVDebugLog.SplunkLogSampled("WeeklyChallengeTournament.CollectTournamentRewards data not found for timestamp " + _lastStartTimestamp, string.Empty, string.Empty);
                    // Records the start, last rank and last league captured on save, so the missed
                    // payout stays identified.
                    FailedGrantData grantData = new FailedGrantData();
                    grantData.StartTimestamp = _lastStartTimestamp;
                    grantData.LastRank = _lastSeenRank;
                    grantData.LastLeague = _lastSeenLeague;
                    _failedGrantHistory.Add(grantData);

                    // Moving the start forward ends NeedsPayout for that period, so the same
                    // collection is not tried again.
                    SetNewLastStartTimestamp();
                    _isRewarding = false;
                    SVGameManager.RequestSaveUserBlob();
                    RaiseTournamentCollectionComplete();
                }
            }
        }

        /// <summary>
        /// Sets up the tournament reward dialog from the snapshot passed as data. The confirm
        /// callback does the real grant, and its finally block always clears _isRewarding and
        /// raises completion.
        /// </summary>
        private void InitializeRewardDialog(GameObject dialog, object data) {
            var historicalData = data as PeriodicLeaderboard.LeaderboardSnapshot;
            var dialogModel = dialog.GetComponent<WCTournament_RewardViewModel>();
            if (dialogModel != null) {
                dialogModel.Initialize(null, _parentContext, historicalData);
            }

            // Peeks at the loot for display. The actual rewards are rolled separately on confirm,
            // so what is granted can differ from what is shown.
            var items = LootTableManager.Instance.PeekDoobers(historicalData.RewardLootTableId);
            string title = ZLoc.T2("Dialogs", "WeeklyChallenge_CollectDialog_Title");
            // The snapshot rank is 0-based, so it is shifted by one for the place key.
            string place = ZLoc.T2("Dialogs", "Place_" + (historicalData.Player.Rank + 1).ToStringInvariant());
            string subtitle = ZLoc.T2("Dialogs", "WeeklyChallenge_CollectDialog_Subtitle", "place", place);
            // Warns in the dialog when confirming will remove temporary animals.
            bool withDeleteWarning = AnyTemporaryAnimalsToExpire();
            var playerRank = historicalData.Player.Rank;
            var _collectDialog = dialog.GetComponent<FarmSceneCollectDialog>();
            _collectDialog.Setup(items, title, subtitle, withDeleteWarning, () => {
                _isRewarding = false;
                List<BaseReward> rollRewards = null;
                try {
                    // Temporary animals are harvested and removed before the rewards are granted.
                    ExpireAllTemporaryAnimals();
                    if (LootTableManager.Instance != null) {
                        // The rewards are rolled from the same loot table that was peeked above.
                        rollRewards = LootTableManager.Instance.RollRewards(historicalData.RewardLootTableId, null);
                        foreach (BaseReward item in rollRewards) {
                            // Only grantable rewards are tracked and granted. Other reward types
                            // are skipped.
                            if (item is IGrantableReward) {
                                StatManager.Instance.TrackCount("hud_clicks", "dialog", "wrr_lb_collect", playerRank.ToStringInvariant(), item.ItemId, item.Quantity);
                                StatManager.Instance.TrackCount("game_actions", "wpc_leaderboard", "collect_reward", item.ItemId, item.Quantity);
                                // When the item is a hero, the HeroReward is first removed, then
                                // granted below.
                                ProtoHero hero = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(item.ItemId);
                                if(hero != null){
                                    (item as HeroReward).Remove();
                                }
                                if  ((item as IGrantableReward).Grant()) {
                                    if (hero != null && hero.isGranted) {
                                        // LimitedTimeHero behavior
                                        long duration = -1;
                                        if (hero.limitedTimeDuration != null) {  
                                            // A missing duration or one that evaluates to -1 stays
                                            // -1.
                                            duration = hero.limitedTimeDuration.EvaluateOrDefault(-1);
                                        }
                                        // -1 is passed unchanged. Any other duration becomes an
                                        // absolute expiry time, for example now 1000 plus 3600
                                        // gives 4600.
                                        HeroManager.Instance.SpawnAndIntroduceLocalHero( hero.id, duration == -1 ? duration : SVTime.CurrentUnix() + duration);
                                    }
                                }
                            }
                        }
                        
                        // Adds the finished period's rank and league to the weekly history.
                        WeeklyChallengeEventV2ScoreHistory weeklyHistory = _parentContext.GetWeeklyHistory();
                        if (weeklyHistory != null) {
                            weeklyHistory.AddTournamentHistory(historicalData.Player.Rank, historicalData.LeagueId);
                        }

                        // The start moves forward only after a successful grant, so an exception
                        // before this point leaves the period still owing a payout.
                        SetNewLastStartTimestamp();
                        SVGameManager.RequestSaveUserBlob();                       
                    }
                }
                catch (Exception) {
                    // Making a silent fail here, because throwing exceptions that get caught by
                    // the native code getting called is REALLY bad
                }
                finally {
                    // Always runs, so the dialog can never leave the context stuck in rewarding.
                    _isRewarding = false;
                    RaiseTournamentCollectionComplete(rollRewards);
                }
            }, dialogModel.GetRewardDelay());
        }

        /// <summary>
        /// If the last seen challenge time is ahead of the device clock, the next start is taken
        /// from the last seen time, so a clock set back cannot reopen an earlier period.
        /// </summary>
        private void SetNewLastStartTimestamp() {
            // We've finished playing at least one round of this tournament, so set the last seen start time
            // to the next lowest start time based on the current timestamp.
            if (_parentContext.ChallengeLastTimestamp > SVTime.CurrentUnix()) {
                _lastStartTimestamp = Leaderboard.GetPeriodicNextStartTimeForTimestamp(_parentContext.ChallengeLastTimestamp);
            } else if (Leaderboard.IsActive) {
                // With the clock in order, a running period's start is used, otherwise the next
                // start.
                _lastStartTimestamp = Leaderboard.StartTimestamp;
            } else {
                _lastStartTimestamp = Leaderboard.NextStartTimestamp;
            }
        }        

        // Blob data management
        public BlobSaveDictionary GetBlobDataToSave() {
            // Rank and league are refreshed only while active, so after the period ends the last
            // values captured during it are saved.
            BlobSaveDictionary saveData = new BlobSaveDictionary();
            if (IsActive && Leaderboard != null) {
                _lastSeenRank = Leaderboard.GetCurrentRank(true);
                _lastSeenLeague = Leaderboard.CurrentLeague != null ? Leaderboard.CurrentLeague.id : string.Empty; 
            }
            saveData.Add(kLastStartTimeKey, _lastStartTimestamp);
            saveData.Add(kLastRankKey, _lastSeenRank);
            saveData.Add(kLastLeagueKey, _lastSeenLeague);
            saveData.Add(kLeaderboardKey, _leaderboardId);           

            if (_failedGrantHistory.Count > 0) {
                var failData = new BlobSaveList();
                // Writes from index max(Count - kMaxFailHistory - 1, 0) to the end. For example,
                // six records write indices 2 to 5.
                for (int i = Mathf.Max(_failedGrantHistory.Count - kMaxFailHistory - 1, 0); i < _failedGrantHistory.Count; ++i) {
                    var record = _failedGrantHistory[i];
                    BlobSaveDictionary recordSave = new BlobSaveDictionary();
                    recordSave.Add(kLastStartTimeKey, record.StartTimestamp);
                    recordSave.Add(kLastRankKey, record.LastRank);
                    recordSave.Add(kLastLeagueKey, record.LastLeague);
                    failData.Add(recordSave);
                }
                saveData.Add(kFailedHistory, failData);
            }
            // Save Reel data
            if (Reels != null && Reels.Length > 0) {
                // One entry per reel in reel order. Restoring matches them up by position.
                var reelData = new BlobSaveList();
                for (int i = 0; i < Reels.Length; ++i) {
                    reelData.Add(Reels[i].GetBlobDataToSave());
                }
                saveData.Add(kReelsSaveKey, reelData);
            }
            return saveData;
        }

        public void RestoreFromBlobData(Dictionary<string, object> membersAndValues) {
            // Missing values default to -1 or empty, which later read as no recorded start, rank,
            // league or leaderboard id.
            _lastStartTimestamp = membersAndValues.GetOrDefault(kLastStartTimeKey, -1L);
            _lastSeenRank = membersAndValues.GetOrDefault(kLastRankKey, -1);
            _lastSeenLeague = membersAndValues.GetOrDefault(kLastLeagueKey, string.Empty);
            _leaderboardId = membersAndValues.GetOrDefault(kLeaderboardKey, string.Empty);

            var reelData = membersAndValues.GetList<Dictionary<string, object>>(kReelsSaveKey);
            if (reelData != null) {
                // Restores pairwise up to the shorter of the live reels and the saved entries, so
                // extra entries on either side are ignored.
                for (int i = 0; i < Reels.Length && i < reelData.Count; ++i) {
                    Reels[i].RestoreFromBlobData(reelData[i]);
                }
            }

            var failData = membersAndValues.GetList<Dictionary<string, object>>(kFailedHistory);
            if (failData != null) {
                // Saved records are appended to any records already in memory.
                for (int i = 0; i < failData.Count; ++i) {
                    var record = failData[i];
                    if (record != null) {
                        FailedGrantData grantData = new FailedGrantData();
                        grantData.StartTimestamp = record.GetOrDefault(kLastStartTimeKey, -1L);
                        grantData.LastRank = record.GetOrDefault(kLastRankKey, -1);
                        grantData.LastLeague = record.GetOrDefault(kLastLeagueKey, string.Empty);
                        _failedGrantHistory.Add(grantData);
                    }
                }
            }
        }

        /// <summary>
        /// Collects, across every mill prototype's world entities, those whose expiry behavior says
        /// they are ready to expire.
        /// </summary>
        private List<GameObject> GetAllTemporaryAnimalsToExpire() {
            var tempAnimals = new List<GameObject>();

            var protoMills = SVProtoDatabase.GetDataByType<ProtoMill>();
            foreach (var prototype in protoMills.Values) {
                HashSet<GameObject> mills = SVEntitiesManager.GetWorldEntitiesByGroupName(prototype.groupName);
                foreach (var mill in mills) {
                    if (null == mill) {
                        continue;
                    }

                    var expTimer = mill.GetComponent<ExpiresInBehavior>();
                    if (null == expTimer) {
                        continue;
                    }

					// Entities without the expiry component, or not yet due, are left alone.
					if (expTimer.IsReadyToExpire()) {
						tempAnimals.Add(mill);
					}
                }
            }

            return tempAnimals;
        }

        public bool AnyTemporaryAnimalsToExpire() {
            // Builds the full list only to check whether it is empty.
            return GetAllTemporaryAnimalsToExpire().Count > 0;
        }

        private void ExpireAllTemporaryAnimals() {
            var tempAnimals = GetAllTemporaryAnimalsToExpire();
            // Goes through the list in reverse order. Each entry is harvested, logged and
            // destroyed.
            for (int i = tempAnimals.Count - 1; i >= 0; --i) {
                var animalObj = tempAnimals[i];
                MillStage millStage = animalObj.GetComponent<MillStage>();
                if (null != millStage) {
                    // Any loot is harvested without showing it, before the object is destroyed.
                    millStage.SilentlyHarvestAsMuchLootAsPossible();
                }
                SVDebugLog.SplunkLogDynamicSampled("Expiring mill object from ExpiresInBehavior", "EntityRemoval",
                    millStage != null ? millStage.ProtoId : "null mill stage, " + animalObj.name, SVDebugLog.SplunkSampleId.ItemRemovedFromBoard);
                // Unity's Object.Destroy removes the object at the end of the current frame, not
                // immediately.
                UnityEngine.Object.Destroy(animalObj);
            }
        }
    }
}
