/// <summary>
/// View model of the social boost activation dialog. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialBoostActivationViewModel : ViewModelBase
{
}
