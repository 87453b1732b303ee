/// <summary>
/// Weekly challenge running for everyone while the player has not joined: every three seconds the
/// player joins once eligible, and the event is disabled once it is no longer eligible for all.
/// </summary>
public class WeeklyChallengeEventV2ActiveForAllState : EventV2ActiveForAllState<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext>
{
    protected override void DoEnteringFromStorage()
    {
        base.DoEnteringFromStorage();
        StartEventIfEligible();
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

    public override void StartEventIfEligible()
    {
        if (_manager != null && !_manager.IsEligibleForAll())
        {
            _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.DisableEvent);
            return;
        }
        base.StartEventIfEligible();
    }

    protected override void OnStartEvent()
    {
        _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.ActivateForMe);
    }
}
