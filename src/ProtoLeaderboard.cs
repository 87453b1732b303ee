/*
 * A leaderboard record with start and end expressions, a server key, a tier selector expression,
 * reward tiers and an inventory point item. LeaderboardServerKey joins the stored key with the
 * evaluated suffix expression.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
[ProtoDerivedFromData(0xF1, typeof(ProtoData))]
public class ProtoLeaderboard : ProtoData {

    [ProtoExpressionValidator]
    [ProtoBuf.ProtoMember(1, IsRequired = false)]
    public ProtoExpression startTime;
    [ProtoExpressionValidator]
    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public ProtoExpression endTime;
    [ProtoTooltipDescription("The leaderboard template name followed by a unique string (Eg. Event019_stage1---test)\n Template name is in zMake/Setup/leaderboardsConfigV2.json")]
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public string leaderboardServerKey;
    [ProtoTooltipDescription("Expression to determine the possible leaderboard tiers the player can be in")]
    [ProtoExpressionValidator]
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public ProtoExpression tierSelector;
    [ProtoClassArrayReferenceValidator(typeof(ProtoLeaderboardRewardTier), false)]
    [ProtoBuf.ProtoMember(6, IsRequired = false)]
    public ProtoLeaderboardRewardTier[] rewardTiers;
    [ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
    [ProtoBuf.ProtoMember(7, IsRequired = false)]
    public string inventoryPointKey;
    [ProtoTooltipDescription("Optional Expression to determine the numerical suffix of leaderboardServerKey")]
    [ProtoExpressionValidator]
    [ProtoBuf.ProtoMember(8, IsRequired = false)]
    public ProtoExpression leaderboardServerKeySuffix;

    public string LeaderboardServerKey {
        get {
            // string.Empty is the fallback passed to EvaluateOrDefault; when that comes back the
            // result is leaderboardServerKey as is, and a null key concatenates as an empty
            // string. A key "lb" with a suffix evaluating to 2 gives "lb2".
            return leaderboardServerKey + leaderboardServerKeySuffix.EvaluateOrDefault(string.Empty);
        }
    }
}
