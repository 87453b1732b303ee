using System;
using UnityEngine;

/// <summary>
/// A quest's dialog: the quest's name and description (the intro texts for the intro dialog), its
/// icon and a cell for each task. Its button closes it; the callback given at setup runs when the
/// dialog closes (closing the complete dialog completes the quest).
/// </summary>
public class SVQuestDialog : MonoBehaviour
{
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UISprite QuestIcon;
	public SVButtonCallDelegate CloseButton;
	public UIGrid TaskGrid;
	public QuestStatusDialogCell TaskCellPrefab;

	public ProtoQuest Quest { get; private set; }

	public SVQuestDialogType DialogType { get; private set; }

	private Action _callback;

	public void Setup(ProtoQuest quest, SVQuestDialogType dialogType, Action callback)
	{
		Quest = quest;
		DialogType = dialogType;
		_callback = callback;
		bool intro = dialogType == SVQuestDialogType.INTRO;
		if (TitleLabel != null)
		{
			TitleLabel.text = intro ? quest.GetQuestIntroName() : quest.GetQuestName();
		}
		if (DescriptionLabel != null)
		{
			DescriptionLabel.text = intro ? quest.GetQuestIntroDescription() : quest.GetQuestDescription();
		}
		if (QuestIcon != null)
		{
			UIHelper.SetIcon(quest.questIcon, QuestIcon);
		}
		if (TaskGrid != null && TaskCellPrefab != null)
		{
			foreach (ProtoQuestTask task in quest.tasks)
			{
				QuestStatusDialogCell cell = NGUITools.AddChild(TaskGrid.gameObject, TaskCellPrefab.gameObject).GetComponent<QuestStatusDialogCell>();
				cell.Setup(task, System.Array.IndexOf(quest.tasks, task));
			}
			TaskGrid.Reposition();
		}
		if (CloseButton != null)
		{
			CloseButton.OnActivateMethod = button => SVUIManager.Instance.CloseDialog(gameObject);
		}
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog != null)
		{
			dialog.CloseDelegate += OnClosed;
		}
	}

	private void OnClosed()
	{
		Action callback = _callback;
		_callback = null;
		if (callback != null)
		{
			callback();
		}
	}
}
