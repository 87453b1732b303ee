using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// Each ProtoMotd keeps track of a special offer (aka card) that is showed to the user from time to time. Each MOTD has a card type
/// that represents the template used to show the card to the user. Based on requirements and the user's history, different 
/// decisions are made on which cards to show next.
/// </summary>
[ProtoContract()]
[ProtoDerivedFromData(216, typeof(ProtoData))]
public class ProtoMotd : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
    public string experimentName;

    /// <summary>
    /// (optional) String of ids representing the sub-cards represented by this MOTD. E.g. Card with ids
    /// 123 and 456 are represented by this MOTD, then cardDataProtoId==123,456. Whenever possible we take advantage of
    /// multiple referenced types (i.e. 456 is an IAP, but 123 is an Offer).
    /// </summary>
    [ProtoMember(3, IsRequired = false)]
    public int[] variants;

    [ProtoMember(4, IsRequired = false)]
    public int levelRequirement;

    [ProtoMember(5, IsRequired = false)]
    public ProtoExpression customRequirements;

    [ResourcePathValidator]
    [ProtoMember(6, IsRequired = false)]
    [DialogPathValidator]
    public string prefab;

    [ProtoMember(7, IsRequired = false)]
    [ProtoValidateNonNegativeInt32]
    public int cooldownSeconds;

    /// <summary>
    /// MOTDs with limitedTime expiration as zero (unspecified) are assumed to have no expiration.
    /// </summary>
    [ProtoMember(8, IsRequired = false)]
    [ProtoValidateNonNegativeInt32]
    public int limitedTimeSeconds;

    [ProtoMember(10, IsRequired = false)]
    public MotdCardType cardType;

    [ProtoMember(13, IsRequired = false)]
    [ProtoTooltipDescription("This is the market item id")]
    public string marketItemId;

    [ProtoMember(14, IsRequired = false)]
    public string cardDataProtoId { get; set; }

    [ProtoMember(15, IsRequired = false)]
    public string heroName;

    [ProtoMember(16, IsRequired = false)]
    public string heroAnimation;
    
    [ProtoMember(17, IsRequired = false)]
    public int autopopMaxViews;
    
    [ProtoMember(18, IsRequired = false)]
    [ProtoValidateNonNegativeInt32]
    public int autopopCooldownSeconds;

    [ProtoMember(19, IsRequired = false)]
    public bool ignoreGlobalCooldown;

    [ProtoMember(20, IsRequired = false)]
    public string genericMotdDataProtoId;

    [ProtoMember(21, IsRequired = false)]
    public ProtoExpression limitedTimeSecondsExpression;

    [ProtoMember(22, IsRequired = false)]
    public ProtoExpression autopopRequirements;
    
    /// <summary>
    /// Fields below carry no proto member, so they are runtime state that is never loaded from
    /// data.
    /// </summary>
    public bool runtimeViewed;
    public int runtimeAutopopViewedCount;

    /// <summary>
    /// When was this offer last shown to the user
    /// </summary>
    public long runtimeCooldownExpiration;

    /// <summary>
    /// When does this package become not-visible, in UTC.
    /// </summary>
    public long runtimeLimitedTimeExpiration;

    /// <summary>
    /// The next time we're allowed to autopop a MOTD (in UTC).
    /// </summary>
    public long runtimeNextAllowedAutopop;

    /// <summary>
    /// A way check the backend what's wrong with my motds
    /// </summary>
    public string diagnosticMessage;


    /// <summary>
    /// Debug summary of id, viewed flag and cooldown and limited-time expirations; a zero timestamp
    /// prints as "0" instead of being converted to a date.
    /// </summary>
    public override string ToString()
    {
        string cd = runtimeCooldownExpiration == 0? "0" : WellezoConvert.ToStringInvariant(SVTime.ToLocalDateTime(runtimeCooldownExpiration));
        string lt = runtimeLimitedTimeExpiration == 0? "0" : WellezoConvert.ToStringInvariant(SVTime.ToLocalDateTime(runtimeLimitedTimeExpiration));
        return string.Format("{0} - V {1}, C {2}, L {3}", id, runtimeViewed, cd, lt);
    }

    /// <summary>
    /// Splits the comma-separated cardDataProtoId, for example "123,456" gives ["123", "456"];
    /// throws if cardDataProtoId is null.
    /// </summary>
    public string[] getCardDataProtoIds()
    {
        char[] delimiterChars = { ','};
        return cardDataProtoId.Split(delimiterChars);
    }

    /// <summary>
    /// Starter packs, sales, gift-with-purchase and welcome cards, plus None, are hidden while
    /// offline; every other card type can be shown.
    /// </summary>
    public static bool IsOfflineVisible(MotdCardType cardType)
    {
        switch ( cardType )
        {
            case MotdCardType.FlashSale:
            case MotdCardType.None:
            case MotdCardType.StarterPackMetro:
            case MotdCardType.StarterPackWP8:
            case MotdCardType.StarterPackAndroid:
            case MotdCardType.StarterPackKindle:
            case MotdCardType.LapserPack:
            case MotdCardType.FreeGiftWithPurchase:
            case MotdCardType.WelcomeWagon:
                    return false;
            default:
                    return true;
        }
    }
}
