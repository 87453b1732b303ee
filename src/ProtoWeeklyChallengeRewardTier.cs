/// <summary>
/// Links a non-negative tier index to a loot table, optionally scoped to an experiment name and
/// integer variants.
/// </summary>
[global::ProtoBuf.ProtoContract]
public class ProtoWeeklyChallengeRewardTier
{
	[global::ProtoBuf.ProtoMember(2, IsRequired = false)]
	[ProtoValidateNonNegativeInt32]
	public int tierIdx;

	[global::ProtoBuf.ProtoMember(3, IsRequired = false)]
	public string lootTableId;

	[global::ProtoBuf.ProtoMember(4, IsRequired = false)]
	public string experimentName;

	[global::ProtoBuf.ProtoMember(5, IsRequired = false)]
	public int[] variants;
}
