using UnityEngine;

/// <summary>
/// One achievement of the castle keep dialog: its name, icon and progress towards its steps. Its
/// collect button shows once the achievement is complete and not yet collected, and collects it.
/// </summary>
public class CastleKeepAchievementCard : MonoBehaviour
{
	public UILabel NameLabel;
	public UILabel ProgressLabel;
	public UISprite Icon;
	public SVButtonCallDelegate CollectButton;
	public GameObject CollectedMark;

	public ProtoAchievement Achievement { get; private set; }

	public void Setup(ProtoAchievement achievement)
	{
		Achievement = achievement;
		SVAchievementManager manager = SVAchievementManager.Instance;
		bool complete = manager.IsComplete(achievement.id);
		bool collected = manager.IsCollected(achievement.id);
		int steps = Mathf.Max(1, achievement.steps);
		if (NameLabel != null)
		{
			NameLabel.text = achievement.GetItemName();
		}
		if (ProgressLabel != null)
		{
			long progress = complete ? steps : Mathf.Min(steps, (int)achievement.progress.EvaluateOrDefault(0L));
			ProgressLabel.text = progress.ToStringInvariant() + "/" + steps.ToStringInvariant();
		}
		if (Icon != null)
		{
			UIHelper.SetIcon(achievement.icon, Icon);
		}
		if (CollectButton != null)
		{
			CollectButton.gameObject.SetActive(complete && !collected);
			CollectButton.OnActivateMethod = button =>
			{
				if (SVAchievementManager.Instance.Collect(Achievement.id))
				{
					Setup(Achievement);
				}
			};
		}
		if (CollectedMark != null)
		{
			CollectedMark.SetActive(collected);
		}
	}
}
