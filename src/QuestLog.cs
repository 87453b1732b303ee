using System;
using UnityEngine;

/// <summary>
/// The quest log dialog. It opens on the quest last selected for it and reports its opening with
/// that quest's id.
/// </summary>
public class QuestLog : MonoBehaviour
{
	private static ProtoQuest _lastSelectedQuest;

	public static event Action<string> OnQuestLogOpen;

	public static event Action<string> OnQuestOpen;

	public static void SetLastSelectedQuest(ProtoQuest quest)
	{
		_lastSelectedQuest = quest;
	}

	private void OnEnable()
	{
		string questId = (_lastSelectedQuest == null) ? null : _lastSelectedQuest.id;
		if (OnQuestLogOpen != null)
		{
			OnQuestLogOpen(questId);
		}
		if (questId != null && OnQuestOpen != null)
		{
			OnQuestOpen(questId);
		}
	}
}
