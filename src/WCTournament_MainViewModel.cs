/// <summary>
/// View model of the main tournament dialog. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WCTournament_MainViewModel : ViewModelBase
{
}
