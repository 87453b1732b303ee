using System;
using System.Collections.Generic;

/// <summary>
/// View model of the dialog that shows the tier rewards reached in a weekly challenge. Setup gives
/// it what runs when they are collected.
/// </summary>
public class WeeklyChallengeEventV2_RatingsRewardViewModel : ViewModelBase
{
	private Action _onCollect;

	public void Setup(List<KeyValuePair<string, int>> rewards, int numRewards, Action onCollect)
	{
		_onCollect = onCollect;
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
