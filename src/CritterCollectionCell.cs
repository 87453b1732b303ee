/// <summary>
/// View model of one critter cell of the collection.
/// </summary>
public class CritterCollectionCell : ViewModelBase
{
}
