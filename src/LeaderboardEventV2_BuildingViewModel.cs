/// <summary>
/// Exposes the current stage id, a pre-start cooldown flag and whether the next stage may start,
/// recomputing each from the leaderboard context in the base class's _eventContext on every read.
/// SubscribeToEvents hooks event transitions, the UI timer tick and the cooldown state's
/// stage-ready signal. Each handler only raises property-changed notifications so the bound view
/// re-reads the getters. UnsubscribeFromEvents removes the same three handlers; leaving any
/// attached would let those type-level events keep this object reachable.
/// </summary>
public class LeaderboardEventV2_BuildingViewModel : EventV2BuildingViewModel {
    public LeaderboardEventV2_BuildingViewModel() {
    }

    public override void SubscribeToEvents() {
        base.SubscribeToEvents();
        EventV2Manager.OnEventTransition += OnEventTransition;
        SVGameNotifications.UITimerUpdate += OnUITimerUpdated;
        LeaderboardEventV2CoolDownState.OnStageReadyToStart += OnStageReadyToStart;
    }

    /// <summary>
    /// Only canStartNextStage is refreshed. The stage index argument is ignored because that getter
    /// derives the next index from the context itself.
    /// </summary>
    private void OnStageReadyToStart(int stageIndex) {
        NotifyPropertyChanged("canStartNextStage");
    }

    public override void UnsubscribeFromEvents() {
        base.UnsubscribeFromEvents();
        EventV2Manager.OnEventTransition -= OnEventTransition;
        SVGameNotifications.UITimerUpdate -= OnUITimerUpdated;
        LeaderboardEventV2CoolDownState.OnStageReadyToStart -= OnStageReadyToStart;
    }

    private void OnEventTransition(IEventTypeV2Context context, EventV2StateBase newState)
    {
        // Every event type's transitions arrive on this one shared event, so transitions of
        // non-leaderboard contexts are filtered out here.
        if (context is LeaderboardEventV2Manager.EventContext)
        {
            NotifyPropertyChanged("getStageName");
            NotifyPropertyChanged("isStageCooldownBeforeStart");
        }
    }

    private void OnUITimerUpdated()
    {
        NotifyPropertyChanged("getStageName");
        NotifyPropertyChanged("isStageCooldownBeforeStart");
    }

    public string getStageName
    {
        get
        {
            // Returns the current stage's id, "NA" when the context exists but has no current
            // stage, and an empty string when _eventContext is not a leaderboard context.
            LeaderboardEventV2Manager.EventContext context = _eventContext as LeaderboardEventV2Manager.EventContext;
            if (context == null)
            {
                LogError("Leaderboard event v2 context is null");
                return string.Empty;
            }

            LeaderboardStage stage = context.CurrentStageData;
            if (stage != null)
            {
                return stage.id;
            }
            else
            {
                return "NA";
            }
        }
    }

    public bool isStageCooldownBeforeStart
    {
        get
        {
            LeaderboardEventV2Manager.EventContext context = _eventContext as LeaderboardEventV2Manager.EventContext;
            if (context == null)
            {
                LogError("Leaderboard event v2 context is null");
                return false;
            }
            // True only while the event is active for this player and the stored stage index is
            // negative. For example, an index of -1 gives true, while 0 or more gives false.
            return EventV2Manager.IsEventActiveForMeStatic(context.ID) && LeaderboardEventV2Manager.getEventV2LeaderboardStageIndex(context.ID) < 0;
        }
    }

    public bool canStartNextStage
    {
        get
        {
            LeaderboardEventV2Manager.EventContext context = _eventContext as LeaderboardEventV2Manager.EventContext;
            if (context == null)
            {
                LogError("Leaderboard event v2 context is null");
                return false;
            }
            // The answer can flip when the cooldown state fires OnStageReadyToStart, which is why
            // that signal re-notifies this property.
            return context.CanStartStageByIndex(context.GetNextStageIndex());
        }
    }
}
