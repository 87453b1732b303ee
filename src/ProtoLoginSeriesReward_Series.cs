/*
 * Serialized definition of a login reward series, registered as ProtoData subtype 283. It holds a
 * reward id, localization keys for the title, reward and cleanup texts, and a requirements
 * expression. The Dates list is not serialized. skipFinalReward is the only optional member.
 */
using System.Collections.Generic;

using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(283, typeof(ProtoData))]
public class ProtoLoginSeriesReward_Series : ProtoData
{
    /// <summary>
    /// The validator checks only that this names some ProtoData, not a particular type.
    /// </summary>
    [ProtoMember(2, IsRequired = true)]
    [ProtoIdReferenceValidator(typeof(ProtoData))]
    public string rewardId;

    // Localized text, keys to.
    [ProtoMember(3, IsRequired = true)]
    public string titleKey;
    [ProtoMember(4, IsRequired = true)]
    public string rewardPossibleDescriptionKey;
    [ProtoMember(5, IsRequired = true)]
    public string rewardImpossibleDescriptionKey;
    [ProtoMember(6, IsRequired = true)]
    public string rewardImpossibleLastDateDescriptionKey;
    [ProtoMember(7, IsRequired = true)]
    public string cleanupTitleKey;
    [ProtoMember(8, IsRequired = true)]
    public string cleanupBonusDescriptionKey;
    [ProtoMember(9, IsRequired = true)]
    public string cleanupNoBonusDescriptionKey;
    [ProtoMember(10, IsRequired = true)]
    public ProtoExpression requirementsExpression;

    // Calculated values.
    public List<ProtoLoginSeriesReward_Date> Dates;
    /// <summary>
    /// Tag 11 follows the unserialized Dates field, so the declaration order does not match the tag
    /// order.
    /// </summary>
    [ProtoMember(11, IsRequired = false)]
    public bool skipFinalReward;
}
