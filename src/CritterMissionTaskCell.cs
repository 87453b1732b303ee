/// <summary>
/// View model of one task of a critter mission.
/// </summary>
public class CritterMissionTaskCell : ViewModelBase
{
}
