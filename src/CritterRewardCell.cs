/// <summary>
/// View model of one critter reward.
/// </summary>
public class CritterRewardCell : ViewModelBase
{
}
