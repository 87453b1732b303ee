/// <summary>
/// View model of the social boost bar. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialBoostBarViewModel : ViewModelBase
{
}
