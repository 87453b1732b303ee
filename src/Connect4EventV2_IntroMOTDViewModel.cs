/// <summary>
/// Intro message view model for a Connect4 event. StartEvent looks up the event's state by ID and,
/// only when it is a Connect4EventV2ActiveForAllState, asks it to start the event if eligible.
/// </summary>
[Unbindable]
public class Connect4EventV2_IntroMOTDViewModel : EventV2_MOTDViewModel<Connect4EventV2Manager.EventContext>
{
    public Connect4EventV2_IntroMOTDViewModel() : base() { }

    public void StartEvent()
    {
        if (_eventContext == null || EventV2Manager.Instance == null) { return; }

        EventV2StateBase state = EventV2Manager.Instance.GetEventState(_eventContext.ID);
        if (state != null && state is Connect4EventV2ActiveForAllState) {
            (state as Connect4EventV2ActiveForAllState).StartEventIfEligible();
        }
    }
}
