/// <summary>Quest helpers.</summary>
public static class SVQuestExtensions
{
	/// <summary>True once the quest has been completed, not only its tasks.</summary>
	public static bool IsFullyComplete(this ProtoQuest quest)
	{
		return quest.runtimeState == ProtoQuestState.Complete;
	}
}
