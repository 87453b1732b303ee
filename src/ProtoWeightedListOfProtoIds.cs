using System.Collections.Generic;

using ProtoBuf;

//// GENERATED PROTO CLASSES ////
[ProtoDerivedFromData((int) ProtoData.ProtoDataType.WEIGHTED_LIST_OF_PROTO_IDS, typeof(ProtoData))]
[ProtoContract]
public class ProtoWeightedListOfProtoIds : ProtoData
{
	/// <summary>
	/// The single list sits at tag 2, following the layout of the other ProtoData types.
	/// </summary>
	private enum Fields
	{
	  WEIGHTED_LIST = 2,
	  LAST
	}

	// SECURITY FIELD
	[ProtoMember((int) Fields.WEIGHTED_LIST, IsRequired = false)]
	public List<Entry> weightedList;  // all memebers of proto that are not properties are for security (encryption)

	public ProtoWeightedListOfProtoIds()
	{
	}

	[ProtoContract]
	public class Entry
	{
		private enum Fields
		{
		  PROTO_ID = 1,
		  WEIGHT,
		  MAX_COUNT,
		  EXPRESSION,
		  LAST
		}

		/// <summary>
		/// A value of -1 marks the entry as having no configured max count. Any real cap should
		/// therefore be zero or positive.
		/// </summary>
		public const int UNSET_MAX_COUNT = -1;

		// SECURITY FIELD
		[ProtoIdReferenceValidator]
		[ProtoMember((int) Fields.PROTO_ID, IsRequired = false)]
		public string protoId;  // all memebers of proto that are not properties are for security (encryption)

		// SECURITY FIELD
		[ProtoMember((int) Fields.WEIGHT, IsRequired = false)]
		public float weight;  // all memebers of proto that are not properties are for security (encryption)

		// SECURITY FIELD
		[ProtoMember((int) Fields.MAX_COUNT, IsRequired = false)]
		public int maxCount = UNSET_MAX_COUNT;  // all memebers of proto that are not properties are for security (encryption)

		// SECURITY FIELD
		[ProtoMember((int) Fields.EXPRESSION, IsRequired = false)]
		public ProtoExpression customExpression;  // all memebers of proto that are not properties are for security (encryption)
	}
}
