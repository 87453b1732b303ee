/*
 * One co-op challenge: its id, a loot table for rewards, goal and contribution caps, an order
 * limit, a guild currency name, and expressions for duration, start time and jackpot multiplier.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoCoopChallenge {

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string challengeId;
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public ProtoExpression duration;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public string rewardsLootTableId;
    /// <summary>
    /// baseGoal, maxContribution and maxNumOfOrders read as 0 when absent from the data, since none
    /// of them is IsRequired.
    /// </summary>
    [ProtoBuf.ProtoMember(5, IsRequired = false)]
    public int baseGoal;
    [ProtoBuf.ProtoMember(6, IsRequired = false)]
    public int maxContribution;
    [ProtoBuf.ProtoMember(7, IsRequired = false)]
    public int maxNumOfOrders;
    [ProtoBuf.ProtoMember(8, IsRequired = false)]
    public ProtoExpression startTime;
    [ProtoBuf.ProtoMember(9, IsRequired = false)]
    public string guildCurrencyName;
    [ProtoBuf.ProtoMember(10, IsRequired = false)]
    public ProtoExpression jackpotMultiplier;
}
