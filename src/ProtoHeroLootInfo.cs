/*
 * Serialized hero loot entry that adds a hero id, an amount to add, a first-time guarantee flag
 * and a hero type to the random-loot fields. Its tags 15 to 18 start at the base class's LAST.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(412, typeof(ProtoBaseRandomLootInfo))]
public class ProtoHeroLootInfo : ProtoBaseRandomLootInfo
{
	protected enum Fields
	{
		HERO = 15,
		ADD_AMOUNT = 16,
		FIRST_TIME_GUARANTEE = 17,
		HERO_TYPE = 18,
		LAST
	}

	[ProtoMember((int)Fields.HERO, IsRequired=false)]
	public string hero;

	[ProtoMember((int)Fields.ADD_AMOUNT, IsRequired=false)]
	public int addAmount;
	
	[ProtoMember((int)Fields.FIRST_TIME_GUARANTEE, IsRequired=false)]
	public bool firstTimeGuarantee;
	
	private string _heroType;
	[ProtoMember((int)Fields.HERO_TYPE, IsRequired = false)]
	public string heroType
	{
		get { return _heroType; }
		set { _heroType = value; }
	}
}
