/// <summary>
/// View model of one boost reward; its cell binds to it by name.
/// </summary>
public class BoostRewardViewModel : ViewModelBase
{
}
