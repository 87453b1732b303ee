/// <summary>
/// View model of one level of a critter habitat.
/// </summary>
public class CritterHabitatLevelCell : ViewModelBase
{
}
