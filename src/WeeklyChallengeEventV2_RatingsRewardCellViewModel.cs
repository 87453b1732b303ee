/// <summary>
/// View model of one tier reward cell of the weekly challenge ratings reward dialog. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WeeklyChallengeEventV2_RatingsRewardCellViewModel : ViewModelBase
{
}
