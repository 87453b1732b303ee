/// <summary>
/// The values of ProtoEventV2BonusQuest.questType. 0, the default, runs the bonus quests one
/// after another; Cycled keeps the last one running and completes it only when triggered.
/// </summary>
public static class ProtoEventV2BonusQuestType
{
	public const int Cycled = 1;
}
