/*
 * Shows one order task: the required quantity, how many the player holds, and the item's icon, 3D
 * visual, prefab path and text tokens. Initialize reads the inventory count and proto data once,
 * so InventoryAmount and HasEnoughItems are snapshots until Initialize runs again. An empty task,
 * as used for padding, skips both lookups, leaving the item strings empty.
 */
using UnityEngine;

public class OrderTaskCellViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;
	
	protected OrderTask _task;
	protected ProtoInventoryItem _inventoryItem;
	protected int _inventoryAmount;
	
	protected const string INVENTORY_AMT_PROPERTY= "InventoryAmount";
	protected const string TASK_AMT_PROPERTY = "TaskAmount";
	protected const string HAS_ENOUGH_PROPERTY = "HasEnoughItems";
	
	private const string EMPTY_TASK_PROPERTY = "IsEmptyTask";
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		if(models.Length < REQUIRED_ARGUMENT_COUNT || 
		   !(models[0] is OrderTask) ||
		   models[0] == null)
		{
			return;
		}
		
		_task = models[0] as OrderTask;		
		
		// Empty tasks have no item to look up, so _inventoryAmount keeps its earlier value, which
		// is 0 on a fresh instance.
		if(!_task.IsEmptyTask)
		{
			SVInventory inventory = InventoryHelper.Currency;
			
			_inventoryAmount = inventory.GetCount(_task.ItemId);
			
			_inventoryItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_task.ItemId);
		}
		
		base.Initialize(parent, models);
		// Every property is notified because a new task can change any of them.
		NotifyAllPropertiesChanged();
	}
	
	public int InventoryAmount
	{
		get { return _inventoryAmount; }
	}

	public int TaskAmount
	{
		// There is no null check, so this throws if Initialize never accepted a task.
		get { return _task.Quantity; }
	}
	
	public string SpriteName
	{
		get { return (_inventoryItem != null) ? _inventoryItem.Icon : string.Empty; }
	}
	
	public string ItemId
	{
		get { return (_inventoryItem != null) ? _inventoryItem.id : string.Empty; }
	}
	
	public string Optional3DVisualPath
	{
		get { return (_inventoryItem != null) ? _inventoryItem.visual3D : string.Empty; }
	}
	
	public string IconPrefabPath
	{
		get { return (_inventoryItem != null) ? _inventoryItem.iconPrefab : string.Empty; }
	}
	
	public string ItemNameToken
	{
		get { return (_inventoryItem != null) ? _inventoryItem.GetItemName() : string.Empty; }
	}
	
	public string ItemHintToken
	{
		get { return (_inventoryItem != null) ? _inventoryItem.GetHintText() : string.Empty; }
	}

	public bool HasEnoughItems
	{
		// For example, holding 3 against a required 5 gives false. Reading 0 against a quantity of
		// 0 gives true.
		get { return InventoryAmount >= TaskAmount; }
	}
		
	public bool IsEmptyTask
	{
		get { return _task.IsEmptyTask; }
	}
}
