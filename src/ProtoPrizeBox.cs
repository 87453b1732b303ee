using ProtoBuf;

//// GENERATED PROTO CLASSES ////
[ProtoPrizeBoxValidator]
[ProtoContract]
[ProtoDerivedFromData((int) ProtoData.ProtoDataType.PRIZE_BOX, typeof(ProtoData))]
public class ProtoPrizeBox : ProtoData
{
	/// <summary>
	/// Tags run on from 2 in declaration order. Append new members just before LAST, because
	/// inserting one shifts the tags of all the fields after it.
	/// </summary>
	private enum Fields
	{
	  PRIZEBOXPROTOTYPE = 2,
	  LOOTORDECKID,
	  PRIZE_CASE_PREFAB,
	  GROUP_ID,
	  LOOTORDECKIDAMOUNT,
	  STATKINGDOM,
	  IGNORE_BLOBSAVE,
	  SHOW_DIALOG_IMMEDIATELY,
	  ICON,
	  VISUAL3D,
	  CONSUME_ITEM,
	  LAST
	}

	[ProtoMember((int) Fields.VISUAL3D, IsRequired = false)]
	public string visual3D { get; set; }

	[ProtoMember((int) Fields.CONSUME_ITEM, IsRequired = false)]
	public bool consumeItem { get; set; }

	// SECURITY FIELD
	[ProtoMember((int) Fields.PRIZEBOXPROTOTYPE, IsRequired = false)]
	public string prizeBoxDialogPrefab;  // all memebers of proto that are not properties are for security (encryption)

	/// <summary>
	/// Matched by index with lootOrDeckAmounts, so both arrays should keep the same length and
	/// order.
	/// </summary>
	[ProtoMember((int) Fields.LOOTORDECKID, IsRequired = false)]
	public string[] lootOrDeckIds;  // all memebers of proto that are not properties are for security (encryption)

	[ProtoMember((int) Fields.PRIZE_CASE_PREFAB, IsRequired = false)]
	public string prizeBoxPrefab;  // all memebers of proto that are not properties are for security (encryption)

	[ProtoMember((int) Fields.GROUP_ID, IsRequired = false)]
	public string groupId;  // all memebers of proto that are not properties are for security (encryption)

	[ProtoMember((int) Fields.LOOTORDECKIDAMOUNT, IsRequired = false)]
	public int[] lootOrDeckAmounts;  // all memebers of proto that are not properties are for security (encryption)

	[ProtoMember((int) Fields.STATKINGDOM, IsRequired = false)]
	public string statKingdom;  // all memebers of proto that are not properties are for security (encryption)

	[ProtoMember((int) Fields.IGNORE_BLOBSAVE, IsRequired = false)]
	public bool ignoreBlobSave;  // all memebers of proto that are not properties are for security (encryption)

	[ProtoMember((int) Fields.SHOW_DIALOG_IMMEDIATELY, IsRequired = false)]
	public bool showDialogImmediately;  // all memebers of proto that are not properties are for security (encryption)

	[IconReferenceValidator]
	[ProtoMember((int) Fields.ICON, IsRequired = false)]
	public string icon;  // all memebers of proto that are not properties are for security (encryption)

	/// <summary>
	/// Unlike some other protos here, lootOrDeckIds and lootOrDeckAmounts start out null, not as
	/// empty arrays.
	/// </summary>
	public ProtoPrizeBox()
	{
	}
}
