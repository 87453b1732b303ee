/*
 * Holds one event of the first event system as protobuf-net reads it, nested in a ProtoData under
 * wire tag 128. Phases, gem tabs and intermediate rewards are nested contracts, while the timing
 * fields and the tier selector are expressions. Any field left out of the data stays null, 0 or
 * false.
 */
using ProtoBuf;

/// <summary>
/// An event of the first event system: its phases, time window, dialogs and prefabs.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(128, typeof(ProtoData))]
public class ProtoEvent : ProtoData
{
	/// <summary>
	/// Each member's number is its wire tag. Renumbering one makes existing data load into the
	/// wrong field or be skipped.
	/// </summary>
	[ProtoMember(2, IsRequired = false)]
	public ProtoPhase[] phases;

	[ProtoMember(4, IsRequired = false)]
	public string buildingPrefabName;

	/// <summary>
	/// Read as a number through EvaluateOrDefault(), which gives 0 when the expression is absent or
	/// empty, as it does for endTime and lastChanceBuyTime.
	/// </summary>
	[ProtoMember(5, IsRequired = false)]
	public ProtoExpression startTime;

	[ProtoMember(6, IsRequired = false)]
	public ProtoExpression endTime;

	[ProtoMember(7, IsRequired = false)]
	public string managerDialogName;

	[ProtoMember(8, IsRequired = false)]
	public string rewardDialogName;

	[ProtoMember(9, IsRequired = false)]
	public string hudPrefab;

	[ProtoMember(13, IsRequired = false)]
	public int levelUnlock;

	[ProtoMember(14, IsRequired = false)]
	public string eventBuildingsPrefabNames;

	[ProtoMember(15, IsRequired = false)]
	public string statsId;

	[ProtoMember(16, IsRequired = false)]
	public string lockContentPrefab;

	[ProtoMember(18, IsRequired = false)]
	public ProtoEventGemTab[] gemTabs;

	[ProtoMember(19, IsRequired = false)]
	public string leaderboardKey;

	[ProtoMember(20, IsRequired = false)]
	public string eventClassType;

	[ProtoMember(21, IsRequired = false)]
	public ProtoExpression leaderboardTierSelector;

	[ProtoMember(23, IsRequired = false)]
	public string[] bonusQuestIds;

	[ProtoMember(24, IsRequired = false)]
	public string cleanupDialogName;

	[ProtoMember(25, IsRequired = false)]
	public string boostPurchaseDialogName;

	[ProtoMember(26, IsRequired = false)]
	public string bonusQuestRewardDialogName;

	[ProtoMember(27, IsRequired = false)]
	public ProtoExpression lastChanceBuyTime;

	[ProtoMember(28, IsRequired = false)]
	public bool showHUDAndGEMWhenComplete;

	[ProtoMember(29, IsRequired = false)]
	public string eventPointsItemId;

	[ProtoMember(30, IsRequired = false)]
	public string parentEventId;

	[ProtoMember(31, IsRequired = false)]
	public string offerCardPrefab;

	[ProtoMember(32, IsRequired = false)]
	public bool isDeprecated;
}
