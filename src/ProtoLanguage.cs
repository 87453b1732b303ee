using ProtoBuf;

/// <summary>
/// One language's text, as compressed bytes (ZLocManager unpacks them).
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(123, typeof(ProtoData))]
public class ProtoLanguage : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public byte[] data;
}
