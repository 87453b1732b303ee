/// <summary>
/// Weekly challenge before the event begins; it becomes active for everyone through the
/// ActivateForAll trigger once the event is eligible.
/// </summary>
public class WeeklyChallengeEventV2NotStartedState : EventV2NotStartedState<WeeklyChallengeEventV2Manager.Trigger, WeeklyChallengeEventV2Manager.EventContext>
{
    protected override void ActivateForAll()
    {
        _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.ActivateForAll);
    }
}
