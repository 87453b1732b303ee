/// <summary>
/// View model of the epic social boosts message of the day. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class SocialBoostsEpicMOTDViewModel : ViewModelBase
{
}
