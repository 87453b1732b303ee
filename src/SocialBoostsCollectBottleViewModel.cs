/// <summary>
/// View model of the social boost coin bottle collect dialog. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialBoostsCollectBottleViewModel : ViewModelBase
{
}
