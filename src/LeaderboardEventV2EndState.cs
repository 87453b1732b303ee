/// <summary>
/// Terminal state: it reports the event as over, returns 1000 from MinCleanUpCoinsAmount, and
/// clears ActiveForMe after the base entry logic runs.
/// </summary>
public class LeaderboardEventV2EndState : EventV2EndState<LeaderboardEventV2Manager.Trigger, LeaderboardEventV2Manager.EventContext>
{
    public override bool IsEventOver { get { return true; } }

    public override int MinCleanUpCoinsAmount { get { return 1000; } }

    public override bool IsActiveForMeState
    {
        get
        {
            return _context.ActiveForMe;
        }
    }

    protected override void DoEntering()
    {
        base.DoEntering();

        _context.ActiveForMe = false;
    }
}
