/// <summary>
/// A habitat's run stage; a tap feeds it when Idle, rushes it when Active, collects it when Done.
/// </summary>
public enum CritterHabitatState
{
	Idle,
	Active,
	Done,
}
