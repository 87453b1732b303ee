/// <summary>
/// The data of one critter cell of the critter collection.
/// </summary>
public class CritterCollectionCellModel
{
}
