/// <summary>
/// A working copy of a loot table's drop lists, so that callers can look drops up (and change the
/// copy) without touching the record in the database.
/// </summary>
public class LootTable
{
	public ProtoFixedLootInfo[] fixedDrops;
	public ProtoRandomLootInfo[] randomDrops;
	public ProtoHeroLootInfo[] heroDrops;

	public LootTable(ProtoLootTable table)
	{
		fixedDrops = (ProtoFixedLootInfo[])table.fixedDrops.Clone();
		randomDrops = (ProtoRandomLootInfo[])table.randomDrops.Clone();
		heroDrops = (ProtoHeroLootInfo[])table.heroDrops.Clone();
	}

	/// <summary>
	/// The first drop of itemId: fixed drops first, then, with searchRandomDrops, the random and
	/// hero drops. Null when the table has none.
	/// </summary>
	public ProtoFixedLootInfo FindDrop(string itemId, bool searchRandomDrops)
	{
		foreach (ProtoFixedLootInfo drop in fixedDrops)
		{
			if (drop != null && drop.item == itemId)
			{
				return drop;
			}
		}
		if (searchRandomDrops)
		{
			foreach (ProtoRandomLootInfo drop in randomDrops)
			{
				if (drop != null && drop.item == itemId)
				{
					return drop;
				}
			}
			foreach (ProtoHeroLootInfo drop in heroDrops)
			{
				if (drop != null && drop.item == itemId)
				{
					return drop;
				}
			}
		}
		return null;
	}
}
