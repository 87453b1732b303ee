using ProtoBuf;

/// <summary>
/// A prefab that an art schedule places on the game board, under parent.
/// </summary>
[ProtoContract]
public class ProtoArtScheduleGameBoard
{
	[ProtoMember(1, IsRequired = false)]
	public string id;

	[ProtoMember(2, IsRequired = false)]
	public string prefab;

	[ProtoMember(3, IsRequired = false)]
	public string param1;

	[ProtoMember(4, IsRequired = false)]
	public string parent;

	[ProtoMember(5, IsRequired = false)]
	public bool usePrefabPosition;
}
