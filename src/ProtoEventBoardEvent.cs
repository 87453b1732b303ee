using ProtoBuf;

//// GENERATED PROTO CLASSES ////
[ProtoDerivedFromData((int) ProtoData.ProtoDataType.EVENT_BOARD_EVENT, typeof(ProtoData))]
[ProtoContract]
[ProtoEventBoardEventValidator]
public class ProtoEventBoardEvent : ProtoData
{
	/// <summary>
	/// Tags skip 4, 5 and 7. SESSION_BOOST_ID is pinned to 6 and MILESTONES to 8, and the members
	/// after those two count on from there. Reordering any of them would change the tags already in
	/// the data.
	/// </summary>
	private enum Fields
	{
	  EVENT_ID = 2,
	  TYPE,
	  SESSION_BOOST_ID = 6,
	  MILESTONES = 8,
	  MILESTONE_LOOT_TABLE,
	  MILESTONE_INCOMPLETE_ICON,
	  MILESTONE_INCOMPLETE_REWARD_ID,
	  DESCRIPTION_TITLE_KEY,
	  DESCRIPTION_KEY,
	  ICON,
	  BONUS_ICON,
	  BONUS_QUANTITY_KEY,
	  BONUS_DESCRIPTION_KEY,
	  QUESTS,
	  LAST
	}

	/** Event Info **/
	// SECURITY FIELD
	[ProtoMember((int) Fields.EVENT_ID, IsRequired = true)]
	public string eventID;  // all memebers of proto that are not properties are for security (encryption)

	[ProtoMember((int) Fields.TYPE, IsRequired = true)]
	public EventBoardType type;

	[ProtoMember((int) Fields.SESSION_BOOST_ID, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoBoost))]
	public string sessionBoostId { get; set; }

	/** Milestones **/
	[ProtoMember((int) Fields.MILESTONES, IsRequired = false)]
	public ProtoExpression[] milestones;

	/// <summary>
	/// These milestone arrays are presumably read index by index alongside milestones, so their
	/// lengths need to match.
	/// </summary>
	[ProtoIdArrayReferenceValidator(typeof(ProtoLootTable))]
	[ProtoMember((int) Fields.MILESTONE_LOOT_TABLE, IsRequired = false)]
	public string[] milestoneLootTables;

	[IconArrayReferenceValidator]
	[ProtoMember((int) Fields.MILESTONE_INCOMPLETE_ICON, IsRequired = false)]
	public string[] milestoneIncompleteIcons;

	[ProtoMember((int) Fields.MILESTONE_INCOMPLETE_REWARD_ID, IsRequired = false)]
	public string[] milestoneIncompleteRewardId;

	/** Descriptions **/
	// SECURITY FIELD
	[StringReferenceValidator("Dialogs")]
	[ProtoMember((int) Fields.DESCRIPTION_TITLE_KEY, IsRequired = false)]
	public string descriptionTitleKey;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[StringReferenceValidator("Dialogs")]
	[ProtoMember((int) Fields.DESCRIPTION_KEY, IsRequired = false)]
	public string descriptionKey;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[IconReferenceValidator]
	[ProtoMember((int) Fields.ICON, IsRequired = false)]
	public string icon;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[IconReferenceValidator]
	[ProtoMember((int) Fields.BONUS_ICON, IsRequired = false)]
	public string bonusIcon;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[StringReferenceValidator("Dialogs")]
	[ProtoMember((int) Fields.BONUS_QUANTITY_KEY, IsRequired = false)]
	public string bonusQuantityKey;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[StringReferenceValidator("Dialogs")]
	[ProtoMember((int) Fields.BONUS_DESCRIPTION_KEY, IsRequired = false)]
	public string bonusDescriptionKey;  // all memebers of proto that are not properties are for security (encryption)

	/** Quest Sources **/
	[ProtoMember((int) Fields.QUESTS, IsRequired = false)]
	public ProtoEventBoardEventQuestSource[] quests;

	public ProtoEventBoardEvent()
	{
	}
}
