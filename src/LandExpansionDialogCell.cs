/// <summary>
/// View model of one cell of the land expansion dialog: a reward of the expansion, its icon and
/// amount.
/// </summary>
public class LandExpansionDialogCell : ViewModelBase
{
	public UISprite Icon;
	public UILabel AmountLabel;

	public string ItemId { get; private set; }

	public int Amount { get; private set; }

	public void Setup(string itemId, int amount)
	{
		ItemId = itemId;
		Amount = amount;
		Initialize();
		ProtoInventoryItem item = ItemManager.Instance.GetItem(itemId);
		if (Icon != null && item != null)
		{
			UIHelper.SetIcon(item.Icon, Icon);
		}
		if (AmountLabel != null)
		{
			AmountLabel.text = amount.ToStringInvariant();
		}
	}
}
