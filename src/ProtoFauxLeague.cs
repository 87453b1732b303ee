/// <summary>
/// ProtoLeague subtype referenced by ProtoFauxPeriodicLeaderboard.leagueProtoIds. It adds an entry
/// requirements expression, rank reward loot ids and weekly challenge thresholds, numbered from
/// 100.
/// </summary>
[ProtoDerivedFromData(266, typeof(ProtoLeague))]
[global::ProtoBuf.ProtoContract]
public class ProtoFauxLeague : ProtoLeague
{
	[global::ProtoBuf.ProtoMember(100, IsRequired = false)]
	public ProtoExpression entryRequirements;

	[global::ProtoBuf.ProtoMember(101, IsRequired = false)]
	public string[] rankRewardLootIds;

	[global::ProtoBuf.ProtoMember(102, IsRequired = false)]
	public ProtoWeeklyChallengeEventV2Threshold[] weeklychallengeTuningThreshholds;
}
