/// <summary>
/// View model of the tournament score history. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WCTournament_ScoreHistoryViewModel : ViewModelBase
{
}
