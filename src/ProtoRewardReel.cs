/// <summary>
/// Configures a reel: a loot table, item and amount costs for a spin and a respin, a free-spin
/// item, and teaser settings. Every field is IsRequired, so protobuf-net writes each one even at
/// its default value.
/// </summary>
[global::ProtoBuf.ProtoContract]
public class ProtoRewardReel
{
	[global::ProtoBuf.ProtoMember(1, IsRequired = true)]
	public string lootTableId;

	[global::ProtoBuf.ProtoMember(2, IsRequired = true)]
	public string spinCostItem;

	[global::ProtoBuf.ProtoMember(3, IsRequired = true)]
	public int spinCostAmount;

	[global::ProtoBuf.ProtoMember(4, IsRequired = true)]
	public string respinCostItem;

	[global::ProtoBuf.ProtoMember(5, IsRequired = true)]
	public int respinCostAmount;

	[global::ProtoBuf.ProtoMember(6, IsRequired = true)]
	public string freeSpinItem;

	[global::ProtoBuf.ProtoMember(7, IsRequired = true)]
	public string teaserLootTableId;

	[global::ProtoBuf.ProtoMember(8, IsRequired = true)]
	public int minTeaserCount;

	[global::ProtoBuf.ProtoMember(9, IsRequired = true)]
	public string firstTeaserItemId;
}
