/// <summary>
/// View model of one slot of a workshop's crafting queue; its cell binds to it by name.
/// </summary>
public class CraftingQueueSlotViewModel : ViewModelBase
{
}
