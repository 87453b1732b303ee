/// <summary>
/// Subtype tag 271; tag 103 and tag 106 are not used.
/// </summary>
[ProtoDerivedFromData(271, typeof(ProtoLeague))]
[global::ProtoBuf.ProtoContract]
public class ProtoRealLeague : ProtoLeague
{
	[global::ProtoBuf.ProtoMember(100, IsRequired = false)]
	public string tierPrefix;

	[global::ProtoBuf.ProtoMember(101, IsRequired = false)]
	public ProtoRealLeagueTier[] tiers { get; set; }

	[global::ProtoBuf.ProtoMember(102, IsRequired = false)]
	public ProtoRealLeagueReward[] rewards { get; set; }

	/// <summary>
	/// Promote and demote ranks are non-negative; reward ranks start at 1.
	/// </summary>
	[global::ProtoBuf.ProtoMember(104, IsRequired = false)]
	[IntRangeValidator(0, 2147483647)]
	public int promoteRank;

	[IntRangeValidator(0, 2147483647)]
	[global::ProtoBuf.ProtoMember(105, IsRequired = false)]
	public int demoteRank;

	[global::ProtoBuf.ProtoMember(107, IsRequired = false)]
	public string leagueIcon;

	[global::ProtoBuf.ProtoMember(108, IsRequired = false)]
	public LeagueCategory leagueCategory;

	[global::ProtoBuf.ProtoMember(109, IsRequired = false)]
	public int leagueLevel;

	[ProtoIdReferenceValidator(typeof(ProtoLootTable), false, null)]
	[global::ProtoBuf.ProtoMember(110, IsRequired = false)]
	public string promoteLootTableId;

	/// <summary>The league's number (its level) as shown beside its name; empty for a league without one.</summary>
	public string GetLeagueNumber()
	{
		return leagueLevel > 0 ? leagueLevel.ToString() : string.Empty;
	}

	/// <summary>The league's localized name, looked up by its id like any other data name.</summary>
	public string GetLeagueName()
	{
		return this.GetItemName();
	}
}
