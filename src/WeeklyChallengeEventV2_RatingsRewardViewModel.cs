using System;
using System.Collections.Generic;

/// <summary>
/// View model of the dialog that shows the tier rewards reached in a weekly challenge. Setup gives
/// it one reward per tier, how many of them were attained, and what runs when they are collected.
/// </summary>
public class WeeklyChallengeEventV2_RatingsRewardViewModel : ViewModelBase
{
	private List<KeyValuePair<string, int>> _rewards = new List<KeyValuePair<string, int>>();
	private int _numRewards;
	private Action _onCollect;

	public void Setup(List<KeyValuePair<string, int>> rewards, int numRewards, Action onCollect)
	{
		_rewards = rewards;
		_numRewards = numRewards;
		_onCollect = onCollect;
		NotifyPropertyChanged("Rewards");
		NotifyPropertyChanged("NumRewards");
	}

	public KeyValuePair<string, int>[] Rewards
	{
		get { return _rewards.ToArray(); }
	}

	public int NumRewards
	{
		get { return _numRewards; }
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
