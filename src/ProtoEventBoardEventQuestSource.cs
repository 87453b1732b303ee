/*
 * Links an event name to a quest id within a minimum and maximum level, with all four protobuf
 * members marked IsRequired.
 */
using ProtoBuf;

//// GENERATED PROTO CLASSES ////
[ProtoContract]
public class ProtoEventBoardEventQuestSource
{
	private enum Fields
	{
	  EVENTNAME = 2,
	  QUEST_ID,
	  MINLVL,
	  MAXLVL,
	  LAST
	}

	[ProtoMember((int) Fields.EVENTNAME, IsRequired = true)]
	public string eventName;

	[ProtoMember((int) Fields.QUEST_ID, IsRequired = true)]
	public string questId;

	[ProtoMember((int) Fields.MINLVL, IsRequired = true)]
	public int minLevel;

	[ProtoMember((int) Fields.MAXLVL, IsRequired = true)]
	public int maxLevel;
}
