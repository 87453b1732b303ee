/*
 * Runs leaderboard events whose play is split into timed stages, each backed by a leaderboard
 * proto. Awake builds the state machine and its shared EventContext. Initialize copies the event
 * proto into that context and resolves one leaderboard per stage, OnEntitiesLoaded starts the
 * machine, and the machine's states drive the stages through the triggers below. The context's
 * stage index and active-for-me flag, plus the current state's type name, go into the user blob
 * and are restored from it. Static functions registered with ProtoExpression let data-driven
 * expressions query stages by event id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LeaderboardEventV2Manager : EventTypeV2Manager
{
    /// <summary>
    /// Transition table in SetUpMachine: NotStarted goes to ActiveForAll, then StartEvent leads to
    /// CoolDown. CoolDown, Ready, Active and Reward loop once per stage through ReadyToStart,
    /// StartLeaderboard, RewardLeaderboard and EndLeaderboard back to CoolDown. EndEvent leads
    /// toward End, and Reset returns every state to NotStarted.
    /// </summary>
    public enum Trigger
    {
        ActivateForAll,
        StartEvent,
        ReadyToStart,
        StartLeaderboard,
        RewardLeaderboard,
        EndLeaderboard,
        EndEvent,
        Reset
    }
    /// <summary>
    /// Created in SetUpMachine during Awake; the null checks in the accessors cover calls made
    /// before that.
    /// </summary>
    Solid.State.SolidMachine<Trigger> _machine;
    private TimedOrderboard _orderboard;

    public override IEventTypeV2Context Context { get; protected set; }

    public string OrderboardId { get; protected set; }

    /// <summary>
    /// Looked up lazily once Initialize has set OrderboardId. The result is cached only when it is
    /// a TimedOrderboard; otherwise the lookup repeats on the next read.
    /// </summary>
    public TimedOrderboard Orderboard
    {
        get
        {
            if (_orderboard == null && OrderboardId.IsNotNullOrEmpty())
            {
                _orderboard = OrderboardManager.Instance.GetOrderboard(OrderboardId) as TimedOrderboard;
            }

            return _orderboard;
        }
    }

    public EventContext GetContext()
    {
        return Context as EventContext;
    }

    /// <summary>
    /// Null before Awake or when the current state does not derive from EventV2StateBase.
    /// </summary>
    public override EventV2StateBase GetState()
    {
        if (_machine == null)
        {
            return null;
        }
        var state = _machine.CurrentState as EventV2StateBase;
        return state;
    }

    /// <summary>
    /// Returns the short type name of the current state, e.g. LeaderboardEventV2ActiveState; the
    /// blob stores the namespace-qualified form from ToString instead.
    /// </summary>
    public override string GetStateName()
    {
        if (_machine == null || _machine.CurrentState == null)
        {
            return string.Empty;
        }
        return _machine.CurrentState.GetType().Name;
    }

    public override void Awake()
    {
        // Handlers added here are removed in OnDestroy. The machine must exist before Initialize,
        // because Initialize reads the context the machine setup creates.
        SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
        SVQuestManager.RewardGrant += HandleRewardGrant;

        SetUpMachine();
        ProtoExpressionInit();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
        SVQuestManager.RewardGrant -= HandleRewardGrant;

        if (_machine != null)
        {
            _machine.Stop();
        }
    }

    public void OnEntitiesLoaded()
    {
        // Nothing starts in visit mode, so the event neither advances nor reports a session while
        // another player's game is shown.
        if (SVGameManager.VisitMode)
        {
            return;
        }
        if (_machine != null)
        {
            _machine.Start();
        }
        // Reports whatever state the machine is in after starting, which may be a state restored
        // from the blob.
        EventV2Manager.Instance.RaiseEventSessionStart(Context, _machine.CurrentState as EventV2StateBase);
    }

    /// <summary>
    /// Runs for every quest reward grant, with no filter on the quest; the bonus quest manager
    /// receives the quest and decides what to reset. Does nothing while there is no context or no
    /// bonus quest manager.
    /// </summary>
    public void HandleRewardGrant(ProtoQuest quest, ProtoQuestReward[] rewards)
    {
        EventContext context = GetContext();
        if (context == null)
        {
            return;
        }

        if (context.BonusQuestManager == null)
        {
            return;
        }
        context.BonusQuestManager.ResetBonusQuest(quest);
    }

    public override void Initialize(ProtoEventV2 protoData)
    {
        base.Initialize(protoData);

        EventContext EVContext = GetContext();

        if (EVContext == null)
        {
            return;
        }

        EVContext.ID = protoData.id;

        EVContext.ProtoEventV2 = protoData;

        // A timestamp expression that yields nothing leaves 0.
        EVContext.StartTimestamp = protoData.startTimestamp.EvaluateOrDefault(0L);
        EVContext.EndTimestamp = protoData.endTimestamp.EvaluateOrDefault(0L);
        EVContext.Requirements = protoData.requirements;
        EVContext.GemTabs = protoData.gemTabs;

        // Derived per event, e.g. event id lb1 gives lb1_LeaderboardV2; the Orderboard property
        // uses it for its lookup.
        OrderboardId = EVContext.ID + "_LeaderboardV2";

        if (protoData as ProtoLeaderboardEventV2 != null)
        {
            ProtoLeaderboardEventV2 proto = protoData as ProtoLeaderboardEventV2;
            if (proto.leaderboardStages != null)
            {
                // Builds leaderboards parallel to leaderboardStages, so index i in both arrays
                // refers to the same stage. A null stage entry leaves a null leaderboard at that
                // index, and the stage lookups skip such entries.
                proto.leaderboards = new ProtoLeaderboard[proto.leaderboardStages.Length];
                for (int i = 0; i < proto.leaderboardStages.Length; i++)
                {
                    ProtoLeaderboardStage data = proto.leaderboardStages[i];
                    if (data != null)
                    {
                        proto.leaderboards[i] = SVProtoDatabase.GetDataByTypeAndId<ProtoLeaderboard>(data.leaderboardId);
                    }
                }
            }
        }

        // -1 means no stage has been entered; a later RestoreFromBlobData replaces it with the
        // saved index.
        EVContext.StageIndex = -1;

        // Registration makes the blob save and restore methods below part of the user save.
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
    }

    private void SetUpMachine()
    {
        // The context and the machine reference each other, so the states reach the context and
        // the context exposes the machine.
        var context = new EventContext();
        _machine = new Solid.State.SolidMachine<Trigger>(context);
        context.Machine = _machine;
        Context = context;
        // Every transition is forwarded to EventV2Manager through StateMachineOnTransitioned.
        _machine.Transitioned += StateMachineOnTransitioned;

        _machine.State<LeaderboardEventV2NotStartedState>().IsInitialState()
            .On(Trigger.Reset).GoesTo<LeaderboardEventV2NotStartedState>()
            .On(Trigger.ActivateForAll).GoesTo<LeaderboardEventV2ActiveForAllState>();

        _machine.State<LeaderboardEventV2ActiveForAllState>()
            .On(Trigger.Reset).GoesTo<LeaderboardEventV2NotStartedState>()
            .On(Trigger.EndEvent).GoesTo<LeaderboardEventV2EndState>()
            .On(Trigger.StartEvent).GoesTo<LeaderboardEventV2CoolDownState>();

        // EndEvent from cool-down passes through EndSequence first, while EndEvent from
        // ActiveForAll goes straight to End.
        _machine.State<LeaderboardEventV2CoolDownState>()
            .On(Trigger.Reset).GoesTo<LeaderboardEventV2NotStartedState>()
            .On(Trigger.ReadyToStart).GoesTo<LeaderboardEventV2ReadyState>()
            .On(Trigger.EndEvent).GoesTo<LeaderboardEventV2EndSequenceState>();

        _machine.State<LeaderboardEventV2ReadyState>()
            .On(Trigger.StartLeaderboard).GoesTo<LeaderboardEventV2ActiveState>()
            .On(Trigger.Reset).GoesTo<LeaderboardEventV2NotStartedState>();

        _machine.State<LeaderboardEventV2ActiveState>()
            .On(Trigger.RewardLeaderboard).GoesTo<LeaderboardEventV2RewardState>()
            .On(Trigger.Reset).GoesTo<LeaderboardEventV2NotStartedState>();

        _machine.State<LeaderboardEventV2RewardState>()
            .On(Trigger.Reset).GoesTo<LeaderboardEventV2NotStartedState>()
            .On(Trigger.EndLeaderboard).GoesTo<LeaderboardEventV2CoolDownState>();

        _machine.State<LeaderboardEventV2EndSequenceState>()
           .On(Trigger.Reset).GoesTo<LeaderboardEventV2NotStartedState>()
           .On(Trigger.EndEvent).GoesTo<LeaderboardEventV2EndState>();


        _machine.State<LeaderboardEventV2EndState>()
            .On(Trigger.Reset).GoesTo<LeaderboardEventV2NotStartedState>();
    }

    /// <summary>
    /// Ignores senders that are not a machine of this Trigger type; otherwise it reports the new
    /// current state.
    /// </summary>
    private void StateMachineOnTransitioned(object sender, Solid.State.TransitionedEventArgs eventArgs)
    {
        var typedMachine = sender as Solid.State.SolidMachine<Trigger>;
        if (typedMachine == null)
        {
            return;
        }

        EventV2Manager.Instance.RaiseEventTransition(Context, typedMachine.CurrentState as EventV2StateBase);
    }

    public class EventContext : EventTypeV2Context
    {
        /// <summary>
        /// -1 means no stage has been entered. StageIndex indexes leaderboards, leaderboardStages
        /// and bonusQuests alike.
        /// </summary>
        public int _stageIndex = -1;

        public override object Machine { get; set; }

        public ProtoLeaderboardEventV2 MyData
        {
            get { return ProtoEventV2 as ProtoLeaderboardEventV2; }
        }

        public bool ActiveForMe { get; set; }

        public int StageIndex
        {
            get
            {
                return _stageIndex;
            }
            set
            {
                _stageIndex = value;
            }
        }

        public ProtoLeaderboard GetCurrentLeaderboard()
        {
            return GetLeaderboardByIndex(_stageIndex);
        }

        /// <summary>
        /// Null for an out-of-range index, missing proto data, or a stage whose leaderboard was not
        /// found.
        /// </summary>
        public ProtoLeaderboard GetLeaderboardByIndex(int index)
        {
            if (MyData != null && MyData.leaderboards != null && index >= 0 && index < MyData.leaderboards.Length)
            {
                return MyData.leaderboards[index];
            }
            return null;
        }

        /// <summary>
        /// Returns -1 when no leaderboard exists at the index, and 0 when its startTime yields
        /// nothing.
        /// </summary>
        public long GetStageStartTimeByIndex(int index)
        {
            ProtoLeaderboard LB = GetLeaderboardByIndex(index);

            if (LB != null)
            {
                return LB.startTime.EvaluateOrDefault(0L);
            }
            return -1;
        }

        /// <summary>
        /// True once the stage's start time is reached and the index lies beyond StageIndex, so
        /// stages only advance. E.g. with StageIndex 1, index 1 is false even after its start, and
        /// index 2 is true once it has started.
        /// </summary>
        public bool CanStartStageByIndex(int index)
        {
            long serverTime = ServerTime;

            ProtoLeaderboard data = GetLeaderboardByIndex(index);
            if (data != null && serverTime >= data.startTime.EvaluateOrDefault(0L) && index > StageIndex)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares with &gt;= against endTime; an unknown index never counts as over.
        /// </summary>
        public bool IsStageOverByIndex(int index)
        {
            long serverTime = ServerTime;
            ProtoLeaderboard data = GetLeaderboardByIndex(index);
            if (data != null && serverTime >= data.endTime.EvaluateOrDefault(0L))
            {
                return true;
            }
            return false;
        }

        public bool HasNextStage()
        {
            return GetNextStageIndex() > -1;
        }

        /// <summary>
        /// Scans forward from the stage after StageIndex and returns the first non-null stage whose
        /// end time is still ahead, skipping stages that ended in the meantime. E.g. with
        /// StageIndex -1, stage 0 already ended and stage 1 ending later, it returns 1. Returns -1
        /// when no such stage remains.
        /// </summary>
        public int GetNextStageIndex()
        {
            if (MyData == null || MyData.leaderboards == null)
            {
                return -1;
            }

            int nextIndex = -1;
            long serverTime = ServerTime;

            for (int i = StageIndex + 1; i < MyData.leaderboards.Length; i++)
            {
                ProtoLeaderboard stage = MyData.leaderboards[i];

                if (stage != null && serverTime < stage.endTime.EvaluateOrDefault(0L))
                {
                    return i;
                }
            }

            return nextIndex;
        }

        /// <summary>
        /// True only strictly after the current stage's end time; false while no stage is current.
        /// </summary>
        public bool CanEndCurrentStage()
        {
            long serverTime = ServerTime;

            ProtoLeaderboard data = GetCurrentLeaderboard();
            if (data != null && serverTime > data.endTime.EvaluateOrDefault(0L))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the offset from now to the start of the nearest stage that has not ended, or -1
        /// when there is no such stage. Trace with ServerTime 1000: stage A (start 500, end 900) is
        /// skipped; B (start 1200, end 2000) gives 200; C (start 1100, end 1500) gives 100, which
        /// is smaller, so 100 is returned. A stage already running yields a negative offset.
        /// </summary>
        public long GetNextStageStartTime()
        {
            long endTime = ServerTime;

            long nextStageStartTime = -1;
            long currentStartTime = -1;

            if (MyData == null || MyData.leaderboards == null)
            {
                return currentStartTime;
            }

            // Iterate over the stages that have not ended yet and find the earliest startTime
            foreach (ProtoLeaderboard stage in MyData.leaderboards)
            {
                // Like the other loops, this one skips null leaderboard entries.
                if (stage != null && endTime <= stage.endTime.EvaluateOrDefault(0L))
                {
                    nextStageStartTime = stage.startTime.EvaluateOrDefault(-1);

                    //Find the nearest next stage that's starting, not just the next one in the queue
                    if (currentStartTime == -1 || nextStageStartTime - endTime < currentStartTime)
                    {
                        currentStartTime = nextStageStartTime - (endTime);
                    }
                }
            }
            return currentStartTime;
        }

        /// <summary>
        /// Reads leaderboardStages directly, so it works even when a stage's leaderboard was not
        /// found; returns an empty string when the index is out of range.
        /// </summary>
        public string GetIntroFtueByIndex(int index)
        {
            if (MyData != null && MyData.leaderboardStages != null && index >= 0 && index < MyData.leaderboardStages.Length)
            {
                return MyData.leaderboardStages[index].introFTUEQuestId;
            }
            return string.Empty;
        }

        /// <summary>
        /// The stage data's endTime minus ServerTime, truncated to int. It is negative after the
        /// stage ends and 0 without stage data.
        /// </summary>
        public int TimeLeft
        {
            get
            {
                if (CurrentStageData == null)
                {
                    return 0;
                }
                return (int)(CurrentStageData.endTime - ServerTime);
            }
        }

        /// <summary>
        /// A negative value from NetStatus is treated as unavailable and replaced by the local Unix
        /// time.
        /// </summary>
        public long ServerTime
        {
            get
            {
                long ServerTime = NetStatus.ServerTime;
                if (ServerTime < 0)
                {
                    ServerTime = SVTime.CurrentUnix();
                }

                return ServerTime;
            }
        }

        /// <summary>
        /// Resolved through LeaderboardStagesManager by the stage's leaderboardId with the event ID
        /// as the group, so each event has its own stage record.
        /// </summary>
        public LeaderboardStage CurrentStageData
        {
            get
            {
                int LBndx = StageIndex;
                if (ProtoEventV2 as ProtoLeaderboardEventV2 != null && LBndx >= 0 && LBndx < (ProtoEventV2 as ProtoLeaderboardEventV2).leaderboardStages.Length)
                {
                    return LeaderboardStagesManager.Instance.GetLeaderboardStageByProtoIdAndGroup((ProtoEventV2 as ProtoLeaderboardEventV2).leaderboardStages[LBndx].leaderboardId, ID);
                }
                return null;
            }
        }

        /// <summary>
        /// Same lookup as CurrentStageData, for any given index.
        /// </summary>
        public LeaderboardStage StageData(int idx)
        {
            if (ProtoEventV2 as ProtoLeaderboardEventV2 != null && idx >= 0 && idx < (ProtoEventV2 as ProtoLeaderboardEventV2).leaderboardStages.Length)
            {
                return LeaderboardStagesManager.Instance.GetLeaderboardStageByProtoIdAndGroup((ProtoEventV2 as ProtoLeaderboardEventV2).leaderboardStages[idx].leaderboardId, ID);
            }
            return null;
        }

        /// <summary>
        /// bonusQuests is indexed by StageIndex; null before the first stage or when the stage has
        /// no bonus quest entry.
        /// </summary>
        public ProtoQuest CurrentBonusQuest
        {
            get
            {
                ProtoLeaderboardEventV2 LBProto = ProtoEventV2 as ProtoLeaderboardEventV2;
                SVQuestManager QuestManager = SVQuestManager.Instance;
                if (LBProto == null || QuestManager == null || StageIndex < 0 || LBProto.bonusQuests == null || StageIndex >= LBProto.bonusQuests.Length)
                {
                    return null;
                }

                ProtoQuest Quest = QuestManager.GetQuest(LBProto.bonusQuests[StageIndex].questId);

                return Quest;
            }
        }

        /// <summary>
        /// Walks all tasks and keeps the last one that CheckTask reports false, so with several
        /// open tasks the later one wins. Null when every task passes or no bonus quest applies.
        /// </summary>
        public ProtoQuestTask CurrentBonusQuestTask
        {
            get
            {
                SVQuestManager QuestManager = SVQuestManager.Instance;
                ProtoQuestTask QuestTask = null;
                if (CurrentBonusQuest != null)
                {
                    ProtoQuestTask[] Tasks = CurrentBonusQuest.getTasks();
                    for (int i = 0; i < Tasks.Length; ++i)
                    {
                        if (!QuestManager.CheckTask(Tasks[i]))
                        {
                            QuestTask = Tasks[i];
                        }
                    }
                }
                return QuestTask;
            }
        }

        public bool IsBonusQuestComplete { get; set; }

        /// <summary>
        /// The keys idx and active must match those read in RestoreFromBlobData.
        /// </summary>
        public override BlobSaveDictionary GetBlobDataToSave()
        {
            return new BlobSaveDictionary
            {
                { "idx", this.StageIndex },
                { "active", this.ActiveForMe },
            };
        }
        /// <summary>
        /// Missing keys fall back to -1 and false, the same values a fresh context has.
        /// </summary>
        public override void RestoreFromBlobData(Dictionary<string, object> savedData)
        {
            // Read any data you need from the savedData
            this.StageIndex = savedData.GetOrDefault<int>("idx", -1);
            this.ActiveForMe = savedData.GetOrDefault<bool>("active", false);
        }
    }
    /// <summary>
    /// Null when there is nothing to save. Otherwise st holds the current state's full type name
    /// and data holds the context's dictionary.
    /// </summary>
    public override BlobSaveDictionary GetBlobDataToSave()
    {
        EventContext context = GetContext();
        if (context == null || _machine == null || _machine.CurrentState == null)
        {
            return null;
        }
        return new BlobSaveDictionary
        {
            {"st", this._machine.CurrentState.GetType().ToString()},
            {"data", context.GetBlobDataToSave()},
        };
    }

    /// <summary>
    /// The context is restored before the state, so a state entered from storage sees the saved
    /// stage index and flag. An empty st leaves the machine in its initial state.
    /// </summary>
    public override void RestoreFromBlobData(Dictionary<string, object> savedData)
    {
        EventContext eventContext = GetContext();
        if (eventContext == null)
        {
            return;
        }
        eventContext.RestoreFromBlobData(savedData.GetDictionary("data"));
        string stateData = savedData.GetOrDefault<string>("st", string.Empty);
        if (!string.IsNullOrEmpty(stateData))
        {
            _machine.SetStateFromStorage(stateData);
        }
    }

    /// <summary>
    /// Called from Awake; registers six functions by name, each with its argument description.
    /// </summary>
    [ProtoExpressionMethodTableSetup]
    private static void ProtoExpressionInit()
    {
        ProtoExpression.RegisterFunction("canStartEventV2LeaderboardStageByIndex", "'event_id', 'stage_index'", (ProtoExpressionFunction)CanStartEventV2LeaderboardStageByIndex);
        ProtoExpression.RegisterFunction("isEventV2LeaderboardStageOverByIndex", "'event_id', 'stage_index'", (ProtoExpressionFunction)IsEventV2LeaderboardStageOverByIndex);
        ProtoExpression.RegisterFunction("GetEventV2LeaderboardStagePointType", "'event_id'", (ProtoExpressionFunction)GetEventV2LeaderboardStagePointType);
        ProtoExpression.RegisterFunction("isEventV2LeaderboardStageActive", "'event_id', 'stage_id'", (ProtoExpressionFunction)isEventV2LeaderboardStageActive);
        ProtoExpression.RegisterFunction("getEventV2LeaderboardStageIndex", "'event_id'", (ProtoExpressionFunction)getEventV2LeaderboardStageIndex);
        ProtoExpression.RegisterFunction("getEventV2LeaderboardStageId", "'event_id'", (ProtoExpressionFunction)getEventV2LeaderboardStageId);

    }

    /// <summary>
    /// The stage index arrives as a string. A non-string, unparsable or negative value gives false,
    /// as does an empty event id.
    /// </summary>
    public static object CanStartEventV2LeaderboardStageByIndex(ProtoExpressionEvalContext evalContext, object[] args)
    {
        string eventId = args[0] as string;
        if (string.IsNullOrEmpty(eventId))
        {
            return false;
        }

        int stageIdx;
        if (!int.TryParse(args[1] as string, out stageIdx) || stageIdx < 0)
        {
            return false;
        }

        return CanStartNextEventV2LeaderboardStage(eventId, stageIdx);
    }

    public static object IsEventV2LeaderboardStageOverByIndex(ProtoExpressionEvalContext evalContext, object[] args)
    {
        string eventId = args[0] as string;
        if (string.IsNullOrEmpty(eventId))
        {
            return false;
        }

        int stageIdx;
        if (!int.TryParse(args[1] as string, out stageIdx) || stageIdx < 0)
        {
            return false;
        }
        return IsEventV2LeaderboardStageOver(eventId, stageIdx);
    }

    /// <summary>
    /// True only while the event is in its cool-down state and the context allows the stage, so
    /// stage starts are reported only between stages.
    /// </summary>
    public static object CanStartNextEventV2LeaderboardStage(string eventId, int stage_index)
    {
        IEventTypeV2Context Ctxt = EventV2Manager.GetEventContextStatic(eventId);
        LeaderboardEventV2CoolDownState EventState = EventV2Manager.GetEventStateStatic(eventId) as LeaderboardEventV2CoolDownState;
        if (Ctxt as LeaderboardEventV2Manager.EventContext != null)
        {
            return (EventState != null) && (Ctxt as LeaderboardEventV2Manager.EventContext).CanStartStageByIndex(stage_index);
        }
        return false;
    }

    /// <summary>
    /// Like the start check, this answers true only during cool-down.
    /// </summary>
    public static object IsEventV2LeaderboardStageOver(string eventId, int stage_index)
    {
        IEventTypeV2Context Ctxt = EventV2Manager.GetEventContextStatic(eventId);
        LeaderboardEventV2CoolDownState EventState = EventV2Manager.GetEventStateStatic(eventId) as LeaderboardEventV2CoolDownState;
        if (Ctxt as LeaderboardEventV2Manager.EventContext != null)
        {
            return (EventState != null) && (Ctxt as LeaderboardEventV2Manager.EventContext).IsStageOverByIndex(stage_index);
        }
        return false;
    }

    public static object GetEventV2LeaderboardStagePointType(ProtoExpressionEvalContext evalContext, object[] args)
    {
        string eventId = args[0] as string;
        if (string.IsNullOrEmpty(eventId))
        {
            return string.Empty;
        }

        return GetEventV2LeaderboardStagePointType(eventId);
    }

    /// <summary>
    /// Returns the current stage's inventory point key; empty for unknown events or when no stage
    /// is current.
    /// </summary>
    public static string GetEventV2LeaderboardStagePointType(string eventId)
    {
        IEventTypeV2Context Ctxt = EventV2Manager.GetEventContextStatic(eventId);
        if (Ctxt as LeaderboardEventV2Manager.EventContext != null)
        {
            LeaderboardStage CurrentStage = (Ctxt as LeaderboardEventV2Manager.EventContext).CurrentStageData;
            if (CurrentStage != null)
            {
                return CurrentStage.InventoryPointKey;
            }
        }
        return string.Empty;
    }

    public static object isEventV2LeaderboardStageActive(ProtoExpressionEvalContext evalContext, object[] args)
    {
        string eventId = args[0] as string;
        // stageId may be null or empty, in which case any current stage matches.
        string stageId = args[1] as string;

        if (string.IsNullOrEmpty(eventId))
        {
            return false;
        }

        return IsEventV2LeaderboardStageActive(eventId, stageId);
    }

    /// <summary>
    /// Active means a current stage exists, its id matches stageId when one is given, and the event
    /// is in the Ready or Active state.
    /// </summary>
    public static bool IsEventV2LeaderboardStageActive(string eventId, string stageId)
    {
        IEventTypeV2Context ctxt = EventV2Manager.GetEventContextStatic(eventId);
        if (ctxt != null && ctxt as LeaderboardEventV2Manager.EventContext != null)
        {
            LeaderboardStage currentStage = (ctxt as LeaderboardEventV2Manager.EventContext).CurrentStageData;
            if (currentStage == null)
            {
                return false;
            }

            EventV2StateBase eventState = (ctxt as LeaderboardEventV2Manager.EventContext).manager.GetState();

            return (string.IsNullOrEmpty(stageId) || string.Equals(stageId, currentStage.id))
                && (eventState is LeaderboardEventV2ActiveState || eventState is LeaderboardEventV2ReadyState);
        }
        return false;
    }

    public static object getEventV2LeaderboardStageIndex(ProtoExpressionEvalContext evalContext, object[] args)
    {
        string eventId = args[0] as string;
        if (string.IsNullOrEmpty(eventId))
        {
            return -1;
        }

        return getEventV2LeaderboardStageIndex(eventId);
    }

    /// <summary>
    /// -1 for unknown or non-leaderboard events, the same value as when no stage has been entered.
    /// </summary>
    public static int getEventV2LeaderboardStageIndex(string eventId)
    {
        IEventTypeV2Context ctxt = EventV2Manager.GetEventContextStatic(eventId);
        if (ctxt != null && ctxt as LeaderboardEventV2Manager.EventContext != null)
        {
            return (ctxt as LeaderboardEventV2Manager.EventContext).StageIndex;
        }
        return -1;
    }

    /// <summary>
    /// An empty event id gives "undefined", while an unknown event gives an empty string from the
    /// overload below.
    /// </summary>
    public static object getEventV2LeaderboardStageId(ProtoExpressionEvalContext evalContext, object[] args)
    {
        string eventId = args[0] as string;
        if (string.IsNullOrEmpty(eventId))
        {
            return "undefined";
        }

        return getEventV2LeaderboardStageId(eventId);
    }

    /// <summary>
    /// Returns the proto id of the current stage record.
    /// </summary>
    public static string getEventV2LeaderboardStageId(string eventId)
    {
        IEventTypeV2Context ctxt = EventV2Manager.GetEventContextStatic(eventId);
        if (ctxt != null && ctxt as LeaderboardEventV2Manager.EventContext != null)
        {
            LeaderboardStage CurrentStage = (ctxt as LeaderboardEventV2Manager.EventContext).CurrentStageData;
            if (CurrentStage != null)
            {
                return CurrentStage.protoData.id;
            }
        }
        return string.Empty;
    }
}
