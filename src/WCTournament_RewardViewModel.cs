/// <summary>
/// View model of the dialog that hands out last week's tournament reward. It is initialized with
/// the event context and the leaderboard snapshot; its bindable members are resolved by name through
/// ViewModelCacheManager.
/// </summary>
public class WCTournament_RewardViewModel : ViewModelBase
{
	/// <summary>Seconds the dialog's reward presentation runs before the collect completes.</summary>
	public float rewardDelay;

	public float GetRewardDelay()
	{
		return rewardDelay;
	}
}
