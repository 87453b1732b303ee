/// <summary>
/// The weekly challenge has ended for this player (no longer eligible); nothing runs from here.
/// </summary>
public class WeeklyChallengeEventV2DisabledState : EventV2State<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext>
{
    public override bool IsActiveForMeState
    {
        get { return false; }
    }

    public override bool IsActiveForAllState
    {
        get { return false; }
    }

    public override bool IsEventOver
    {
        get { return true; }
    }
}
