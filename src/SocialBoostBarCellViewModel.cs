/// <summary>
/// View model of one cell of the social boost bar. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialBoostBarCellViewModel : ViewModelBase
{
}
