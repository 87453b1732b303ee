/*
 * Holds one fixed order inside a sequence, with its tasks and rewards as strings, a recipient id
 * and a rushed time in seconds.
 */
using ProtoBuf;
[ProtoContract]
public class ProtoScriptedOrder
{
    [ProtoMember(1, IsRequired = false)]
    public string sequenceId { get; set; }

    [ProtoMember(2, IsRequired = false)]
    public string tasks { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public string rewards { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public string recipientId { get; set; }

    [ProtoMember(5, IsRequired = false)]
    public int rushedTimeSeconds { get; set; }
}
