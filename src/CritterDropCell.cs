/// <summary>
/// View model of a cell that shows a critter's drop.
/// </summary>
public class CritterDropCell : ViewModelBase
{
}
