using UnityEngine;

/// <summary>
/// One quest in the quest log: its name and icon. A tap shows the quest's dialog.
/// </summary>
public class QuestLogCell : MonoBehaviour
{
	public UILabel NameLabel;

	public UISprite Icon;

	public ProtoQuest Quest { get; private set; }

	public void Setup(ProtoQuest quest)
	{
		Quest = quest;
		if (NameLabel != null)
		{
			NameLabel.text = quest.GetQuestName();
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
			SVQuestManager.Instance.ShowDialog(Quest.id, null);
		}
	}
}
