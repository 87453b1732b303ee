using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// View model of the dialog that shows the tier rewards reached in a weekly challenge. Setup gives
/// it every tier's reward, how many of them (from the first tier) were reached and so are paid, and
/// what runs when they are collected; Rewards lists the ones paid, one cell a tier.
/// </summary>
public class WeeklyChallengeEventV2_RatingsRewardViewModel : ViewModelBase
{
	private Action _onCollect;
	private List<KeyValuePair<string, int>> _rewards = new List<KeyValuePair<string, int>>();

	public List<KeyValuePair<string, int>> Rewards
	{
		get { return _rewards; }
	}

	public void Setup(List<KeyValuePair<string, int>> rewards, int numRewards, Action onCollect)
	{
		_rewards = rewards.Take(numRewards).ToList();
		_onCollect = onCollect;
		NotifyPropertyChanged("Rewards");
	}

	/// <summary>The collect button: runs the collect action once.</summary>
	public void Collect()
	{
		Action onCollect = _onCollect;
		_onCollect = null;
		if (onCollect != null)
		{
			onCollect();
		}
	}
}
