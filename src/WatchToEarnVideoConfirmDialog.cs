using UnityEngine;

/// <summary>
/// Asks before a watch-to-earn video plays, showing what it will earn. AdsPlatformManager only
/// prepares the ad when it opens this dialog; the confirm button starts the video.
/// </summary>
public class WatchToEarnVideoConfirmDialog : MonoBehaviour
{
	public UISprite RewardIcon;
	public UILabel AmountLabel;

	private string _type;
	private WatchToEarnRewards _reward;
	private string _platform;

	public void Initialize(string type, WatchToEarnRewards reward, string platform)
	{
		_type = type;
		_reward = reward;
		_platform = platform;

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

	/// <summary>The confirm button: closes the dialog and plays the video.</summary>
	public void OnConfirm()
	{
		SVUIManager.Instance.CloseDialog(gameObject);
		AdsPlatformManager.Instance.ShowVideoAd(_type, false, _platform);
	}
}
