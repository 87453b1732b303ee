/// <summary>
/// View model of one reward slot of the weekly challenge reward scroll. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WeeklyChallengeEventV2_RewardSlotViewModel : ViewModelBase
{
}
