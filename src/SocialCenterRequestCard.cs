/// <summary>
/// View model of a request card of the social center. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialCenterRequestCard : ViewModelBase
{
}
