/*
 * Extends a market item with the data for a board obstacle that is removed over time and may give
 * a final loot roll. Clearing can go through the ProtoObstacleClearingPart list, and flags decide
 * whether parts are used at all and whether all of them are. Expressions decide when the obstacle
 * is shown or locked on the gameboard and how many come back after each respawn wait. It also
 * implements IProtoPrefab.
 */
using ProtoBuf;

[ProtoDerivedFromData(208, typeof(ProtoMarketItem))]
[ProtoContract]
public class ProtoObstacles : ProtoMarketItem, IProtoPrefab
{
    [ProtoMember(5, IsRequired = false)]
    public float removeDurationSeconds { get; set; }

    [ProtoMember(6, IsRequired = false)]
    public string finalLootTableId { get; set; }

    /// <summary>
    /// ResourcePathValidator marks this string as a resource path to be checked.
    /// </summary>
    [ProtoMember(7, IsRequired = false)]
    [ResourcePathValidator]
    public string prefab { get; set; }
    
    [ProtoMember(8, IsRequired = false)]
    public bool allowKeyBuyout { get; set; }

    /// <summary>
    /// The entries here are read together with the useClearingPart and useAllClearingParts flags.
    /// </summary>
    [ProtoMember(9, IsRequired = false)]
    public ProtoObstacleClearingPart[] clearingParts { get; set; }

    [ProtoMember(10, IsRequired = false)]
    public int maxUse { get; set; }

    [ProtoMember(11, IsRequired = false)]
    public string destroyingItems { get; set; }

    [ProtoMember(12, IsRequired = false)]
    public int unlockLevel { get; set; }

    [ProtoMember(13, IsRequired = false)]
    public ProtoExpression gameboardVisibleExpression { get; set; }
    
    [ProtoMember(14, IsRequired = false)]
    public bool generateOnExpansion { get; set; }

    [ProtoMember(15, IsRequired = false)]
    public int fastFinishCost { get; set; }

    /// <summary>
    /// coolDownTime is stored as a long, while secondsBetweenRespawns is an int.
    /// </summary>
    [ProtoMember(16, IsRequired = false)]
    public long coolDownTime { get; set; }

    [ProtoMember(17, IsRequired = false)]
    public bool useClearingPart { get; set; }
    
    [ProtoMember(18, IsRequired = false)]
    public bool autoCollect { get; set; }

    [ProtoMember(19, IsRequired = false)]
    public int secondsBetweenRespawns { get; set; }

    /// <summary>
    /// This expression sits next to secondsBetweenRespawns and gives how many come back each time.
    /// </summary>
    [ProtoMember(20, IsRequired = false)]
    public ProtoExpression numToRespawnExpression { get; set; }

    [ProtoMember(21, IsRequired = false)]
    public ProtoExpression gameboardLockedExpression { get; set; }

    [ProtoMember(22, IsRequired = false)]
    public string collectDialogPath { get; set; }

    [ProtoMember(23, IsRequired = false)]
    public bool ignoreExpandedCheck { get; set; }

    [ProtoMember(24, IsRequired = false)]
    public bool forceShowNameOnSelect { get; set; }

    [ProtoMember(25, IsRequired = false)]
    public bool useAllClearingParts { get; set; }

    [ProtoMember(26, IsRequired = false)]
    public bool showNumUsesLeft { get; set; }
}
