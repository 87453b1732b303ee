using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// A zone of the world map: the scene it loads and the tiles it covers.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(119, typeof(ProtoData))]
public class ProtoMapZone : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string sceneFileName;

	[ProtoMember(3, IsRequired = false)]
	public string sceneRootNode;

	[ProtoMember(4, IsRequired = false)]
	public bool isActive;

	[ProtoMember(5, IsRequired = false)]
	public int xTileOrigin;

	[ProtoMember(6, IsRequired = false)]
	public int yTileOrigin;

	[ProtoMember(7, IsRequired = false)]
	public int tilesX;

	[ProtoMember(8, IsRequired = false)]
	public int tilesY;

	[ProtoMember(9, IsRequired = false)]
	public Dictionary<string, byte[]> content;

	[ProtoMember(10, IsRequired = false)]
	public bool isEverything;
}
