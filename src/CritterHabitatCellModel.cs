/// <summary>
/// The data of one habitat cell of the critter collection.
/// </summary>
public class CritterHabitatCellModel
{
}
