/// <summary>
/// A record that gives loot like a loot table.
/// </summary>
public interface IProtoLootTable
{
}
