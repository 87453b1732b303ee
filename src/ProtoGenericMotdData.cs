/// <summary>
/// ProtoData subtype holding display text keys: title, subtitle and button locKeys with the
/// button's message name, three parallel content blocks, and a target map entity with x, y and zoom
/// offsets. All fields are optional strings or floats numbered 2 to 21 in order.
/// </summary>
[ProtoDerivedFromData(260, typeof(ProtoData))]
[global::ProtoBuf.ProtoContract]
public class ProtoGenericMotdData : ProtoData
{
	[global::ProtoBuf.ProtoMember(2, IsRequired = false)]
	public string title_locKey;

	[global::ProtoBuf.ProtoMember(3, IsRequired = false)]
	public string subtitle_locKey;

	[global::ProtoBuf.ProtoMember(4, IsRequired = false)]
	public string button_locKey;

	[global::ProtoBuf.ProtoMember(5, IsRequired = false)]
	public string button_messageName;

	/// <summary>
	/// Each content block repeats the same four fields (title locKey, desc locKey, image and
	/// visualHeadUI) at numbers 6 to 9, 10 to 13 and 14 to 17.
	/// </summary>
	[global::ProtoBuf.ProtoMember(6, IsRequired = false)]
	public string content1_title_locKey;

	[global::ProtoBuf.ProtoMember(7, IsRequired = false)]
	public string content1_desc_locKey;

	[global::ProtoBuf.ProtoMember(8, IsRequired = false)]
	public string content1_image;

	[global::ProtoBuf.ProtoMember(9, IsRequired = false)]
	public string content1_visualHeadUI;

	[global::ProtoBuf.ProtoMember(10, IsRequired = false)]
	public string content2_title_locKey;

	[global::ProtoBuf.ProtoMember(11, IsRequired = false)]
	public string content2_desc_locKey;

	[global::ProtoBuf.ProtoMember(12, IsRequired = false)]
	public string content2_image;

	[global::ProtoBuf.ProtoMember(13, IsRequired = false)]
	public string content2_visualHeadUI;

	[global::ProtoBuf.ProtoMember(14, IsRequired = false)]
	public string content3_title_locKey;

	[global::ProtoBuf.ProtoMember(15, IsRequired = false)]
	public string content3_desc_locKey;

	[global::ProtoBuf.ProtoMember(16, IsRequired = false)]
	public string content3_image;

	[global::ProtoBuf.ProtoMember(17, IsRequired = false)]
	public string content3_visualHeadUI;

	/// <summary>
	/// Numbers 18 to 21 pair a map entity name with float offsets along x, y and zoom.
	/// </summary>
	[global::ProtoBuf.ProtoMember(18, IsRequired = false)]
	public string target_map_entity;

	[global::ProtoBuf.ProtoMember(19, IsRequired = false)]
	public float target_offset_x;

	[global::ProtoBuf.ProtoMember(20, IsRequired = false)]
	public float target_offset_y;

	[global::ProtoBuf.ProtoMember(21, IsRequired = false)]
	public float target_offset_zoom;
}
