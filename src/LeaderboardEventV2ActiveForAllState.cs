/*
 * Leaderboard event state in which the event is live for all players but not yet started for this
 * one. While the machine is in this state, a 3-second periodic check either ends the event, when
 * the manager reports it expiring, or defers to the base eligibility check. OnStartEvent then
 * moves the machine to cool-down and records a milestone.
 */
using UnityEngine;
using System;

public class LeaderboardEventV2ActiveForAllState : EventV2ActiveForAllState<LeaderboardEventV2Manager.Trigger, LeaderboardEventV2Manager.EventContext>
{
    public override bool IsActiveForMeState
    {
        get { return false; }
    }

    public override bool IsActiveForAllState
    {
        get
        {
            // A stripped proto makes this state report inactive; a missing context or proto still
            // counts as active.
            if (_context != null && _context.ProtoEventV2 != null && _context.ProtoEventV2.state.Equals(ProtoEventV2State.Stripped))
            {
                return false;
            }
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

    protected override void DoEnteringFromStorage()
    {
        Log(string.Format("DoEnteringFromStorage()"));
        this.RegisterHandlers();
        this.StartEventIfEligible();
    }

    protected override void DoEntering()
    {
        Log(string.Format("DoEntering()"));
        // Unlike entry from storage, no immediate check runs here; the first check comes with the
        // next periodic update.
        this.RegisterHandlers();
    }

    protected override void DoExiting()
    {
        // Removing the handlers stops the periodic check once the machine leaves this state.
        this.UnregisterHandlers();
    }

    protected override void RegisterHandlers()
    {
        base.RegisterHandlers();
        SVGameNotifications.PeriodicUpdate3Sec += StartEventIfEligible;
    }

    protected override void UnregisterHandlers()
    {
        base.UnregisterHandlers();
        SVGameNotifications.PeriodicUpdate3Sec -= StartEventIfEligible;
    }

    protected override void OnStartEvent()
    {
        base.OnStartEvent();
        this._machine.Trigger(LeaderboardEventV2Manager.Trigger.StartEvent);
        StatManager.Instance.TrackMilestone("event_started_" + this._context.ProtoEventV2.id, "1");
    }

    /// <summary>
    /// When the manager reports the event expiring, EndEvent is fired instead of the base start
    /// check, which leads straight to the end state.
    /// </summary>
    public override void StartEventIfEligible()
    {
        if (this._manager != null && this._manager.IsEventExpiring())
        {
            this._machine.Trigger(LeaderboardEventV2Manager.Trigger.EndEvent);
        }
        else
        {
            base.StartEventIfEligible();
        }
    }
}
