/// <summary>
/// The recommended page of the social center; its cards (such as SocialCenterCodeCard) keep it as their parent. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialCenterRecommendedContent : ViewModelBase
{
}
