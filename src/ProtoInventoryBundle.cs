/*
 * Proto record mapping string keys to integer counts in field 2.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class ProtoInventoryBundle : ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    public Dictionary<string, int> items { get; set; }
}
