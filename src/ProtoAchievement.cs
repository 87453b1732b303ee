/*
 * Holds one achievement's content record, read and written with protobuf-net as a subtype of
 * ProtoData. None of its fields is required, so a field missing from the data keeps its default:
 * null, false or zero.
 */
using ProtoBuf;

/// <summary>
/// An achievement: progress is the expression counted against steps; loot is granted when it completes.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(125, typeof(ProtoData))]
public class ProtoAchievement : ProtoData
{
	/// <summary>
	/// Fields are matched by these tag numbers, starting at 2. Renumbering a field or reusing a
	/// number would misread content that is already saved.
	/// </summary>
	[ProtoMember(2, IsRequired = false)]
	public ProtoExpression progress;

	[ProtoMember(3, IsRequired = false)]
	public bool disableOnVisit;

	[ProtoMember(4, IsRequired = false)]
	public string gameCenterId;

	[ProtoMember(5, IsRequired = false)]
	public string googlePlayId;

	[ProtoMember(6, IsRequired = false)]
	public string loot;

	[ProtoMember(7, IsRequired = false)]
	public string googlePlayIdProduction;

	[ProtoMember(8, IsRequired = false)]
	public string icon;

	[ProtoMember(9, IsRequired = false)]
	public string rewardItem;

	[ProtoMember(10, IsRequired = false)]
	public int steps;

	[ProtoMember(11, IsRequired = false)]
	public int levelUnlock;

	[ProtoMember(12, IsRequired = false)]
	public string group;

	[ProtoMember(13, IsRequired = false)]
	public int sequence;

	[ProtoMember(14, IsRequired = false)]
	public string altLoot;

	[ProtoMember(15, IsRequired = false)]
	public ProtoExpression active;
}
