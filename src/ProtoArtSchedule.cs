using ProtoBuf;

/// <summary>
/// A timed art change: between startTime and endTime the listed HUD, game board and record art is shown.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(130, typeof(ProtoData))]
public class ProtoArtSchedule : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public ProtoExpression startTime;

	[ProtoMember(3, IsRequired = false)]
	public ProtoExpression endTime;

	[ProtoMember(4, IsRequired = false)]
	public ProtoArtScheduleHud[] hudArt;

	[ProtoMember(6, IsRequired = false)]
	public ProtoArtScheduleGameBoard[] gameBoardArt;

	[ProtoMember(7, IsRequired = false)]
	public ProtoExpression requirements;

	[ProtoMember(9, IsRequired = false)]
	public ProtoArtScheduleProtoData[] protoDataArt;

	[ProtoMember(10, IsRequired = false)]
	public string cleanupDialogPrefab;

	[ProtoMember(11, IsRequired = false)]
	public ArtScheduleUpdateEventTypes[] updateTypes;

	[ProtoMember(12, IsRequired = false)]
	public string respawnGroupId;
}
