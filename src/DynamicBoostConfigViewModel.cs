/// <summary>
/// View model of one boost configuration.
/// </summary>
public class DynamicBoostConfigViewModel : ViewModelBase
{
}
