using ProtoBuf;

/// <summary>
/// A tab of an event's main dialog, shown once unlockExpression holds.
/// </summary>
[ProtoContract]
public class ProtoEventGemTab
{
	[ProtoMember(1, IsRequired = false)]
	public string name;

	[ProtoMember(2, IsRequired = false)]
	public string icon;

	[ProtoMember(3, IsRequired = false)]
	public string prefab;

	[ProtoMember(4, IsRequired = false)]
	public ProtoExpression unlockExpression;
}
