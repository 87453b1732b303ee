/// <summary>
/// Stage of a crafting job in its workshop's queue; it is saved as its int value, so keep the
/// order.
/// </summary>
public enum CraftingJobState
{
	Idle,
	Working,
	Done,
}
