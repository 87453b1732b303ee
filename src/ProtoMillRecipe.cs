/*
 * Serialized mill recipe with input costs as item-id and int pairs, a wait time, a loot table or a
 * single loot item, an unlock level and a visibility expression, tagged 1 to 6.
 */
using ProtoBuf;
using System.Collections.Generic;

[ProtoContract()]
public class ProtoMillRecipe
{
	protected enum Fields
	{
		COSTS = 1,
		TIME = 2,
		LOOT = 3,
		ITEM = 4,
		UNLOCKED_LEVEL = 5,
		VISIBLE_EXPRESSION = 6,
		LAST
	}

	private KeyValuePair<string, int>[] _costs;
	/// <summary>
	/// The validator checks each pair's key as a ProtoInventoryItem id.
	/// </summary>
	[ProtoMember((int)Fields.COSTS), ProtoIdArrayReferenceValidator(typeof(ProtoInventoryItem), true)]
	public KeyValuePair<string, int>[] costs
	{
		get { return _costs; }
		set { _costs = value; }
	}

	[ProtoMember((int)Fields.TIME, IsRequired=false)]
	public int waitTime;

	[ProtoMember((int)Fields.LOOT, IsRequired=false), ProtoIdReferenceValidator(typeof(ProtoLootTable), true)]
	public string lootTableId;
	
	[ProtoMember((int)Fields.ITEM, IsRequired=false), ProtoIdReferenceValidator(typeof(ProtoInventoryItem))]
	public string lootItem;

	/// <summary>
	/// Defaults to 0 when absent from the data.
	/// </summary>
	[ProtoMember((int)Fields.UNLOCKED_LEVEL, IsRequired=false)]
	public int levelUnlock;
	
	private ProtoExpression _visible;
	[ProtoMember((int)Fields.VISIBLE_EXPRESSION, IsRequired=false)]
	public ProtoExpression visibleExpression
	{
		get { return _visible; }
		set { _visible = value;	}
	}
}
