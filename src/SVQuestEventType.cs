/// <summary>What happened to a quest, as raised through SVEngineNotifications.QuestEvent.</summary>
public enum SVQuestEventType
{
	NONE,
	ADDED,
	INTRO,
	ACTIVE,
	PROGRESS,
	EXPIRING,
	EXPIRED,
	COMPLETE
}
