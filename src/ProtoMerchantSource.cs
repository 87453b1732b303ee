/*
 * Describes how an item comes from a merchant, with chance, slot, point and jackpot values, plus
 * an optional expression as a custom requirement.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoMerchantSource
{
    [ProtoMember(1, IsRequired = false)]
    public string merchantId { get; set; }

    [ProtoMember(2, IsRequired = false)]
    public string itemId { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public int chance { get; set; }
    
    [ProtoMember(4, IsRequired = false)]
    public int maxSlots { get; set; }

    /// <summary>
    /// Public fields as well as properties are serialized here, because each one carries its own
    /// ProtoMember tag.
    /// </summary>
    [ProtoMember(6, IsRequired = false)]
    public int points;

    [ProtoMember(7, IsRequired = false)]
    public int minPoints;

    [ProtoMember(8, IsRequired = false)]
    public int pointMultiplier;

    [ProtoMember(9, IsRequired = false)]
    public int maxPoints;

    /// <summary>
    /// This member uses tag 5 even though it is declared after tag 9; protobuf-net goes by the tag
    /// number, not by where the member appears.
    /// </summary>
    [ProtoMember(5, IsRequired = false)]
    public int pikeSpecialChance { get; set; }

    [ProtoMember(10, IsRequired = false)]
    public bool isJackpot;

    [ProtoMember(11, IsRequired = false)]
    public ProtoExpression customRequirement;
}
