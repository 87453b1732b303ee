/// <summary>
/// The reward offered for watching an ad: an item and its amount.
/// </summary>
public class WatchToEarnRewards
{
	public WatchToEarnRewards(string rewardName, int amount)
	{
		RewardName = rewardName;
		Amount = amount;
	}

	public string RewardName { get; private set; }

	public int Amount { get; private set; }
}
