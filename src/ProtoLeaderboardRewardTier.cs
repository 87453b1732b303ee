/*
 * One leaderboard reward tier: an id, a loot table, an icon name and a rank percentile stored as a
 * float.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoLeaderboardRewardTier {

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string tierId;
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public string lootTableId;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public string iconName;
    [ProtoBuf.ProtoMember(5, IsRequired = false)]
    public float rankPercentile;
}
