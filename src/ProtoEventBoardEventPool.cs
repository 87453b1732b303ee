/*
 * Describes an event board pool for protobuf as a ProtoData subtype: a start timestamp expression,
 * an active duration in seconds, an item id and a list of pool items.
 */
using ProtoBuf;

//// GENERATED PROTO CLASSES ////
[ProtoDerivedFromData((int) ProtoData.ProtoDataType.EVENT_BOARD_EVENT_POOL, typeof(ProtoData))]
[ProtoContract]
[ProtoEventBoardEventPoolValidator]
public class ProtoEventBoardEventPool : ProtoData
{
	private enum Fields
	{
	  /// <summary>
	  /// Enum values are the wire tags; each later entry takes the next number, so inserting or
	  /// reordering entries shifts the tags.
	  /// </summary>
	  START_TIMESTAMP = 2,
	  SECONDS_ACTIVE,
	  POOL_ITEM_ID,
	  POOL_ITEMS,
	  LAST
	}

	[ProtoMember((int) Fields.START_TIMESTAMP, IsRequired = true)]
	public ProtoExpression startTimestamp;

	[ProtoMember((int) Fields.SECONDS_ACTIVE, IsRequired = true)]
	public int secondsActive;

	[ProtoMember((int) Fields.POOL_ITEM_ID, IsRequired = true)]
	public string poolItemId;

	[ProtoMember((int) Fields.POOL_ITEMS, IsRequired = false)]
	public ProtoEventBoardEventPoolItem[] poolItems;
}
