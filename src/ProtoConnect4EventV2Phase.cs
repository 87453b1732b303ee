/*
 * One phase of a Connect4 event: an id plus a loot table and a quest, checked by
 * ProtoIdReferenceValidator against ProtoLootTable and ProtoQuest.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoConnect4EventV2Phase {

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string phaseId;
    [ProtoIdReferenceValidator(typeof(ProtoLootTable), true)]
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public string rewardsLootTableId;
    [ProtoIdReferenceValidator(typeof(ProtoQuest), true)]
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public string phaseQuestId;
}
