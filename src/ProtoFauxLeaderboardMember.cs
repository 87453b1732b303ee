/// <summary>
/// ProtoData subtype referenced by ProtoFauxPeriodicLeaderboard.potentialParticipantProtoIds,
/// holding a portrait, a name locKey, a score update interval in seconds and a curve id.
/// </summary>
[global::ProtoBuf.ProtoContract]
[ProtoDerivedFromData(267, typeof(ProtoData))]
public class ProtoFauxLeaderboardMember : ProtoData
{
	[global::ProtoBuf.ProtoMember(2, IsRequired = false)]
	public string portraitName;

	[global::ProtoBuf.ProtoMember(3, IsRequired = false)]
	public string nameLocKey;

	[global::ProtoBuf.ProtoMember(4, IsRequired = false)]
	public int scoreUpdateIntervalSeconds;

	[global::ProtoBuf.ProtoMember(5, IsRequired = false)]
	public string scoreUpdateCurveId;
}
