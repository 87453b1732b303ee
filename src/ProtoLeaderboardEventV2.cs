/*
 * A leaderboard event as a ProtoEventV2 subtype implementing IProtoLeaderboardStageGroup, with
 * leaderboard stages and an event points item.
 */
using ProtoBuf;
using UnityEngine;

[ProtoLeaderboardEventV2Validator]
[ProtoBuf.ProtoContract]
[ProtoDerivedFromData(0xF0, typeof(ProtoEventV2))]
public class ProtoLeaderboardEventV2 : ProtoEventV2, IProtoLeaderboardStageGroup {

    [ProtoBuf.ProtoMember(1000, IsRequired = false)]
    public ProtoLeaderboardStage[] leaderboardStages { get; set; }
    [ProtoTooltipDescription("Reference to the Event Points INventory Item")]
    [ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
    [ProtoBuf.ProtoMember(1002, IsRequired = false)]
    public string eventPointsItemId;
    /// <summary>
    /// leaderboards has no ProtoMember, so protobuf-net neither writes nor reads it.
    /// </summary>
    public ProtoLeaderboard[] leaderboards;
}
