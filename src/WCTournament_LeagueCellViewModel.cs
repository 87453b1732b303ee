/// <summary>
/// View model of one league cell of the tournament dialog. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WCTournament_LeagueCellViewModel : ViewModelBase
{
}
