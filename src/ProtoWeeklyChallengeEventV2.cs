/// <summary>
/// ProtoEventV2 subtype configuring a challenge. It holds challenge and cooldown durations in
/// seconds, an event points item validated as a ProtoInventoryItem id, and slots per tier. It also
/// holds arrays of thresholds, reward tiers and tournament configs, with fields numbered from 1000.
/// </summary>
[ProtoDerivedFromData(258, typeof(ProtoEventV2))]
[global::ProtoBuf.ProtoContract]
public class ProtoWeeklyChallengeEventV2 : ProtoEventV2
{
	[global::ProtoBuf.ProtoMember(1000, IsRequired = false)]
	public long challengeTimeSeconds { get; set; }

	[global::ProtoBuf.ProtoMember(1001, IsRequired = false)]
	public long coolDownTimeSeconds { get; set; }

	[global::ProtoBuf.ProtoMember(1002, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true, null)]
	public string eventPointsItemId;

	[global::ProtoBuf.ProtoMember(1003, IsRequired = false)]
	public int numSlotsPerTier;

	/// <summary>
	/// This is the same threshold type ProtoFauxLeague uses for its tuning thresholds.
	/// </summary>
	[global::ProtoBuf.ProtoMember(1004, IsRequired = false)]
	public ProtoWeeklyChallengeEventV2Threshold[] thresholds;

	[global::ProtoBuf.ProtoMember(1005, IsRequired = false)]
	public ProtoWeeklyChallengeRewardTier[] rewardTiers;

	[global::ProtoBuf.ProtoMember(1006, IsRequired = false)]
	public string challengeIcon;

	[global::ProtoBuf.ProtoMember(1007, IsRequired = false)]
	public ProtoWeeklyChallengeTournament[] tournamentConfigs;
}
