/// <summary>
/// View model of one reward cell of the returning-player message. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class RUXMOTDRewardCellViewModel : ViewModelBase
{
}
