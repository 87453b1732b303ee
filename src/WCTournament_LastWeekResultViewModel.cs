/// <summary>
/// View model of last week's tournament result. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WCTournament_LastWeekResultViewModel : ViewModelBase
{
}
