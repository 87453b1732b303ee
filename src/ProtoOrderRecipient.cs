/*
 * Names an order recipient with an icon, an expression for unlocking it, and an index into a path.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoOrderRecipient
{
    [ProtoMember(1, IsRequired = false)]
    public string orderRecipientId { get; set; }

    [ProtoMember(2, IsRequired = false)]
    public string icon { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public ProtoExpression unlockExpression { get; set; }
    
    [ProtoMember(4, IsRequired = false)]
    public int pathIndex { get; set; }
}
