/// <summary>
/// View model of the list of a club's top social boost contributors. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialBoostTopContributorsViewModel : ViewModelBase
{
}
