/// <summary>
/// View model of a list of boost rewards; its screen binds to it by name.
/// </summary>
public class BoostRewardListViewModel : ViewModelBase
{
}
