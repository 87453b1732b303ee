/// <summary>
/// A state of the weekly challenge's rounds (a round in play, its rewards, the league promotion
/// and the wait for the next round): the event is active, for all and for the player.
/// </summary>
public abstract class WeeklyChallengeEventV2RoundState : EventV2State<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext>
{
    public override bool IsActiveForMeState
    {
        get { return true; }
    }

    public override bool IsActiveForAllState
    {
        get { return true; }
    }
}
