using UnityEngine;

/// <summary>
/// Shown after a watch-to-earn video has been watched: the reward that the video earned.
/// </summary>
public class WatchToEarnRewardDialog : MonoBehaviour
{
	public UISprite RewardIcon;
	public UILabel AmountLabel;

	private WatchToEarnRewards _reward;
	private string _platform;

	public void Initialize(WatchToEarnRewards reward, string platform)
	{
		_reward = reward;
		_platform = platform;

		if (_reward == null)
		{
			return;
		}
		ProtoInventoryItem item = ItemManager.Instance.GetItem(_reward.RewardName);
		if (item != null && RewardIcon != null)
		{
			UIHelper.SetIcon(item.Icon, RewardIcon);
		}
		if (AmountLabel != null)
		{
			AmountLabel.text = _reward.Amount.ToStringInvariant();
		}
	}
}
