/// <summary>
/// View model of the weekly challenge reward scroll. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WeeklyChallengeEventV2_RewardScrollViewModel : ViewModelBase
{
}
