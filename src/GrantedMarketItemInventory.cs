/// <summary>
/// The market items granted to the player for free (rewards, event prizes, MECO grants) that wait
/// to be placed. Taking one out to place it counts it as used, under "&lt;item&gt;.used" in the
/// same inventory, so the record is saved with the counts.
/// </summary>
public class GrantedMarketItemInventory : SVInventory
{
	private const string kUsedSuffix = ".used";

	public GrantedMarketItemInventory(string name)
		: base(name)
	{
	}

	public override bool Remove(string itemName, int amount, string reason = "", string description = null)
	{
		if (!base.Remove(itemName, amount, reason, description))
		{
			return false;
		}
		if (amount > 0)
		{
			base.Add(itemName + kUsedSuffix, amount, reason, true, description, false);
		}
		return true;
	}

	/// <summary>
	/// True once a granted copy of the item has been taken out and placed.
	/// </summary>
	public bool IsItemUsed(string itemName)
	{
		return GetCount(itemName + kUsedSuffix) > 0;
	}

	private static GrantedMarketItemInventory Current
	{
		get { return InventoryHelper.GrantedMarketItems; }
	}

	/// <summary>
	/// Expression function isGranted(itemId): a granted copy of the item is waiting or was used.
	/// </summary>
	public static object isGranted(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isGranted", args, new string[] { "itemId" });
		GrantedMarketItemInventory inventory = Current;
		string itemName = (string)args[0];
		return inventory != null && (inventory.GetCount(itemName) > 0 || inventory.IsItemUsed(itemName));
	}

	/// <summary>
	/// Expression function isGrantedItemUsed(itemId).
	/// </summary>
	public static object isGrantedItemUsed(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isGrantedItemUsed", args, new string[] { "itemId" });
		GrantedMarketItemInventory inventory = Current;
		return inventory != null && inventory.IsItemUsed((string)args[0]);
	}
}
