/*
 * A treasure hunt tool: its inventory item, a search time both as an int and as an expression, and
 * a loot table.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoTreasureHuntTool {

    [ProtoIdReferenceValidator(typeof(ProtoInventoryItem), false)]
    [ProtoBuf.ProtoMember(1, IsRequired = false)]
    public string tool;
    /// <summary>
    /// searchTime and lootTableId are IsRequired and written even when they hold their default
    /// value.
    /// </summary>
    [ProtoBuf.ProtoMember(2, IsRequired = true)]
    public int searchTime { get; set; }
    [ProtoIdReferenceValidator(typeof(ProtoLootTable), false)]
    [ProtoBuf.ProtoMember(3, IsRequired = true)]
    public string lootTableId { get; set; }
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public ProtoExpression searchTimeExpression { get; set; }
}
