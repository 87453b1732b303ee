/// <summary>
/// One slot of a workshop's crafting queue and the state it is in.
/// </summary>
public class CraftingQueueSlotModel
{
	public enum STATE
	{
		Locked,
		Empty,
		Working,
		Done
	}
}
