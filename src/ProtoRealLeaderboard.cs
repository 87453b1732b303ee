/// <summary>
/// Periodic leaderboard subtype pairing a server key and a matchmaking score expression with league
/// ids validated against ProtoRealLeague, plus a single noLeaguesId checked the same way.
/// </summary>
[global::ProtoBuf.ProtoContract]
[ProtoDerivedFromData(270, typeof(ProtoPeriodicLeaderboard))]
public class ProtoRealLeaderboard : ProtoPeriodicLeaderboard
{
	[global::ProtoBuf.ProtoMember(200, IsRequired = false)]
	public string leaderboardServerKey;

	[ProtoIdArrayReferenceValidator(typeof(ProtoRealLeague), false, null)]
	[global::ProtoBuf.ProtoMember(201, IsRequired = false)]
	public string[] leagueProtoIds;

	[global::ProtoBuf.ProtoMember(202, IsRequired = false)]
	public ProtoExpression matchmakingScore;

	[ProtoIdReferenceValidator(typeof(ProtoRealLeague), true, null)]
	[global::ProtoBuf.ProtoMember(203, IsRequired = false)]
	public string noLeaguesId;
}
