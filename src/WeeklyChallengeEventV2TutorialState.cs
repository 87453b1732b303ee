/// <summary>
/// Weekly challenge tutorial: once the intro quest completes the challenge starts.
/// </summary>
public class WeeklyChallengeEventV2TutorialState : EventV2TutorialState<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext>
{
    protected override void EndTutorial()
    {
        // The quest event and the poll may both report completion; only the first moves on.
        if (_machine.CurrentState != this)
        {
            return;
        }
        _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.StartChallenge);
    }
}
