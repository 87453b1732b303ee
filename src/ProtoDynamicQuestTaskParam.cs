/// <summary>
/// One candidate param for ProtoDynamicQuestTask.possibleParams: a param string plus optional
/// filter and weight ProtoExpressions.
/// </summary>
[global::ProtoBuf.ProtoContract]
public class ProtoDynamicQuestTaskParam
{
	[global::ProtoBuf.ProtoMember(1, IsRequired = false)]
	public string param { get; set; }

	[global::ProtoBuf.ProtoMember(2, IsRequired = false)]
	public ProtoExpression filterExpression { get; set; }

	[global::ProtoBuf.ProtoMember(3, IsRequired = false)]
	public ProtoExpression weightExpression { get; set; }
}
