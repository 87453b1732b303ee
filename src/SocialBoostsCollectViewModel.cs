/// <summary>
/// View model of the dialog that collects social boost rewards. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialBoostsCollectViewModel : ViewModelBase
{
}
