/*
 * An animation entry for a treasure hunt: a prefab path with a parent and an attach point, a
 * priority, and a multi-group name that is not IsRequired.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoTreasureHuntAnim {

    [ProtoBuf.ProtoMember(1, IsRequired = false)]
    public string id;
    /// <summary>
    /// Members 2–5 are IsRequired, so protobuf-net writes them even at their default value.
    /// </summary>
    [ProtoBuf.ProtoMember(2, IsRequired = true)]
    public string prefabPath { get; set; }
    [ProtoBuf.ProtoMember(3, IsRequired = true)]
    public string parent { get; set; }
    [ProtoBuf.ProtoMember(4, IsRequired = true)]
    public string attachPoint { get; set; }
    [ProtoBuf.ProtoMember(5, IsRequired = true)]
    public int priority { get; set; }
    [ProtoBuf.ProtoMember(6, IsRequired = false)]
    public string multiGroup { get; set; }
}
