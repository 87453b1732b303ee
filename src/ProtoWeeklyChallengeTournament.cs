/// <summary>
/// One tournament config: an id, its buff reels, and faux and real leaderboard ids. All fields are
/// IsRequired, and none carries a reference validator.
/// </summary>
[global::ProtoBuf.ProtoContract]
public class ProtoWeeklyChallengeTournament
{
	[global::ProtoBuf.ProtoMember(1, IsRequired = true)]
	public string id;

	[global::ProtoBuf.ProtoMember(2, IsRequired = true)]
	public ProtoRewardReel[] tournamentBuffReels;

	[global::ProtoBuf.ProtoMember(3, IsRequired = true)]
	public string fauxLeaderboardId;

	[global::ProtoBuf.ProtoMember(4, IsRequired = true)]
	public string realLeaderboardId;
}
