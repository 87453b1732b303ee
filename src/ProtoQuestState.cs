/// <summary>
/// Where a quest stands at runtime; quests start Idle.
/// </summary>
public enum ProtoQuestState
{
	Idle,
	Active,
	Complete,
	Incomplete
}
