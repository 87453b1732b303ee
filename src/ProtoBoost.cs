/*
 * Defines a purchasable boost item stored as protobuf data, along with the base type for the
 * modifiers it carries. ProtoBoost looks up its mods array by modifier type: the strict queries
 * also require the modifier's DoesApply check, while the "Any" queries match on type alone. Its
 * lock and requirement checks evaluate optional ProtoExpression fields, treating a missing
 * expression as unlocked or met. ProtoBoostModifier supplies do-nothing virtual hooks for
 * subclasses. Its static factory builds a subclass for a given modifier type, sets the type, then
 * configures it from a dictionary.
 */
using System.Collections.Generic;

/// <summary>
/// Protobuf tag numbers identify fields in serialized data, so the numbers on these members must
/// not change. Tag 8 is skipped among the fields declared here.
/// </summary>
[ProtoBoostValidator]
[ProtoDerivedFromData(ProtoData.ProtoDataTypes.PROTO_BOOST, typeof(ProtoMarketItem))]
[global::ProtoBuf.ProtoContract]
public class ProtoBoost : ProtoMarketItem, IProtoItem
{
    public ProtoBoost() : base()
    {
    }//ProtoBoost

    [global::ProtoBuf.ProtoMember(3, IsRequired=false), IconReferenceValidator]
    public string icon
    {
        get;
        set;
    }//icon type : string

    /// <summary>
    /// Returns the stored price as is; buyDiscount is not applied here.
    /// </summary>
    public int GetPrice()
    {
        return price;
    }//GetPrice

    /// <summary>
    /// Returns true at the first modifier whose type matches and whose DoesApply accepts the
    /// constant 1 with the caller's parameters. A null mods array gives false. The base DoesApply
    /// always returns false, so only subclasses that override it can match.
    /// </summary>
    public bool HasModifierOfType(BoostModifierType type, params object[] parameters)
    {
        if (mods != null)
        {
            foreach (ProtoBoostModifier mod in mods)
            {
                if (mod.type == type
                    && mod.DoesApply(1, parameters))
                {
                    return true;
                }//if
            }//foreach
        }//if

        return false;
    }//HasModifierOfType

    /// <summary>
    /// Unlike HasModifierOfType, this matches on type alone: parameters are ignored and DoesApply
    /// is never called.
    /// </summary>
    public bool HasAnyModifierOfType(BoostModifierType type, params object[] parameters)
    {
        if (mods != null)
        {
            foreach (ProtoBoostModifier mod in mods)
            {
                if (mod.type == type)
                {
                    return true;
                }//if
            }//foreach
        }//if

        return false;
    }//HasAnyModifierOfType

    /// <summary>
    /// Returns the amount of the first matching modifier that DoesApply accepts, and 0 otherwise,
    /// so a zero amount looks the same as no match. Example: with mods [Cost amount 5 rejected by
    /// DoesApply, Cost amount 10 accepted], this returns 10.
    /// </summary>
    public int GetModifierAmountByType(BoostModifierType type, params object[] parameters)
    {
        if (mods != null)
        {
            foreach (ProtoBoostModifier mod in mods)
            {
                if (mod.type == type
                    && mod.DoesApply(1, parameters))
                {
                    return mod.amount;
                }//if
            }//foreach
        }//if

        return 0;
    }//GetModifierAmountByType

    /// <summary>
    /// Takes the first modifier of the type without calling DoesApply. With mods [Cost 5 rejected,
    /// Cost 10 accepted], this returns 5 while GetModifierAmountByType returns 10.
    /// </summary>
    public int GetAnyModifierAmountByType(BoostModifierType type, params object[] parameters)
    {
        if (mods != null)
        {
            foreach (ProtoBoostModifier mod in mods)
            {
                if (mod.type == type)
                {
                    return mod.amount;
                }//if
            }//foreach
        }//if

        return 0;
    }//GetAnyModifierAmountByType

    /// <summary>
    /// A missing unlock expression gives 0; otherwise the evaluated value is used, with 0 as the
    /// fallback passed to the evaluator.
    /// </summary>
    public long UnlockMoment()
    {
        return unlockAfterTimestamp == null ? 0 : unlockAfterTimestamp.EvaluateOrDefault(0L);
    }//UnlockMoment

    /// <summary>
    /// Locked only while SVTime reports a positive number of seconds left before UnlockMoment.
    /// </summary>
    public bool IsLocked()
    {
        return SVTime.SecondsUntil(UnlockMoment()) > 0;
    }//IsLocked

    /// <summary>
    /// A null requirements expression counts as met, and evaluation falls back to true.
    /// </summary>
    public bool AreRequirementsMet()
    {
        return requirements == null || requirements.EvaluateOrDefault(true);
    }//AreRequirementsMet

    /// <summary>
    /// Falls back to the inherited id when typeID is null or empty.
    /// </summary>
    public string GetTypeId()
    {
        return string.IsNullOrEmpty(typeID) ? id : typeID;
    }//GetTypeId

    /// <summary>
    /// Picks a localization key from the size of duration, which is in seconds. A non-empty
    /// specificKey replaces the key in every branch. Each branch passes the same name/value pairs,
    /// where days, hours and minutes are each the whole duration in that unit, not its parts.
    /// </summary>
    public string GetLocalizedTempDurationText(string specificKey = "", string format = "dhms%")
    {
        string ret = string.Empty;

        // Integer division means this needs at least three whole DAY_SECONDS. A duration of two
        // and a half days divides to 2, fails this test, and falls to the hours branch.
        if ((this.duration / SVTime.DAY_SECONDS) > 2)
        {
            ret = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", specificKey == string.Empty ? "MarketCardHero_TempDays" : specificKey,
                    new object[] {
                    "item", this.GetItemName(),
                    "time", SVTime.SecondsAsFormattedString(this.duration, 2, format),
                    "days", this.duration / SVTime.DAY_SECONDS,
                    "hours", this.duration / SVTime.HOUR_SECONDS,
                    "minutes", this.duration / SVTime.MINUTE_SECONDS
                    }
                );
        }
        else if ((this.duration / SVTime.HOUR_SECONDS) > 2)
        {
            // Reached when whole days are at most 2 but whole hours exceed 2.
            ret = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", specificKey == string.Empty ? "MarketCardBoost_TempHours" : specificKey,
                    new object[] {
                    "item", this.GetItemName(),
                    "time", SVTime.SecondsAsFormattedString(this.duration, 2, format),
                    "days", this.duration / SVTime.DAY_SECONDS,
                    "hours", this.duration / SVTime.HOUR_SECONDS,
                    "minutes", this.duration / SVTime.MINUTE_SECONDS
                    }
                );
        }
        else
        {
            // Durations of under three whole hours, including 0, use the minutes key.
            ret = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", specificKey == string.Empty ? "MarketCardBoost_TempMinutes" : specificKey,
                    new object[] {
                    "item", this.GetItemName(),
                    "time", SVTime.SecondsAsFormattedString(this.duration, 2, format),
                    "days", this.duration / SVTime.DAY_SECONDS,
                    "hours", this.duration / SVTime.HOUR_SECONDS,
                    "minutes", this.duration / SVTime.MINUTE_SECONDS
                    }
                );
        }//if-else

        return ret;
    }//GetLocalizedTempDurationText
    ////////////////////////////////////////
    // START PROPERTIES
    ////////////////////////////////////////
    [global::ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string typeID;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false), ResourcePathArrayValidator]
    public string prefabs;
    [global::ProtoBuf.ProtoMember(5, IsRequired = false)]
    public string currency;
    [global::ProtoBuf.ProtoMember(6, IsRequired = false)]
    public int price;
    /// <summary>
    /// Length in seconds, read only by GetLocalizedTempDurationText here.
    /// </summary>
    [global::ProtoBuf.ProtoMember(7, IsRequired = false)]
    public int duration;
    [global::ProtoBuf.ProtoMember(9, IsRequired = false)]
    public string color;
    /// <summary>
    /// Searched in array order by the modifier queries, so the first matching entry wins. Null
    /// means the boost has no modifiers.
    /// </summary>
    [global::ProtoBuf.ProtoMember(10, IsRequired = false)]
    public ProtoBoostModifier[] mods;
    [global::ProtoBuf.ProtoMember(11, IsRequired = false)]
    public string consumableItemId;
    [global::ProtoBuf.ProtoMember(12, IsRequired = false)]
    public int consumableAmount;
    [global::ProtoBuf.ProtoMember(13, IsRequired = false)]
    public float buyDiscount;
    [global::ProtoBuf.ProtoMember(14, IsRequired = false)]
    public string bannerPrefab;
    /// <summary>
    /// Left false unless the data sets it.
    /// </summary>
    [global::ProtoBuf.ProtoMember(15, IsRequired = false)]
    public bool allowFirstFreeBoost = false;
    [global::ProtoBuf.ProtoMember(16, IsRequired = false)]
    public BoostCategory boostCategory;
    [global::ProtoBuf.ProtoMember(17, IsRequired = false)]
    public string[] incompatibleIds;
    [global::ProtoBuf.ProtoMember(18, IsRequired = false)]
    public string groupId;
    /// <summary>
    /// Read through UnlockMoment and IsLocked.
    /// </summary>
    [global::ProtoBuf.ProtoMember(19, IsRequired = false)]
    public ProtoExpression unlockAfterTimestamp;
    /// <summary>
    /// Read through AreRequirementsMet.
    /// </summary>
    [global::ProtoBuf.ProtoMember(20, IsRequired = false)]
    public ProtoExpression requirements;
    [global::ProtoBuf.ProtoMember(21, IsRequired = false)]
    public string purchaseDialog;
    [global::ProtoBuf.ProtoMember(22, IsRequired = false)]
    public int applyOrder;
}//ProtoBoost
/// <summary>
/// Base modifier whose hooks do nothing and whose DoesApply always returns false. Subclasses
/// created by CreateBoostModWithConfig override these to take effect.
/// </summary>
[global::ProtoBuf.ProtoContract]
public class ProtoBoostModifier
{
    public const int BOOSTMOD_LT_BONUS_HERO_DROP = 777;
    public const int BOOSTMOD_LT_DROP_MULTIPLIER = 778;
    public const int BOOSTMOD_LT_ADD_RANDOM_DROP = 779;
    public const int BOOSTMOD_ORDERBOARD_OFFER_BONUS = 780;
    public const int BOOSTMOD_SOCIAL_SPINS_BONUS = 781;
    public const int BOOSTMOD_RUIN_WAIT_TIME = 782;
    public const int BOOSTMOD_LT_DROP_AMOUNT = 783;
    public const int BOOSTMOD_GROW_TIME = 784;
    public const int BOOSTMOD_SELL_ITEM_COIN_BONUS = 785;
    public const int BOOSTMOD_SPAWN_HERO = 786;
    public const int BOOSTMOD_HELPING_HAND_INTERVAL = 787;
    public const int BOOSTMOD_ASYM_PARTDROP = 788;
    public const int BOOSTMOD_INSTANT_FINISH = 789;
    public const int BOOSTMOD_CRAFTING_FRENZY = 790;
    public const int BOOSTMOD_DOOBERS = 791;
    public const int BOOSTMOD_COST = 792;
    public const int BOOSTMOD_EVENT_POINTS = 793;

    [global::ProtoBuf.ProtoMember(1, IsRequired=false)]
    public string id;
    [global::ProtoBuf.ProtoMember(2, IsRequired=false), ProtoIdReferenceValidator(typeof(ProtoBoost), true)]
    public string boostId;
    /// <summary>
    /// Set by the factory before InitializeFromConfig runs.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired=false)]
    public BoostModifierType type;
    /// <summary>
    /// The value returned by ProtoBoost's amount queries, and 0 when the config omits it.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired=false)]
    public int amount;


    public ProtoBoostModifier()
    {
    }//ProtoBoostModifier

    /// <summary>
    /// No-op hook for subclasses to override.
    /// </summary>
    public virtual void AcquireModifier()
    {
    }


    public virtual void ActivateModifier(Boost parentBoost = null)
    {
    }//ActivateModifier


    public virtual void DeactivateModifier(Boost parentBoost = null)
    {
    }//DeactivateModifier

    // If and how we should be modified. Override this in subclasses to include checks.
    public virtual object ApplyModifier(object valueToBoost, params object[] parameters)
    {
        return valueToBoost;
    }//ApplyModifier

    /// <summary>
    /// The overload is chosen at compile time from the argument's static type, so an int argument
    /// binds here rather than to the object version.
    /// </summary>
    public virtual int ApplyModifier(int valueToBoost, params object[] parameters)
    {
        return valueToBoost;
    }

    public virtual float ApplyModifier(float valueToBoost, params object[] parameters)
    {
        return valueToBoost;
    }

    public virtual string ApplyModifier(string valueToBoost, params object[] parameters)
    {
        return valueToBoost;
    }

    /// <summary>
    /// Returning false here keeps plain base modifiers from ever matching in HasModifierOfType or
    /// GetModifierAmountByType.
    /// </summary>
    public virtual bool DoesApply(object valueToBoost, params object[] parameters)
    {
        return false;
    }//DoesApply

    // Configure me.
    public virtual void InitializeFromConfig(Dictionary<string, object> config)
    {
        // Only id and amount are read here, with null and 0 passed as fallbacks. The type comes
        // from the factory, and boostId is not set by this method.
        id = config.GetOrDefault("id", (string)null);    // The ID can either be an appID or a string.
        amount = config.GetOrDefault<int>("amount", 0);
    }//InitializeFromConfig

    /// <summary>
    /// Maps 14 modifier types to their subclasses. Any other type leaves the result null, skips
    /// configuration, and returns null, which callers must handle.
    /// </summary>
    public static ProtoBoostModifier CreateBoostModWithConfig(BoostModifierType type, Dictionary<string, object> config)
    {
        ProtoBoostModifier modToReturn = null;

        switch (type)
        {
        case BoostModifierType.BonusSellCoins:


            modToReturn = new BoostModSellItemCoinBonus();
            break;

        case BoostModifierType.InstantFinish:

            modToReturn = new BoostModInstantFinish();
            break;

        case BoostModifierType.GrowTime:

            modToReturn = new BoostModGrowTime();
            break;

        case BoostModifierType.LootTable_DropAmount:

            modToReturn = new BoostModLTDropAmount();
            break;

        case BoostModifierType.LootTable_AddRandomDrop:

            modToReturn = new BoostModLTAddRandomDrop();
            break;

        case BoostModifierType.LootTableGroup_DropMultiplier:

            modToReturn = new BoostModLTDropMultiplier();
            break;

        case BoostModifierType.LootTable_BonusHeroDropRate:

            modToReturn = new BoostModLTBonusHeroDropRate();
            break;

        case BoostModifierType.OrderboardOfferBonus:

            modToReturn = new BoostModOrderboardOfferBonus();
            break;

        case BoostModifierType.Ruin_WaitTime:

            modToReturn = new BoostModRuinWaitTime();
            break;

        case BoostModifierType.SocialDailySpinsBonus:

            modToReturn = new BoostModSocialDailySpins();
            break;

        case BoostModifierType.CraftingFrenzy:

            modToReturn = new BoostModCraftingFrenzy();
            break;

        case BoostModifierType.Doobers:

            modToReturn = new BoostModDoobers();
            break;

        case BoostModifierType.Cost:

            modToReturn = new BoostModCost();
            break;

        case BoostModifierType.EventPoints:

            modToReturn = new BoostModEventPoints();
            break;
        }//switch

        if (modToReturn != null)
        {
            // Type is assigned before InitializeFromConfig so that an override can already see it
            // while reading its config.
            modToReturn.type = type;
            modToReturn.InitializeFromConfig(config);
        }//if

        return modToReturn;
    }//CreateBoostModWithConfig

}//ProtoBoostModifier
