/// <summary>
/// The kinds of special events (quest dialogs) in the order they are shown: a lower value first.
/// The values run from 0 without gaps, as SVSpecialEventManager counts them by number.
/// </summary>
public enum SVSpecialEventPriority
{
	COMPLETE_QUEST,
	EXPIRED_QUEST,
	EXPIRING_QUEST,
	NEW_QUEST
}
