/// <summary>
/// View model of a heart of a critter habitat's level-up.
/// </summary>
public class CritterLevelupHeartCell : ViewModelBase
{
}
