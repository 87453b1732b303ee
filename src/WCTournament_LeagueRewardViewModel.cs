/// <summary>
/// View model of a league reward of the tournament dialog. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WCTournament_LeagueRewardViewModel : ViewModelBase
{
}
