/// <summary>
/// View model of one member row of the tournament leaderboard. Its bindable members are resolved
/// by name through ViewModelCacheManager.
/// </summary>
public class WCTournament_LeaderboardMemberViewModel : ViewModelBase
{
	/// <summary>Whose row this is, which picks the row's look.</summary>
	public enum PlayerType
	{
		Self,
		Friend,
		Other
	}
}
