/*
 * One offer inside a ProtoConnect4OfferSet: the item and amount granted, points, coins and xp
 * values, a jackpot flag and the state the offer starts in.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoConnect4Offer {

    /// <summary>
    /// The id is validated against ProtoConnect4OfferSet ids, not against other offers, so it has
    /// to match an offer set record.
    /// </summary>
    [ProtoIdReferenceValidator(typeof(ProtoConnect4OfferSet), true)]
    [ProtoBuf.ProtoMember(1, IsRequired = false)]
    public string id;
    [ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string item;
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public int amount;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public int points;
    [ProtoBuf.ProtoMember(5, IsRequired = false)]
    public int coins;
    [ProtoBuf.ProtoMember(6, IsRequired = false)]
    public int xp;
    [ProtoBuf.ProtoMember(7, IsRequired = false)]
    public bool isJackpot;
    [ProtoBuf.ProtoMember(8, IsRequired = false)]
    public Connect4OfferState initialState;
}
