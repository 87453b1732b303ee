/// <summary>
/// View model of the button that shows the returning-player message again. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class RUXMOTDRepopButton : ViewModelBase
{
}
