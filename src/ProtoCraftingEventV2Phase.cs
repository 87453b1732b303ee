/*
 * One crafting event phase: a main quest and sub-phase quests, a reward loot table, a buy-through
 * discount, adaptive tuning given both as an id and as an embedded object, and an unlock
 * expression with a price.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoCraftingEventV2Phase {

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string phaseId;
    [ProtoIdReferenceValidator(typeof(ProtoLootTable), true, null)]
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public string rewardsLootTableId;
    [ProtoIdReferenceValidator(typeof(ProtoQuest), true, null)]
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public string phaseQuestId;
    [ProtoIdArrayReferenceValidator(typeof(ProtoQuest), false, null)]
    [ProtoBuf.ProtoMember(6, IsRequired = false)]
    public string[] subPhaseQuestIds;
    /// <summary>
    /// The range starts at 0f, so negative discounts fall outside it.
    /// </summary>
    [FloatRangeValidator(0f, float.MaxValue)]
    [ProtoBuf.ProtoMember(7, IsRequired = false)]
    public float buyThroughDiscount;
    [ProtoBuf.ProtoMember(8, IsRequired = false)]
    public string adaptiveTuningId;
    [ProtoBuf.ProtoMember(9, IsRequired = false)]
    public ProtoCraftingEventV2AdaptiveTuning adaptiveTuning;
    [ProtoBuf.ProtoMember(10, IsRequired = false)]
    public ProtoExpression unlockExpression;
    [ProtoBuf.ProtoMember(11, IsRequired = false)]
    public int unlockPrice;
}
