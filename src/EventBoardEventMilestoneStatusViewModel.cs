/// <summary>
/// View model of one milestone of an event board event.
/// </summary>
public class EventBoardEventMilestoneStatusViewModel : ViewModelBase
{
}
