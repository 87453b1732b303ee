/// <summary>
/// View model of the window that picks a feed for a critter habitat.
/// </summary>
public class CritterHabitatFeedWindow : ViewModelBase
{
}
