/// <summary>
/// View model of one cell of the top social boost contributors list. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialBoostTopContributorCell : ViewModelBase
{
}
