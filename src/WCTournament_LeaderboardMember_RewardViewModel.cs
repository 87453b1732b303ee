/// <summary>
/// View model of one reward shown beside a tournament leaderboard member.
/// </summary>
public class WCTournament_LeaderboardMember_RewardViewModel : ViewModelBase
{
	/// <summary>A reward with the rank it is given for, and whether it is the featured one.</summary>
	public class RewardInfo
	{
		public int Rank;
		public BaseReward Reward;
		public bool IsFeatured;

		public RewardInfo(int rank, BaseReward reward, bool isFeatured)
		{
			Rank = rank;
			Reward = reward;
			IsFeatured = isFeatured;
		}
	}
}
