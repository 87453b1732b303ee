/// <summary>
/// Tuning for one threshold set: a base value expression with per-tier multipliers,
/// previous-progress subtract and multiplier, the LvlPctAdd_ bounds and madMultipliers. It can
/// optionally be scoped to an experiment name and its variants. Fields 3 to 11 are IsRequired; only
/// experimentName and variants are optional.
/// </summary>
[global::ProtoBuf.ProtoContract]
public class ProtoWeeklyChallengeEventV2Threshold
{
	[global::ProtoBuf.ProtoMember(3, IsRequired = true)]
	public ProtoExpression tierBaseValue;

	[global::ProtoBuf.ProtoMember(4, IsRequired = true)]
	public float[] tierMultipliers;

	[global::ProtoBuf.ProtoMember(5, IsRequired = true)]
	public float prevProgressPercentSubtract;

	[global::ProtoBuf.ProtoMember(6, IsRequired = true)]
	public float prevProgressPercentMultiplier;

	/// <summary>
	/// Both Lvl bounds are validated as non-negative; the Pct bounds carry no validator.
	/// </summary>
	[global::ProtoBuf.ProtoMember(7, IsRequired = true)]
	[ProtoValidateNonNegativeInt32]
	public int LvlPctAdd_MinLvl;

	[ProtoValidateNonNegativeInt32]
	[global::ProtoBuf.ProtoMember(8, IsRequired = true)]
	public int LvlPctAdd_MaxLvl;

	[global::ProtoBuf.ProtoMember(9, IsRequired = true)]
	public float LvlPctAdd_MinPct;

	[global::ProtoBuf.ProtoMember(10, IsRequired = true)]
	public float LvlPctAdd_MaxPct;

	[global::ProtoBuf.ProtoMember(11, IsRequired = true)]
	public float[] madMultipliers;

	[global::ProtoBuf.ProtoMember(12, IsRequired = false)]
	public string experimentName;

	[global::ProtoBuf.ProtoMember(13, IsRequired = false)]
	public int[] variants;
}
