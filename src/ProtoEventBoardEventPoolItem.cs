/*
 * Holds one entry of an event board pool: its item id, a template string, an optional level range,
 * a weight expression and a duration, serialized with protobuf.
 */
using ProtoBuf;

//// GENERATED PROTO CLASSES ////
[ProtoContract]
public class ProtoEventBoardEventPoolItem
{
	private enum Fields
	{
	  POOL_ITEM_ID = 2,
	  TEMPLATE,
	  MIN_LEVEL,
	  MAX_LEVEL,
	  WEIGHT,
	  DURATION,
	  LAST
	}

	[ProtoMember((int) Fields.POOL_ITEM_ID, IsRequired = true)]
	public string poolItemId;

	[ProtoMember((int) Fields.TEMPLATE, IsRequired = true)]
	public string template;

	/// <summary>
	/// The level bounds are optional, so they read as 0 when absent from the data.
	/// </summary>
	[ProtoMember((int) Fields.MIN_LEVEL, IsRequired = false)]
	public int minLevel;

	[ProtoMember((int) Fields.MAX_LEVEL, IsRequired = false)]
	public int maxLevel;

	[ProtoMember((int) Fields.WEIGHT, IsRequired = false)]
	public ProtoExpression weight;

	[ProtoMember((int) Fields.DURATION, IsRequired = false)]
	public int duration;
}
