/// <summary>
/// View model of one habitat cell of the critter collection.
/// </summary>
public class CritterHabitatCell : ViewModelBase
{
}
