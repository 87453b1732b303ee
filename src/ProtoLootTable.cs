/*
 * Serialized loot table of fixed, random and hero drops, plus an icon, a prefab, purchase costs
 * and a comma-separated groups string that Groups splits. The constructor gives each drop list an
 * empty array, so a table without that kind of drop has no null list.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

[ProtoContract()]
[ProtoLootTableValidator()]
[ProtoDerivedFromData(201, typeof(ProtoData))]
public class ProtoLootTable : ProtoData, IProtoLootTable
{
	protected enum Fields
	{
		FIXED_DROPS = 2,
		RANDOM_DROPS = 3,
		HERO_DROPS = 4,
		ICON = 5,
		PREFAB = 6,
		PURCHASE_COSTS = 7,
		GROUPS = 8
	}

	public ProtoLootTable()
	{
		fixedDrops = new ProtoFixedLootInfo[0];
		randomDrops = new ProtoRandomLootInfo[0];
		heroDrops = new ProtoHeroLootInfo[0];
	}
	
	[ProtoMember((int)Fields.FIXED_DROPS, IsRequired = false)]
	public ProtoFixedLootInfo[] fixedDrops;

	[ProtoMember((int)Fields.RANDOM_DROPS, IsRequired = false)]
	public ProtoRandomLootInfo[] randomDrops;

	[ProtoMember((int)Fields.HERO_DROPS, IsRequired = false)]
	public ProtoHeroLootInfo[] heroDrops;
		
	private string _icon;
	[IconReferenceValidator()]
	[ProtoMember((int) Fields.ICON, IsRequired = false)]
	public string icon { set{ _icon = value;} get { return _icon; }}

	private string _prefab;
	[ResourcePathValidator()]
	[ProtoMember((int)Fields.PREFAB, IsRequired = false)]
	public string prefab { set { _prefab = value; } get { return _prefab; } }

	private KeyValuePair<string,int>[] _costs;
	/// <summary>
	/// The validator checks each pair's key as a ProtoInventoryItem id.
	/// </summary>
	[ProtoMember((int)Fields.PURCHASE_COSTS), ProtoIdArrayReferenceValidator(typeof(ProtoInventoryItem), true)]
	public KeyValuePair<string,int>[] purchaseCosts
	{
		get { return _costs; }
		set { _costs = value; }
	}

	private string _groups;
	[ProtoMember((int)Fields.GROUPS, IsRequired = false)]
	public string groups
	{ 
		get { return _groups; }
		set { _groups = value; }
	}

	/// <summary>
	/// Splits on commas with no trimming or removal of empty entries: "a, b" gives "a" and " b",
	/// and "a,,b" gives three entries. Null or empty groups returns null, not an empty array.
	/// </summary>
	public string[] Groups
	{
		get
		{
			if (!string.IsNullOrEmpty(groups))
			{
				return groups.Split(',');
			}
			return null;
		}
	}
}
