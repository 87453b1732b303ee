/// <summary>
/// What a workshop is doing: nothing, working, all done, or locked.
/// </summary>
public enum WorkshopCollectState
{
	None,
	Working,
	AllDone,
	Locked
}
