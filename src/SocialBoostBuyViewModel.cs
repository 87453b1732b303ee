/// <summary>
/// View model of the dialog to buy social boosts. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialBoostBuyViewModel : ViewModelBase
{
}
