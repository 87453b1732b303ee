/// <summary>
/// Wrapper for cell of reward items in a order.
/// </summary>
public class VisitorRewardItemCellViewModel: ViewModelBase 
{
	private ItemReward _reward;

	public override void Initialize(ViewModelBase parent, object[] models)
	{
		base.Initialize(parent, models);

		// Only an ItemReward passed as the first model binds the cell; anything else leaves it
		// empty.
		if (models.Length > 0 && models[0] is ItemReward)
		{
			_reward = models[0] as ItemReward;
		}
	}

	public string GetRewardIcon
	{
		get
		{
			if(_reward == null)
				return string.Empty;
            // The icon comes from the reward's proto item; an unbound cell shows an empty icon and
            // an amount of 0.
            return _reward.ProtoItem.icon;
		}
	}

	public int GetAmount
	{
		get
		{
			if(_reward == null)
				return 0;
			return _reward.Quantity;
		}
	}
}
