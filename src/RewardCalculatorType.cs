/// <summary>
/// How an order reward calculator turns an order into its reward.
/// </summary>
public enum RewardCalculatorType
{
	xpRatio
}
