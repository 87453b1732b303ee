/// <summary>
/// View model of one reward cell of the returning-player message: models are the item's id and
/// its amount. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class RUXMOTDRewardCellViewModel : ViewModelBase
{
	private string _itemId;
	private int _amount;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		_itemId = models != null && models.Length > 0 ? models[0] as string : null;
		_amount = models != null && models.Length > 1 && models[1] is int ? (int)models[1] : 0;
	}

	public string getIcon
	{
		get
		{
			ProtoInventoryItem item = string.IsNullOrEmpty(_itemId) ? null : SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_itemId);
			return item != null ? item.Icon : string.Empty;
		}
	}

	public string getAmountText
	{
		get { return _amount > 0 ? "x" + _amount : string.Empty; }
	}
}
