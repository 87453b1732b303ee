/// <summary>
/// View model of the tournament leaderboard. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WCTournament_LeaderboardViewModel : ViewModelBase
{
}
