/// <summary>
/// Protobuf-net data contract under ProtoData whose three optional fields, numbered 2 to 4,
/// ProtoPeriodicLeaderboard and its subclasses inherit.
/// </summary>
[global::ProtoBuf.ProtoContract]
[ProtoDerivedFromData(262, typeof(ProtoData))]
public class ProtoAbstractLeaderboard : ProtoData
{
	[global::ProtoBuf.ProtoMember(2, IsRequired = false)]
	public int durationSeconds;

	[global::ProtoBuf.ProtoMember(3, IsRequired = false)]
	public long startDateTimestamp;

	[global::ProtoBuf.ProtoMember(4, IsRequired = false)]
	public int updateFrequencySeconds;
}
