/// <summary>
/// ProtoData subtype with a participant count and an icon name; it is the base of ProtoFauxLeague
/// and ProtoRealLeague.
/// </summary>
[ProtoDerivedFromData(265, typeof(ProtoData))]
[global::ProtoBuf.ProtoContract]
public class ProtoLeague : ProtoData
{
	[global::ProtoBuf.ProtoMember(2, IsRequired = false)]
	public int numParticipants;

	[global::ProtoBuf.ProtoMember(4, IsRequired = false)]
	public string iconName;
}
