/*
 * A co-op event as a ProtoEventV2 subtype that also implements IProtoCoopChallengeGroup, holding
 * challenges, their themes, a mega reward condition and loot table, an event point item and a set
 * of dialog names. Every member here is an auto-property, including overrides of three base dialog
 * properties.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
[ProtoDerivedFromData(0xEE, typeof(ProtoEventV2))]
public class ProtoCoopEventV2 : ProtoEventV2, IProtoCoopChallengeGroup {

    [ProtoBuf.ProtoMember(1000, IsRequired = false)]
    public ProtoCoopChallenge[] challenges { get; set; }
    [ProtoBuf.ProtoMember(1001, IsRequired = false)]
    public ProtoCoopChallengeTheme[] themes { get; set; }
    [ProtoBuf.ProtoMember(1002, IsRequired = false)]
    public ProtoExpression megaRewardWinCondition { get; set; }
    [ProtoBuf.ProtoMember(1003, IsRequired = false)]
    public string megaRewardLootTableId { get; set; }
    [ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
    [ProtoBuf.ProtoMember(1004, IsRequired = false)]
    public string eventPointItemId { get; set; }
    [ProtoBuf.ProtoMember(1005, IsRequired = false)]
    public string currentChallengeZRuntime { get; set; }
    /// <summary>
    /// These overrides keep the base member numbers 100–102; the base declarations of GemDialog and
    /// CleanupDialog carry ProtoUIPrefabValidator attributes that these overriding declarations do
    /// not restate.
    /// </summary>
    [ProtoBuf.ProtoMember(100, IsRequired = false)]
    public override string GemDialog { get; set; }
    [ProtoBuf.ProtoMember(101, IsRequired = false)]
    public override string RewardDialog { get; set; }
    [ProtoBuf.ProtoMember(102, IsRequired = false)]
    public override string CleanupDialog { get; set; }
    [ProtoBuf.ProtoMember(1100, IsRequired = false)]
    public string ChallengeRewardDialog { get; set; }
    [ProtoBuf.ProtoMember(1101, IsRequired = false)]
    public string ChallengeLostDialog { get; set; }
    [ProtoBuf.ProtoMember(1102, IsRequired = false)]
    public string BoostDialog { get; set; }
    [ProtoBuf.ProtoMember(1103, IsRequired = false)]
    public string PrizeBoxDialog { get; set; }
}
