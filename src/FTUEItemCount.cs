/// <summary>
/// View model for an FTUE step that shows how many of an item the player holds.
/// </summary>
public class FTUEItemCount : ViewModelBase
{
}

