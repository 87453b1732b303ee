/// <summary>
/// Generic quest events that features listen for by id, with the event's parameters.
/// </summary>
public static class QuestHooks
{
	public delegate void GenericEventHandler(string eventId, string[] allParams);

	public static event GenericEventHandler GenericEvent;
}
