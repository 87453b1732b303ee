using ProtoBuf;

/// <summary>
/// How the art of an art schedule respawns: count pieces every seconds while requirements holds.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(273, typeof(ProtoData))]
public class ProtoArtScheduleRespawnGroup : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public ProtoExpression seconds;

	[ProtoMember(3, IsRequired = false)]
	public ProtoExpression count;

	[ProtoMember(4, IsRequired = false)]
	public ProtoExpression requirements;
}
