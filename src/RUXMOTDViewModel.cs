/// <summary>
/// View model of the returning-player message of the day. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class RUXMOTDViewModel : ViewModelBase
{
}
