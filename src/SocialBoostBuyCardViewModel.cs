/// <summary>
/// View model of one card of the social boost buy dialog. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialBoostBuyCardViewModel : ViewModelBase
{
}
