using System.Diagnostics.CodeAnalysis;
using ProtoBuf;

/// <summary>
/// Plain building definition with derived-data tag 218.
/// </summary>
[ProtoContract()]
[ProtoDerivedFromData(218, typeof(ProtoData))]
public class ProtoBuilding: ProtoData, IProtoPrefab, IProtoMultiStageBuilding, IProtoOpenClosed
{
    public ProtoBuilding() : base() { }

    /// <summary>
    /// The mesh must come from one of the listed building atlases within the given limit, a tighter
    /// limit than workshops use.
    /// </summary>
    [ResourcePathValidator(DataValidatorProblemSeverity.Error)]
    [PrefabMeshValidator(new string[]{"FV2_Buildings", "FV2_Buildings2", "FV2_Buildings3"}, 180)]
    [ProtoMember(2, IsRequired = false)]
    public string prefab { get; set; }

    [ProtoMember(8, IsRequired = false)]
    public int levelUnlock { get; set; }

    [ProtoMember(9, IsRequired = false)]
    public ProtoExpression openExpression { get; set; }

    /// <summary>
    /// The time it takes to construct the building, in seconds
    /// </summary>
    [ProtoMember(3, IsRequired = false)]
    public int constructionTimeSeconds { get; set; }

    /// <summary>
    /// The cash cost to immediately finish construction
    /// </summary>
    [ProtoMember(4, IsRequired = false)]
    public int constructionAccelerationCashCost { get; set; }

    /// <summary>
    /// Reward that is granted when the construction is completed
    /// </summary>
    [ProtoMember(6, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoLootTable), false)]
    public string constructionLoot { get; set; }
}
