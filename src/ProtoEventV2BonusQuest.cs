/*
 * A bonus quest of an event: quest id, loot table, an auto-grant flag and a quest type kept as a
 * plain int.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoEventV2BonusQuest {

    [ProtoBuf.ProtoMember(1, IsRequired = false)]
    public string questId;
    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string lootTableId;
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public bool autoGrantReward;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public int questType;
}
