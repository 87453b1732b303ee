using ProtoBuf;

/// <summary>
/// One phase of an event (ProtoEvent): its quest, reward and intermediate rewards, and the prices to skip it.
/// </summary>
[ProtoContract]
public class ProtoPhase
{
	[ProtoMember(2, IsRequired = false)]
	public string name;

	[ProtoMember(3, IsRequired = false)]
	public ProtoEventIntermediateReward[] intermediateRewards;

	[ProtoMember(4, IsRequired = false)]
	public string rewardId;

	[ProtoMember(5, IsRequired = false)]
	public int rewardAmount;

	[ProtoMember(6, IsRequired = false)]
	public string questId;

	[ProtoMember(7, IsRequired = false)]
	public string hudQuestId;

	[ProtoMember(8, IsRequired = false)]
	public float buyDiscount;

	[ProtoMember(9, IsRequired = false)]
	public int timeGatePrice;

	[ProtoMember(10, IsRequired = false)]
	public float timeGateDiscount;

	[ProtoMember(11, IsRequired = false)]
	public string hintIcon;

	[ProtoMember(12, IsRequired = false)]
	public string hintLocLabel;

	[ProtoMember(13, IsRequired = false)]
	public string questIdToProcess;
}
