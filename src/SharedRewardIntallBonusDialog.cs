using UnityEngine;

/// <summary>
/// Shows a reward the player earned because a friend installed the game through their share.
/// The collect button redeems it through VilleRewardManager and closes the dialog.
/// </summary>
public class SharedRewardIntallBonusDialog : MonoBehaviour
{
	public UISprite RewardIcon;
	public UILabel AmountLabel;

	private VilleReward _reward;

	public void Setup(VilleReward reward)
	{
		_reward = reward;
		ProtoInventoryItem item = ItemManager.Instance.GetItem(reward.ItemId);
		if (item != null && RewardIcon != null)
		{
			UIHelper.SetIcon(item.Icon, RewardIcon);
		}
		if (AmountLabel != null)
		{
			AmountLabel.text = reward.GetAmount().ToStringInvariant();
		}
	}

	/// <summary>The collect button.</summary>
	public void OnCollect()
	{
		VilleReward reward = _reward;
		_reward = null;
		if (reward != null && VilleRewardManager.Instance != null)
		{
			VilleRewardManager.Instance.RedeemInstallReward(reward, null);
		}
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}
