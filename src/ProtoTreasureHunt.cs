using ProtoBuf;

//// GENERATED PROTO CLASSES ////
[ProtoContract]
[ProtoDerivedFromData((int) ProtoData.ProtoDataType.HEROINE_TREASURE_HUNT, typeof(ProtoData))]

public class ProtoTreasureHunt : ProtoData
{
	/// <summary>
	/// Enum values are the protobuf wire tags, counted on from 2. Inserting or reordering a member
	/// renumbers every later field and breaks existing serialized data, so new fields go just
	/// before LAST.
	/// </summary>
	private enum Fields
	{
	  REQUIREMENTS = 2,
	  EXPERIMENT_VARIANT,
	  PROGRESS_EXPRESSION,
	  COMPLETE_EXPRESSION,
	  SEARCH_TOOLS,
	  SEARCH_ANIMS,
	  LAST
	}

	/// <summary>
	/// Empty arrays rather than null, so code reading an instance built here can iterate the tools
	/// and anims without a null check.
	/// </summary>
	public ProtoTreasureHunt()
	{
		searchTools = new ProtoTreasureHuntTool[0];
		searchAnims = new ProtoTreasureHuntAnim[0];
	}

	[ProtoMember((int) Fields.PROGRESS_EXPRESSION, IsRequired = false)]
	public ProtoExpression progressExpression { get; set; }

	[ProtoMember((int) Fields.COMPLETE_EXPRESSION, IsRequired = false)]
	public ProtoExpression completeExpression { get; set; }

	// SECURITY FIELD
	[ProtoMember((int) Fields.REQUIREMENTS, IsRequired = false)]
	public ProtoExpression requirements;  // all memebers of proto that are not properties are for security (encryption)

	[ProtoMember((int) Fields.EXPERIMENT_VARIANT, IsRequired = false)]
	public int experimentVariant;  // all memebers of proto that are not properties are for security (encryption)

	[ProtoMember((int) Fields.SEARCH_TOOLS, IsRequired = false)]
	public ProtoTreasureHuntTool[] searchTools;

	[ProtoMember((int) Fields.SEARCH_ANIMS, IsRequired = false)]
	public ProtoTreasureHuntAnim[] searchAnims;
}
