/*
 * A leaderboard stage: the leaderboard id it uses and an intro quest id.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoLeaderboardStage {

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string leaderboardId;
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public string introFTUEQuestId;
}
