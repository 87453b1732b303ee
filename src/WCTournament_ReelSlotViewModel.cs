/// <summary>
/// View model of one slot of the tournament reward reel. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WCTournament_ReelSlotViewModel : ViewModelBase
{
}
