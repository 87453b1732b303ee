/*
 * Describes a Connect4 event as a ProtoEventV2 subtype, adding phases, offer set names, an event
 * points item and three reward tiers keyed 1x, 2x and 3x. Its own members are numbered from 1000,
 * apart from the base class numbers 2–12 and 100–104, and ProtoConnect4EventV2Validator is
 * attached to the whole record.
 */
using ProtoBuf;
using UnityEngine;

[ProtoConnect4EventV2Validator]
[ProtoBuf.ProtoContract]
[ProtoDerivedFromData(0xF6, typeof(ProtoEventV2))]
public class ProtoConnect4EventV2 : ProtoEventV2 {

    [ProtoBuf.ProtoMember(1000, IsRequired = false)]
    public ProtoConnect4EventV2Phase[] phases;
    [ProtoBuf.ProtoMember(1001, IsRequired = false)]
    public string[] offerSets;
    [ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
    [ProtoBuf.ProtoMember(1002, IsRequired = false)]
    public string eventPointsItem;
    [ProtoBuf.ProtoMember(1003, IsRequired = false)]
    public string OrderBoardDialog;
    /// <summary>
    /// The three point rewards and three prize box items are IsRequired, so protobuf-net writes
    /// them even when they hold their default value; the point values are also validated as
    /// non-negative.
    /// </summary>
    [ProtoBuf.ProtoMember(1004, IsRequired = true)]
    [ProtoValidateNonNegativeInt32]
    public int pointsReward1x;
    [ProtoBuf.ProtoMember(1005, IsRequired = true)]
    [ProtoValidateNonNegativeInt32]
    public int pointsReward2x;
    [ProtoBuf.ProtoMember(1006, IsRequired = true)]
    [ProtoValidateNonNegativeInt32]
    public int pointsReward3x;
    [ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
    [ProtoBuf.ProtoMember(1007, IsRequired = true)]
    public string prizeBoxReward1x;
    [ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
    [ProtoBuf.ProtoMember(1008, IsRequired = true)]
    public string prizeBoxReward2x;
    [ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
    [ProtoBuf.ProtoMember(1009, IsRequired = true)]
    public string prizeBoxReward3x;
    [ProtoBuf.ProtoMember(1010, IsRequired = false)]
    public ProtoConnect4SubReward[] subRewards;
    [ProtoBuf.ProtoMember(1011, IsRequired = false)]
    public string sideQuestLine;
}
