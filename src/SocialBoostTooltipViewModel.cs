/// <summary>
/// View model of the tooltip of a social boost. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialBoostTooltipViewModel : ViewModelBase
{
}
