/// <summary>
/// View model of one reward of the farm scene dialog.
/// </summary>
public class FarmSceneRewardCell : ViewModelBase
{
}
