/*
 * Carries three optional strings under wire tags 2 to 4 as a ProtoData-derived record with no
 * logic.
 */
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(223, typeof(ProtoData))]
public class ProtoFacebookObject: ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    public string action { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public string objtype { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public string image { get; set; }
}
