/// <summary>
/// Progress of an event phase.
/// </summary>
public enum PhaseStates
{
	Unlocked,
	InProgress,
	Complete
}
