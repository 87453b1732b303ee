/*
 * One task inside a mastery tier: an item and amount, two loot tables, a drop rate and a drain
 * item.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoMasteryTask {

    [ProtoBuf.ProtoMember(1, IsRequired = false)]
    public string itemId;
    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public int amount;
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public string lootTableId;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public float dropRate;
    [ProtoBuf.ProtoMember(5, IsRequired = false)]
    public string drainItemId;
    [ProtoBuf.ProtoMember(6, IsRequired = false)]
    public string lootTableId2;
    /// <summary>
    /// boostId and progress have no ProtoMember, so protobuf-net neither writes nor reads them.
    /// </summary>
    public string boostId;
    public int progress;
}
