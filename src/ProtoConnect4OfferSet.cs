/*
 * A Connect4 offer set record holding its offers with minimum and maximum level, a requirements
 * expression, a priority, a fast-finish time in seconds with its bonus, and a buy-through price;
 * ProtoConnect4OfferSetValidator is attached to the record as a whole.
 */
using ProtoBuf;
using UnityEngine;

[ProtoDerivedFromData(0xF7, typeof(ProtoData))]
[ProtoConnect4OfferSetValidator]
[ProtoBuf.ProtoContract]
public class ProtoConnect4OfferSet : ProtoData {

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public int minLevel;
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public int maxLevel;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public ProtoExpression requirements;
    [ProtoBuf.ProtoMember(5, IsRequired = false)]
    public int fastFinishTimeSeconds;
    [ProtoBuf.ProtoMember(6, IsRequired = false)]
    public int fastFinishBonus;
    [ProtoBuf.ProtoMember(7, IsRequired = false)]
    public int buyThroughPrice;
    [ProtoBuf.ProtoMember(10, IsRequired = false)]
    public ProtoConnect4Offer[] offers;
    [ProtoBuf.ProtoMember(11, IsRequired = false)]
    public int priority;
}
