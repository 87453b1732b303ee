/*
 * Backs an info tab for a leaderboard event, exposing whether the event is in its cooldown state
 * and the start and end times of each configured stage. Initialize stores the single EventContext
 * model it requires. Start subscribes to the UI timer, and OnDestroy unsubscribes. Each tick
 * re-notifies the seconds value and the cooldown flag so the view re-reads them.
 */
using System.Collections.Generic;

public class LeaderboardEventV2_InfoTabViewModel : ViewModelBase
{
    private const int REQUIRED_ARGUMENT_COUNT = 1;
    /// <summary>
    /// Set only when Initialize's argument check passes; it stays null otherwise.
    /// </summary>
    private LeaderboardEventV2Manager.EventContext _eventContext;
    private LeaderboardStagesManager stageManager;
    
    public LeaderboardEventV2_InfoTabViewModel()
    {

    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        if (models.Length != REQUIRED_ARGUMENT_COUNT || ! (models[0] is LeaderboardEventV2Manager.EventContext))
        {
            LogError(string.Format("Expecting {0} arguments: [LeaderboardEventV2Manager.EventContext]", REQUIRED_ARGUMENT_COUNT));
            return;
        }
        _eventContext = models[0] as LeaderboardEventV2Manager.EventContext;
    }

    /// <summary>
    /// The timer handler is attached here rather than in Initialize, so no ticks are handled until
    /// Start is called.
    /// </summary>
    public void Start()
    {
        SubscribeToEvents();
    }

    public override void SubscribeToEvents()
    {
        SVGameNotifications.UITimerUpdate += OnUITimerUpdated;
    }

    public override void UnsubscribeFromEvents()
    {
        SVGameNotifications.UITimerUpdate -= OnUITimerUpdated;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnsubscribeFromEvents();
    }

    private void OnUITimerUpdated()
    {
        NotifyPropertyChanged("getSecondsLeft");
        NotifyPropertyChanged("isChallengeCoolDown");
    }

    public long getSecondsLeft
    {
        get
        {
            return 0;
        }
    }

    public bool zeroSecondsLeft
    {
        get
        {
            return getSecondsLeft == 0;
        }
    }

    public bool isChallengeCoolDown
    {
        get
        {
            if (_eventContext != null)
            {
                // Compares the event's stored state name with the cooldown state's type name. With
                // no context, the result is false.
                return (EventV2Manager.Instance.GetEventStateName(_eventContext.ID) == typeof(LeaderboardEventV2CoolDownState).Name);
            }
            return false;
        }
    }

    public long[] getStageStartDates
    {
        get
        {
            // Builds one entry per proto stage, in configuration order. Each stage's
            // ProtoLeaderboard is looked up by id and its start time evaluated, with 0 passed as
            // the default.
            ProtoLeaderboardStage[] stages = (_eventContext.ProtoEventV2 as ProtoLeaderboardEventV2).leaderboardStages;
            List<long> timeList = new List<long>(stages.Length);
            foreach (ProtoLeaderboardStage stage in stages)
            {
                ProtoLeaderboard leaderBoard = SVProtoDatabase.GetDataByTypeAndId<ProtoLeaderboard>(stage.leaderboardId);
                timeList.Add(leaderBoard.startTime.EvaluateOrDefault(0));
            }
            return timeList.ToArray();
        }
    }
    public long[] getStageEndDates
    {
        get
        {
            // This mirrors getStageStartDates using endTime, so the two arrays line up index by
            // index for the same stage.
            ProtoLeaderboardStage[] stages = (_eventContext.ProtoEventV2 as ProtoLeaderboardEventV2).leaderboardStages;
            List<long> timeList = new List<long>(stages.Length);
            foreach (ProtoLeaderboardStage stage in stages)
            {
                ProtoLeaderboard leaderBoard = SVProtoDatabase.GetDataByTypeAndId<ProtoLeaderboard>(stage.leaderboardId);
                timeList.Add(leaderBoard.endTime.EvaluateOrDefault(0));
            }
            return timeList.ToArray();
        }
    }

}
