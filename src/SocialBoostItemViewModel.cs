/// <summary>
/// View model of one social boost item of the boosts list. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialBoostItemViewModel : ViewModelBase
{
}
