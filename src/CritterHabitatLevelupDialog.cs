/// <summary>
/// View model of the dialog shown when a critter habitat levels up; it is initialized with the habitat's data, the level reached and its number.
/// </summary>
public class CritterHabitatLevelupDialog : ViewModelBase
{
}
