/// <summary>
/// View model of a recommended-friend card of the social center. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialCenterRecommendedCard : ViewModelBase
{
}
