/// <summary>
/// View model of one active social boost slot. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialBoostSlotViewModel : ViewModelBase
{
}
