/// <summary>
/// Progress of an event task.
/// </summary>
public enum TaskState
{
	Locked,
	InProgress,
	Complete
}
