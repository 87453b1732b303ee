using ProtoBuf;

/// <summary>
/// A reward granted part-way through an event phase once itemCountRequired items are collected.
/// </summary>
[ProtoContract]
public class ProtoEventIntermediateReward
{
	[ProtoMember(1, IsRequired = false)]
	public string phaseName;

	[ProtoMember(2, IsRequired = false)]
	public int itemCountRequired;

	[ProtoMember(3, IsRequired = false)]
	public ProtoQuestReward reward;
}
