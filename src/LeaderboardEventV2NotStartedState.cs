/// <summary>
/// Pre-event state. When the base class calls ActivateForAll, it fires the matching ActivateForAll
/// trigger, and ActiveForMe is read from the shared context.
/// </summary>
public class LeaderboardEventV2NotStartedState : EventV2NotStartedState<LeaderboardEventV2Manager.Trigger, LeaderboardEventV2Manager.EventContext>
{
    public override bool IsActiveForMeState
    {
        get
        {
            return _context.ActiveForMe;
        }
    }

    protected override void ActivateForAll()
    {
        _machine.Trigger(LeaderboardEventV2Manager.Trigger.ActivateForAll);
    }
}
