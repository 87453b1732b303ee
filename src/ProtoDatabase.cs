/*
 * Serializes all proto records as one protobuf message, a string-keyed dictionary in field 1.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoContract(Name = "ProtoDatabase")]
public class ProtoDatabase
{
    [ProtoMember(1)]
    public Dictionary<string, ProtoData> datas;
}
