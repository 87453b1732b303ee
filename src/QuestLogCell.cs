using UnityEngine;

/// <summary>
/// One quest in the quest log. A tap shows the quest's dialog.
/// </summary>
public class QuestLogCell : MonoBehaviour
{
	public ProtoQuest Quest { get; private set; }

	private void OnClick()
	{
		if (Quest != null)
		{
			SVQuestManager.Instance.ShowDialog(Quest.id, null);
		}
	}
}
