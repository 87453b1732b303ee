using ProtoBuf;

/// <summary>
/// A prefab that an art schedule places on the HUD, at anchor.
/// </summary>
[ProtoContract]
public class ProtoArtScheduleHud
{
	[ProtoMember(1, IsRequired = false)]
	public string id;

	[ProtoMember(2, IsRequired = false)]
	public string prefab;

	[ProtoMember(3, IsRequired = false)]
	public string anchor;

	[ProtoMember(4, IsRequired = false)]
	public string param1;

	[ProtoMember(5, IsRequired = false)]
	public string anchorName;
}
