/*
 * One tier of a mastery: a boost modifier type, two loot tables, its tasks and a reward icon.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoMasteryTier {

    /// <summary>
    /// tasks starts empty rather than null.
    /// </summary>
    public ProtoMasteryTier() {
      tasks = new ProtoMasteryTask[0];
    }
    [ProtoBuf.ProtoMember(1, IsRequired = false)]
    public BoostModifierType boostType;
    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string lootTableId;
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public ProtoMasteryTask[] tasks;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public string rewardIcon;
    [ProtoBuf.ProtoMember(5, IsRequired = false)]
    public string lootTableId2;
    /// <summary>
    /// boostId, complete and num have no ProtoMember and are left out of serialization.
    /// </summary>
    public string boostId;
    public bool complete;
    public int num;
}
