using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quest log dialog: a cell for each quest the quest manager shows, in its order, kept up to
/// date while the log is open. It opens on the quest last selected for it and reports its opening
/// with that quest's id.
/// </summary>
public class QuestLog : MonoBehaviour
{
	private static ProtoQuest _lastSelectedQuest;

	public static event Action<string> OnQuestLogOpen;

	public static event Action<string> OnQuestOpen;

	public UIGrid Grid;
	public QuestLogCell CellPrefab;

	private readonly List<QuestLogCell> _cells = new List<QuestLogCell>();

	public static void SetLastSelectedQuest(ProtoQuest quest)
	{
		_lastSelectedQuest = quest;
	}

	private void OnEnable()
	{
		Populate();
		SVEngineNotifications.QuestEvent += OnQuestEvent;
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

	private void OnDisable()
	{
		SVEngineNotifications.QuestEvent -= OnQuestEvent;
	}

	private void OnCloseClick()
	{
		SVUIManager.Instance.CloseDialog(gameObject);
	}

	private void OnQuestEvent(string questId, SVQuestEventType eventType)
	{
		Populate();
	}

	private void Populate()
	{
		foreach (QuestLogCell cell in _cells)
		{
			if (cell != null)
			{
				NGUITools.Destroy(cell.gameObject);
			}
		}
		_cells.Clear();
		if (Grid == null || CellPrefab == null || SVQuestManager.Instance == null)
		{
			return;
		}
		foreach (ProtoQuest quest in SVQuestManager.Instance.GetVisibleQuests())
		{
			QuestLogCell cell = NGUITools.AddChild(Grid.gameObject, CellPrefab.gameObject).GetComponent<QuestLogCell>();
			cell.name = "QuestLogCell_" + quest.id;
			cell.Setup(quest);
			_cells.Add(cell);
		}
		Grid.Reposition();
	}
}
