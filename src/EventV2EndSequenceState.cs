/// <summary>
/// Tutorial state that runs the event's closing quest: it swaps the intro quest id for
/// endFTUEQuestId, and returns null when no context or proto is set.
/// </summary>
public abstract class EventV2EndSequenceState<TriggerType, ContextType> : EventV2TutorialState<TriggerType, ContextType> where ContextType : class, IEventTypeV2Context
{
    protected EventV2EndSequenceState() { }

    protected override string GetFTUEQuestId()
    {
        string questId = null;
        if (_context != null && _context.ProtoEventV2 != null)
        {
            questId = _context.ProtoEventV2.endFTUEQuestId;
        }
        return questId;
    }
}
