/*
 * Random loot entry that adds xorGroup on tag 15, the base class's LAST, and an unserialized
 * ownerBoostId.
 */
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(411, typeof(ProtoBaseRandomLootInfo))]
public class ProtoRandomLootInfo : ProtoBaseRandomLootInfo
{
	protected enum Fields
	{
		XOR_GROUP = 15,
		LAST
	}
	
	[ProtoMember((int)Fields.XOR_GROUP, IsRequired=false)]
	public string xorGroup;
	
	public string				ownerBoostId;
}
