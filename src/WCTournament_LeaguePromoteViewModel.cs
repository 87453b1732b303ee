/// <summary>
/// View model of the league promotion dialog. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WCTournament_LeaguePromoteViewModel : ViewModelBase
{
}
