/// <summary>
/// View model of the button that shows a message of the day again. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class MotdRepopButton : ViewModelBase
{
}
