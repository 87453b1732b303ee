/// <summary>
/// Which login series is running: none, the regular one or the paid one.
/// </summary>
public enum LoginSeriesRewardType
{
	None,
	Regular,
	Paid
}
