/// <summary>
/// Maps one rank in a ProtoRealLeague to a loot table.
/// </summary>
[global::ProtoBuf.ProtoContract]
public class ProtoRealLeagueReward
{
	[global::ProtoBuf.ProtoMember(2, IsRequired = false)]
	public string id;

	/// <summary>
	/// Ranks start at 1; the validator's range excludes 0.
	/// </summary>
	[IntRangeValidator(1, 2147483647)]
	[global::ProtoBuf.ProtoMember(3, IsRequired = false)]
	public int rank;

	[ProtoIdReferenceValidator(typeof(ProtoLootTable), false, null)]
	[global::ProtoBuf.ProtoMember(5, IsRequired = false)]
	public string lootTableId;
}
