/*
 * A temporary building entry of an event, identified only by name.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoEventV2TempBuilding {

    [ProtoBuf.ProtoMember(1, IsRequired = false)]
    public string name;
}
