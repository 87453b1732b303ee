/// <summary>
/// What a task cell shows: its default look, with items in hand, fulfilled, or fulfilled with help.
/// </summary>
public enum CellContentState
{
	Default,
	Default_HasItems,
	Fulfilled,
	Fulfilled_Help
}
