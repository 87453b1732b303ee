/// <summary>
/// View model for an FTUE step that shows how many of an item the player holds.
/// </summary>
public class FTUEItemCount : ViewModelBase
{
	public string itemId;

	public int Count
	{
		get { return string.IsNullOrEmpty(itemId) ? 0 : InventoryHelper.Currency.GetCount(itemId); }
	}

	public void Refresh()
	{
		NotifyPropertyChanged("Count");
	}
}
