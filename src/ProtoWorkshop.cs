/*
 * Describes a workshop building as market-item data. It holds a prefab, name and icon,
 * construction time, cost and loot, gameboard unlock, visibility and destroy expressions, unlock
 * costs and hero id, and starting level and free slot settings. SafeReferenceId lets one workshop
 * stand in for another: it returns copiesWorkshopId when that is set and the workshop's own id
 * otherwise.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoContract()]
[ProtoDerivedFromData(210, typeof(ProtoMarketItem))]
[ProtoWorkshopValidator]
public class ProtoWorkshop : ProtoMarketItem, IProtoItem, IProtoPrefab, IProtoMultiStageBuilding, IProtoSpawner, IProtoOpenClosed, IProtoGameboardBuilding
{
    public string SafeReferenceId
    {
        get
        {
            // An empty string counts as unset, the same as null. With copiesWorkshopId "" and id
            // "w1" the result is "w1"; with copiesWorkshopId "w7" it is "w7".
            if (!string.IsNullOrEmpty(copiesWorkshopId))
            {
                return copiesWorkshopId;
            }
            else
            {
                return this.id;
            }
        }
    }

	[PrefabMeshValidator(new string[]{"FV2_Buildings", "FV2_Buildings2", "FV2_Buildings3"}, 250)]
	[ProtoMember(17, IsRequired = false)]
	[ResourcePathValidator(DataValidatorProblemSeverity.Error)]
	[PrefabMVBinderValidator]
	public string prefab { get; set; }

	[ProtoMember(18, IsRequired = false)]
	public string name { get; set; }

	[IconReferenceValidator]
	[ProtoMember(19, IsRequired = false)]
	public string icon { get; set; }
	
	/// <summary>
	/// Tag 60 sits well apart from the neighbouring tags. protobuf-net matches fields only by these
	/// numbers, so this tag must stay unchanged for stored data to load.
	/// </summary>
	[ProtoMember(60, IsRequired = false)]
	public string copiesWorkshopId { get; set; }

	[ProtoMember(31, IsRequired = false)]
	public string spawnName { get; set; }

	/// <summary>
    /// The time it takes to construct the building, in seconds
    /// </summary>
    [ProtoMember(21, IsRequired = false)]
    public int constructionTimeSeconds { get; set; }

    /// <summary>
    /// The cash cost to immediately finish construction
    /// </summary>
    [ProtoMember(22, IsRequired = false)]
    public int constructionAccelerationCashCost { get; set; }

    /// <summary>
    /// Reward that is granted when the construction is completed
    /// </summary>
    [ProtoMember(30, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoLootTable), false)]
    public string constructionLoot { get; set; }

    [ProtoMember(41, IsRequired = false)]
    public ProtoExpression openExpression { get; set; }
    

    [ProtoMember(46, IsRequired = false)]
    public int startingLevel { get; set; }

    [ProtoMember(47, IsRequired = false)]
    public string infoDialog { get; set; }

    [ProtoMember(48, IsRequired = false)]
    public int freeSlots { get; set; }

    [ProtoMember(51, IsRequired = false)]
    public ProtoExpression gameboardUnlockExpression { get; set; }

    [ProtoMember(52, IsRequired = false)]
    public ProtoExpression gameboardVisibleExpression { get; set; }

    [ProtoMember(53, IsRequired = false)]
    public ProtoExpression gameboardDestroyExpression { get; set; }

    /// <summary>
    /// An array of string and int pairs, the same shape as the upgradeCosts on workshop and storage
    /// levels.
    /// </summary>
    [ProtoMember(54, IsRequired = false)]
    public KeyValuePair<string, int>[] gameboardUnlockCosts { get; set; }

    [ProtoMember(55, IsRequired = false)]
    public string gameboardUnlockHeroId { get; set; }

    [ProtoMember(56, IsRequired = false)]
    public bool isGameboardBuilding { get; set; }
}
