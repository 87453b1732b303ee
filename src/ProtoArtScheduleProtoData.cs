using ProtoBuf;

/// <summary>
/// A prefab that an art schedule attaches to the objects of record protoId.
/// </summary>
[ProtoContract]
public class ProtoArtScheduleProtoData
{
	[ProtoMember(1, IsRequired = false)]
	public string id;

	[ProtoMember(2, IsRequired = false)]
	public string protoId;

	[ProtoMember(3, IsRequired = false)]
	public string anchorPrefab;

	[ProtoMember(4, IsRequired = false)]
	public string childName;

	[ProtoMember(5, IsRequired = false)]
	public string param1;
}
