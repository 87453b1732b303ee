/// <summary>
/// View model of the social boosts message of the day. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialBoostsMOTDViewModel : ViewModelBase
{
}
