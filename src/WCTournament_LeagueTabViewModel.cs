/// <summary>
/// View model of the league tab of the tournament dialog. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WCTournament_LeagueTabViewModel : ViewModelBase
{
}
