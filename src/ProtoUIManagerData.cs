using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// The UI prefab lists: atlases, dialogs, and the prefab that each view component type lives on.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(120, typeof(ProtoData))]
public class ProtoUIManagerData : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string[] atlasPrefabs;

	[ProtoMember(3, IsRequired = false)]
	public string[] dialogPrefabs;

	[ProtoMember(4, IsRequired = false)]
	public string[] alphaSplittedAtlases;

	[ProtoMember(5, IsRequired = false)]
	public Dictionary<string, string> prefabNameFromComponentType;
}
