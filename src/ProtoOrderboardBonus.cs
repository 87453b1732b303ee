/*
 * An orderboard bonus record: total xp, a fill count, a buy-through cost, rewards and a level.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
[ProtoDerivedFromData(0xE8, typeof(ProtoData))]
public class ProtoOrderboardBonus : ProtoData {

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public int totalXP;
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public int numberofFills;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public int buythroughCost;
    [ProtoBuf.ProtoMember(5, IsRequired = false)]
    public ProtoOrderboardBonusReward[] rewards;
    [ProtoBuf.ProtoMember(6, IsRequired = false)]
    public int level;
    /// <summary>
    /// The three runtime fields have no ProtoMember, so protobuf-net does not serialize them.
    /// </summary>
    public int runtimeProgress;
    public int runtimeNumberOfFills;
    public float runtimeTimeUntilExpiry;
}
