/// <summary>
/// View model of an event's clean-up dialog, which tells of the event items taken away when the
/// event ended.
/// </summary>
public class ItemsCleanedUpViewModel : ViewModelBase
{
}
