/*
 * A sea sector data record holding a single hero string.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
[ProtoDerivedFromData(0xF4, typeof(ProtoData))]
public class ProtoSeaSector : ProtoData {

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string hero { get; set; }
}
