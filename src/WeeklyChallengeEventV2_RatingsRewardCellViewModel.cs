using System.Collections.Generic;

/// <summary>
/// View model of one tier reward cell of the weekly challenge ratings reward dialog: initialized
/// with the tier's reward (item id and amount). Its bindable members are resolved by name through
/// ViewModelCacheManager.
/// </summary>
public class WeeklyChallengeEventV2_RatingsRewardCellViewModel : ViewModelBase
{
	private KeyValuePair<string, int> _reward;

	public string RewardId
	{
		get { return _reward.Key; }
	}

	public string Amount
	{
		get { return _reward.Value.ToStringInvariant(); }
	}

	public override void Initialize(ViewModelBase parent = null, params object[] models)
	{
		base.Initialize(parent, models);
		if (models.Length > 0 && models[0] is KeyValuePair<string, int>)
		{
			_reward = (KeyValuePair<string, int>)models[0];
			NotifyPropertyChanged("RewardId");
			NotifyPropertyChanged("Amount");
		}
	}
}
