/// <summary>
/// Weekly challenge open to the player, waiting for the intro to start it (StartEventIfEligible).
/// Starting clears any points left over and sets up the first round; the event is disabled once
/// it is no longer eligible for all.
/// </summary>
public class WeeklyChallengeEventV2ActiveForMeState : EventV2ActiveForAllState<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext>
{
    public override bool IsActiveForMeState
    {
        get { return true; }
    }

    protected override void RegisterHandlers()
    {
        base.RegisterHandlers();
        SVGameNotifications.PeriodicUpdate3Sec += DisableIfIneligible;
    }

    protected override void UnregisterHandlers()
    {
        base.UnregisterHandlers();
        SVGameNotifications.PeriodicUpdate3Sec -= DisableIfIneligible;
    }

    private void DisableIfIneligible()
    {
        if (_manager != null && !_manager.IsEligibleForAll())
        {
            _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.DisableEvent);
        }
    }

    protected override void OnStartEvent()
    {
        _context.ResetBlobData(false);
        _context.SetRewardThresholdSaveData();
        WeeklyChallengeEventV2Manager wcManager = _manager as WeeklyChallengeEventV2Manager;
        if (wcManager != null)
        {
            wcManager.RaiseResetState(_context);
        }
        SVGameManager.RequestSaveUserBlob();
        _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.StartChallenge);
    }
}
