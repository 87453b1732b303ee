/*
 * Holds one merchant's level entry: the number of completed orders for that level, a reward item
 * and amount, and a power pin item.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoMerchantLevel
{
    [ProtoMember(1, IsRequired = false)]
    public string merchantId { get; set; }

    [ProtoMember(2, IsRequired = false)]
    public int merchantLevel { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public int totalOrdersCompleted { get; set; }

    /// <summary>
    /// The validator checks this string against the ids of ProtoInventoryItem records.
    /// </summary>
    [ProtoMember(4, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoInventoryItem))]
    public string rewardItem;

    [ProtoMember(5, IsRequired = false)]
    public int rewardAmount;

    [ProtoMember(6, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoInventoryItem))]
    public string powerPinItem;
}
