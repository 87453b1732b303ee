/// <summary>
/// Periodic leaderboard subtype whose participant and league id arrays are validated against
/// ProtoFauxLeaderboardMember and ProtoFauxLeague, plus a curves prefab name. Its fields start at
/// 200, above the base class's 100.
/// </summary>
[global::ProtoBuf.ProtoContract]
[ProtoDerivedFromData(264, typeof(ProtoPeriodicLeaderboard))]
public class ProtoFauxPeriodicLeaderboard : ProtoPeriodicLeaderboard
{
	[ProtoIdArrayReferenceValidator(typeof(ProtoFauxLeaderboardMember), false, null)]
	[global::ProtoBuf.ProtoMember(200, IsRequired = false)]
	public string[] potentialParticipantProtoIds;

	[global::ProtoBuf.ProtoMember(201, IsRequired = false)]
	public string curvesPrefabName;

	[ProtoIdArrayReferenceValidator(typeof(ProtoFauxLeague), false, null)]
	[global::ProtoBuf.ProtoMember(202, IsRequired = false)]
	public string[] leagueProtoIds;
}
