/*
 * A data record that adds one serialized integer, limit, to ProtoData.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
[ProtoDerivedFromData(0xF3, typeof(ProtoData))]
public class ProtoBoostGroup : ProtoData {

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public int limit;
}
