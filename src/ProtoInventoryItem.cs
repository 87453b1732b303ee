/*
 * Describes one inventory item as a protobuf record built on ProtoData, grouping storage, pricing,
 * source, crafting, seafaring and event fields. Most members are plain serialized values. Three
 * computed members combine them at read time: Icon picks between icon and altIcon, showInStorage
 * gates on the barn and silo flags, and IsVisibleInCrafting evaluates visibleExpression. Tag
 * numbers follow no order and have gaps, and only they identify fields on the wire. Renaming or
 * regrouping members is harmless, but changing a number breaks stored data. Validator attributes
 * mark string members that must name existing icons or resource paths.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoInventoryItemValidator]
[ProtoContract]
public class ProtoInventoryItem : ProtoData, IProtoItem
{
    /// <summary>
    /// icon's validator reports at Error severity, while altIcon's uses the validator's default
    /// severity.
    /// </summary>
    [ProtoMember(15, IsRequired = false)]
    [IconReferenceValidator(DataValidatorProblemSeverity.Error)]
    public string icon { get; set; }

    [ProtoMember(70, IsRequired = false)]
    [IconReferenceValidator]
    public string altIcon { get; set; }

    [ProtoMember(71, IsRequired = false)]
    public ProtoExpression altVisualExpression { get; set; }

    #region Inventory

    public string Icon
    {
        get
        {
            // Returns altIcon only when all three hold: altVisualExpression exists, altIcon is
            // non-empty, and the expression evaluates true, with false as the default result.
            // Otherwise it returns icon. The cheap checks come first, so the expression is never
            // evaluated when altIcon is empty. Example: altIcon "x" and an expression that is true
            // give "x"; altIcon null gives icon.
            if (
                this.altVisualExpression != null
                && !string.IsNullOrEmpty(this.altIcon)
                && this.altVisualExpression.EvaluateOrDefault(false)
            )
            {
                return this.altIcon;
            }

            return this.icon;
        }
    }

    /// <summary>
    /// With IsRequired = false, protobuf-net may omit zero, false and null values, so an absent
    /// field reads as the type default. A levelUnlock of 0 and a missing levelUnlock look the same.
    /// </summary>
    [ProtoMember(9, IsRequired = false)]
    public int levelUnlock { get; set; }

    [ProtoMember(31, IsRequired = false)]
    public bool canBeVisibleBeforeAlmostUnlocked { get; set; }

    [ProtoMember(30, IsRequired = false)]
    public ProtoExpression visibleExpression { get; set; }
    public bool IsVisibleInCrafting()
    {
        // Evaluates with an auto-eval context wrapping this item, using true as the default
        // result, so an item stays visible when the expression gives no answer.
        return this.visibleExpression.EvaluateOrDefault(
            true,
            new ProtoExpressionAutoEvalContext(this)
        );
    }

    [ProtoMember(16, IsRequired = false)]
    public bool showInBarn { get; set; }

    [ProtoMember(17, IsRequired = false)]
    public bool showInSilo { get; set; }

    /// <summary>
    /// Public field rather than property; protobuf-net serializes it the same way.
    /// </summary>
    [ProtoMember(92, IsRequired = false)]
    public ProtoExpression showInStorageExpression;
    public bool showInStorage
    {
        get
        {
            // An item flagged for neither barn nor silo is never shown, whatever the expression
            // says, and the expression is not evaluated at all.
            if (!this.showInBarn && !this.showInSilo)
            {
                return false;
            }

            // With a storage flag set, a missing expression means shown; otherwise the
            // expression's result counts, defaulting to true. Example: showInBarn true and an
            // expression that evaluates false give false.
            return
                this.showInStorageExpression != null
                ? this.showInStorageExpression.EvaluateOrDefault(true)
                : true;
        }
    }

    [ProtoMember(28, IsRequired = false)]
    public int storageLimit { get; set; }

    [ProtoMember(49, IsRequired = false)]
    public int maxInventoryCount { get; set; }

    [ProtoMember(60, IsRequired = false)]
    public bool allowMaxOverflow { get; set; }
    #endregion

    #region Financial Data
    /// <summary>
    /// Written as 03, this is tag 3, the lowest tag in the class. Each pair holds a string key and
    /// an int amount.
    /// </summary>
    [ProtoMember(03, IsRequired = false)]
    public KeyValuePair<string, int>[] purchaseCosts { get; set; }
    #endregion

    #region Item Acquisition Location
    [ProtoMember(19, IsRequired = false)]
    public string source1 { get; set; }

    [ProtoMember(20, IsRequired = false)]
    public string source2 { get; set; }

    [ProtoMember(21, IsRequired = false)]
    public string source3 { get; set; }

    [ProtoMember(67, IsRequired = false)]
    public string millSource { get; set; }

    [ProtoMember(58, IsRequired = false)]
    public string expansion1 { get; set; }

    [ProtoMember(59, IsRequired = false)]
    public string expansion2 { get; set; }
    #endregion

    #region Crafting
    [ProtoMember(22, IsRequired = false)]
    public int creationTimeSeconds { get; set; }

    [ProtoMember(23, IsRequired = false)]
    public int creationAccelerationCashCost { get; set; }

    [ProtoMember(27, IsRequired = false)]
    public int creationTimeFromScratchSeconds { get; set; }

    [ProtoMember(24, IsRequired = false)]
    public int sellPrice { get; set; }

    [ProtoMember(25, IsRequired = false)]
    public int hardCashPrice { get; set; }

    [ProtoMember(26, IsRequired = false)]
    public string craftingLoot { get; set; }
    #endregion

    #region Seafaring
    [ProtoMember(32, IsRequired = false)]
    public int minSeafaringAmount { get; set; }

    [ProtoMember(33, IsRequired = false)]
    public int maxSeafaringAmount { get; set; }

    [ProtoMember(56, IsRequired = false)]
    public int minSeafaringPrice { get; set; }

    [ProtoMember(57, IsRequired = false)]
    public int maxSeafaringPrice { get; set; }

    [ProtoMember(35, IsRequired = false)]
    public bool seafaringBlackList { get; set; }
    #endregion

    #region Item Doobers
    [ProtoMember(38, IsRequired = false)]
    public string dooberCollectSound { get; set; }
    #endregion

    #region NPC Division
    [ProtoMember(43, IsRequired = false)]
    public int hideInMerchantLevel { get; set; }

    [ProtoMember(47, IsRequired = false)]
    public int hideInDragonMerchantLevel { get; set; }

    [ProtoMember(44, IsRequired = false)]
    public int difficulty { get; set; }

    [ProtoMember(45, IsRequired = false)]
    public int offerPrice { get; set; }

    [ProtoMember(46, IsRequired = false)]
    public int offerXp { get; set; }
    #endregion

    #region Crafting Options
    [ProtoMember(50, IsRequired = false)]
    public bool canSendToBackForty { get; set; }

    [ProtoMember(51, IsRequired = false)]
    public bool isBasic { get; set; }

    [ProtoMember(54, IsRequired = false)]
    public string craftingLocationOverride { get; set; }

    [ProtoMember(52, IsRequired = false)]
    public string craftingRewardOverride { get; set; }

    [ProtoMember(53, IsRequired = false)]
    public int craftingRewardAmountOverride { get; set; }

    [ProtoMember(55, IsRequired = false)]
    public bool isRare { get; set; }

    [ProtoMember(61, IsRequired = false)]
    public string forEventId { get; set; }

    [ProtoMember(62, IsRequired = false)]
    public int ordersBonusBarPoints { get; set; }

    [ProtoMember(63, IsRequired = false)]
    public ProtoExpression customGrantExpression { get; set; }

    [ProtoMember(64, IsRequired = false)]
    public string dooberOverride { get; set; }

    [ProtoMember(65, IsRequired = false)]
    public string masteryId { get; set; }

    [ResourcePathValidator]
    [ProtoMember(66, IsRequired = false)]
    public string dooberPrefab { get; set; }

    [ProtoMember(73, IsRequired = false)]
    public bool prizeBoxStack { get; set; }

    [ProtoMember(69, IsRequired = false)]
    public string eventMilestoneGroup { get; set; }

    [ProtoMember(72, IsRequired = false)]
    public ProtoExpression eventCleanupExpression { get; set; }

    [ProtoMember(74, IsRequired = false)]
    public int selfDestructSeconds { get; set; }

    [ProtoMember(78, IsRequired = false)]
    public ProtoExpression selfDestructExpression { get; set; }

    [ProtoMember(75, IsRequired = false)]
    public ProtoExpression customNotifyExpression { get; set; }

    [ProtoMember(76, IsRequired = false)]
    [ResourcePathValidator]
    public string customNotifyPrefab { get; set; }

    [ProtoMember(77, IsRequired = false)]
    [ResourcePathValidator]
    public string poiDooberPrefab { get; set; }

    [ProtoMember(79, IsRequired = false)]
    public bool hideUpgradePanel { get; set; }

    [ProtoMember(80, IsRequired = false)]
    public ProtoExpression customUnlockExpression { get; set; }

    [ProtoMember(81, IsRequired = false)]
    public string customUnlockText { get; set; }

    [ProtoMember(82, IsRequired = false)]
    public bool hideTimer { get; set; }

    [ProtoMember(83, IsRequired = false)]
    public string prizeBoxId { get; set; }

    [ProtoMember(84, IsRequired = false)]
    public bool usePrizeBoxV2 { get; set; }

    [ProtoMember(85, IsRequired = false)]
    public string visual3D { get; set; }

    [ProtoMember(86, IsRequired = false)]
    [ResourcePathValidator]
    public string iconPrefab { get; set; }

    [ProtoMember(87, IsRequired = false)]
    public bool themedItem { get; set; }

    [ProtoMember(88, IsRequired = false)]
    public int NPCSellerCoinMultiplier { get; set; }

    [ProtoMember(89, IsRequired = false)]
    public int craftingLevelUnlockOverride { get; set; }

    [ProtoMember(90, IsRequired = false)]
    public bool craftingMaxOverflow { get; set; }

    /// <summary>
    /// A long public field, serialized just like the properties around it.
    /// </summary>
    [ProtoMember(91, IsRequired = false)]
    public long endTradeTimeStamp;

    [ProtoMember(93, IsRequired = false)]
    public bool isEventPoint { get; set; }

    [ProtoMember(94, IsRequired = false)]
    public string dooberTweenCompleteSound { get; set; }

    [ProtoMember(95, IsRequired = false)]
    public bool forCruiseShip { get; set; }

    #endregion

    #region Additional Runtime Data
    /// <summary>
    /// Has no ProtoMember, so protobuf-net never writes or reads it. It holds 0 after
    /// deserialization until code assigns it.
    /// </summary>
    public int itemIndex { get; set; }
    #endregion

}
