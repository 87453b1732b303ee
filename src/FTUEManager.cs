/// <summary>
/// The first-time user experience: whether one of its quests runs, which one, and what its
/// actions hand on to the dialogs and camera that follow them.
/// </summary>
public static class FTUEManager
{
	/// <summary>
	/// The data of the FTUE action that opened a dialog, for that dialog to read and clear.
	/// </summary>
	public static SVProtoAction CachedProtoActionData { get; set; }

	/// <summary>
	/// Name of the object an FTUE step last spawned, for the camera to pan to.
	/// </summary>
	public static string objectThatSpawned { get; set; }

	public static bool IsFTUEActive()
	{
		return SVQuestManager.IsFTUEActive();
	}

	/// <summary>Expression function isFTUEActive().</summary>
	public static object IsFTUEActive(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return IsFTUEActive();
	}

	public static ProtoQuest GetFTUEQuest()
	{
		foreach (ProtoQuest quest in SVQuestManager.FtueQuests)
		{
			if (quest.runtimeState == ProtoQuestState.Active)
			{
				return quest;
			}
		}
		return null;
	}
}
