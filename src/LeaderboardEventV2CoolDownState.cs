/*
 * Waits between leaderboard stages. While this state is active, a three-second periodic callback
 * checks whether the event has another stage and whether that stage may start. When no stage
 * remains, it clears the stage index and fires EndEvent. When a stage can start, it raises the
 * static OnStageReadyToStart event with that index but does not advance by itself. A listener must
 * then call StartStage, which rechecks the same condition, stores the index and fires
 * ReadyToStart. DoExiting removes the tick subscription.
 */
using System;

public class LeaderboardEventV2CoolDownState : EventV2State<LeaderboardEventV2Manager.Trigger, LeaderboardEventV2Manager.EventContext>
{
    public override bool IsActiveForMeState
    {
        get
        {
            return _context.ActiveForMe;
        }
    }

    public override bool IsActiveForAllState
    {
        get
        {
            return true;
        }
    }

    public override bool IsTutorialCompleteState
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Static, so all cooldown instances share the subscribers. It is raised on every tick for as
    /// long as the next stage stays startable, so listeners can receive it repeatedly.
    /// </summary>
    public static event Action<int> OnStageReadyToStart;

    public void RaiseStageReadyToStart(int stageIndex)
    {
        if (OnStageReadyToStart != null)
            OnStageReadyToStart(stageIndex);
    }

    protected override void DoEnteringFromStorage()
    {
        Log("DoEnteringFromStorage()\tChallengeIndex = " + _context.StageIndex);

        SVGameNotifications.PeriodicUpdate3Sec += FindChallengeIndex;

        // Runs once right away so a restored session does not wait for the first tick.
        FindChallengeIndex();
    }

    protected override void DoEntering()
    {
        Log("DoEntering()\tChallengeIndex = " + _context.StageIndex);

        SVGameNotifications.PeriodicUpdate3Sec += FindChallengeIndex;

        FindChallengeIndex();

        StatManager.Instance.TrackMilestone("event_started_cooldown_" + _context.ProtoEventV2.id, "1");
    }

    protected override void DoExiting()
    {
        Log("DoExiting()\tChallengeIndex = " + _context.StageIndex);

        SVGameNotifications.PeriodicUpdate3Sec -= FindChallengeIndex;
    }

    private void FindChallengeIndex()
    {
        // Returning early keeps the subscription, so the check retries on the next tick.
        if (DialogManager.Instance.AnyQueuedDialogs())
        {
            // delay checking until dialogs are dismissed
            return;
        }

        ProtoLeaderboardEventV2 eventV2 = _context.ProtoEventV2 as ProtoLeaderboardEventV2;
        if (eventV2 == null || eventV2.leaderboardStages == null)
        {
            return;
        }

        // if there are no more stages...
        if (!_context.HasNextStage())
        {
            // end the event
            _context.StageIndex = -1;
            _machine.Trigger(LeaderboardEventV2Manager.Trigger.EndEvent);
        }
        // See if there's a pending stage
        else
        {
            int nextStage = _context.GetNextStageIndex();
            if (_context.CanStartStageByIndex(nextStage))
            {
                // set up the object and move in the start state
                RaiseStageReadyToStart(nextStage);
            }
        }
    }

    public void StartStage()
    {
        if (_context == null)
        {
            return;
        }

        int nextStage = _context.GetNextStageIndex();
        if (_context.CanStartStageByIndex(nextStage))
        {
            // record the time this leaderboard stage was attempted
            StatManager.Instance.TrackMilestone("event_completed_cooldown_" + _context.ProtoEventV2.id, "1");

            _context.StageIndex = nextStage;
            _machine.Trigger(LeaderboardEventV2Manager.Trigger.ReadyToStart);
        }
    }
}
