/// <summary>
/// ProtoAbstractLeaderboard subtype adding one field, periodSeconds, at number 100.
/// </summary>
[ProtoDerivedFromData(263, typeof(ProtoAbstractLeaderboard))]
[global::ProtoBuf.ProtoContract]
public class ProtoPeriodicLeaderboard : ProtoAbstractLeaderboard
{
	[global::ProtoBuf.ProtoMember(100, IsRequired = false)]
	public int periodSeconds;
}
