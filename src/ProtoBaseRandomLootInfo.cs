/*
 * Serialized random loot entry that adds a drop rate, an optional drop-rate expression and a
 * guarantee flag to the fixed loot fields. Its tags start at 11, the base class's LAST value.
 */
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(401, typeof(ProtoFixedLootInfo))]
public class ProtoBaseRandomLootInfo : ProtoFixedLootInfo
{
	protected enum Fields
	{
		DROP_RATE = 11,
		DROP_RATE_EXPRESSION = 12,
		USE_PUSH_PULL = 13,
		GUARANTEE_WITH_BIG_POISKIP = 14,
		LAST
	}
	
	[ProtoMember((int)Fields.DROP_RATE, IsRequired=false)]
	public float dropRate;
	
	private ProtoExpression _dropRateExpression;
	[ProtoMember((int)Fields.DROP_RATE_EXPRESSION, IsRequired=false)]
	public ProtoExpression dropRateExpression
	{
		get { return _dropRateExpression; }
		set { _dropRateExpression = value; }
	}
	
	/// <summary>
	/// Has no ProtoMember attribute, so protobuf-net neither writes nor reads it.
	/// </summary>
	public string firstTimeFlag;
	
	private bool _guaranteeWithBigPOISkip;
	[ProtoMember((int)Fields.GUARANTEE_WITH_BIG_POISKIP, IsRequired=false)]
	public bool guaranteeWithBigPOISkip
	{
		get { return _guaranteeWithBigPOISkip; }
		set { _guaranteeWithBigPOISkip = value;	}
	}
}
