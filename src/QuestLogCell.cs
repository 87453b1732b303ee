using UnityEngine;

/// <summary>
/// One quest in the quest log: its name, icon and task progress. A tap shows the quest's dialog
/// and makes it the log's selected quest.
/// </summary>
public class QuestLogCell : MonoBehaviour
{
	public UILabel NameLabel;
	public UILabel ProgressLabel;
	public UISprite Icon;

	public ProtoQuest Quest { get; private set; }

	public void Setup(ProtoQuest quest)
	{
		Quest = quest;
		if (NameLabel != null)
		{
			NameLabel.text = quest.GetQuestName();
		}
		if (ProgressLabel != null)
		{
			SVQuestManager quests = SVQuestManager.Instance;
			ProgressLabel.text = quests.GetTotalTaskProgress(quest).ToStringInvariant() + "/" + quests.GetTotalTaskAmount(quest).ToStringInvariant();
		}
		if (Icon != null)
		{
			UIHelper.SetIcon(quest.questIcon, Icon);
		}
	}

	private void OnClick()
	{
		if (Quest != null)
		{
			QuestLog.SetLastSelectedQuest(Quest);
			SVQuestManager.Instance.ShowDialog(Quest.id, null);
		}
	}
}
