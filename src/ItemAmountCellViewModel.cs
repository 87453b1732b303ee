/// <summary>
/// View model of a cell that shows an item and its amount.
/// </summary>
public class ItemAmountCellViewModel : ViewModelBase
{
}
