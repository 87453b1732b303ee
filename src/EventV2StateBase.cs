/// <summary>
/// Base of all event states: subclasses must report the two active flags, while tutorial completion
/// defaults to true and event-over to false.
/// </summary>
public abstract class EventV2StateBase
{
    public const string UNDEFINED_STATE = "UNDEFINED_STATE";

    public abstract bool IsActiveForMeState { get; }
    public abstract bool IsActiveForAllState { get; }

    public virtual bool IsTutorialCompleteState { get { return true; } }

    public virtual bool IsEventOver { get { return false; } }
}
