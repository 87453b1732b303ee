/// <summary>
/// What a mill is doing: idle, producing, or done with goods to collect.
/// </summary>
public enum MillStageState
{
	Idle,
	Active,
	Done
}
