/// <summary>
/// One tier of a ProtoRealLeague: a prefix and an id, plus a requirements expression checked by
/// ProtoExpressionValidator.
/// </summary>
[global::ProtoBuf.ProtoContract]
public class ProtoRealLeagueTier
{
	[global::ProtoBuf.ProtoMember(2, IsRequired = false)]
	public string tierPrefix;

	[global::ProtoBuf.ProtoMember(3, IsRequired = false)]
	public string tierId;

	[global::ProtoBuf.ProtoMember(4, IsRequired = false)]
	[ProtoExpressionValidator]
	public ProtoExpression requirements;
}
