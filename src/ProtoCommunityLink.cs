/// <summary>
/// ProtoData subtype holding three optional strings: a title locKey, an image name and a link URL.
/// </summary>
[ProtoDerivedFromData(261, typeof(ProtoData))]
[global::ProtoBuf.ProtoContract]
public class ProtoCommunityLink : ProtoData
{
	[global::ProtoBuf.ProtoMember(2, IsRequired = false)]
	public string title_locKey;

	[global::ProtoBuf.ProtoMember(3, IsRequired = false)]
	public string image_name;

	[global::ProtoBuf.ProtoMember(4, IsRequired = false)]
	public string link_URL;
}
