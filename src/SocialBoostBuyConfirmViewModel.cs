/// <summary>
/// View model of the social boost purchase confirmation. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialBoostBuyConfirmViewModel : ViewModelBase
{
}
