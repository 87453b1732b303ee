/*
 * Holds one storage level record. Its level, item total and storage type are required, so
 * protobuf-net writes them even at default values, while upgradeCosts is an optional array of
 * string and int pairs.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(211, typeof(ProtoData))]
public class ProtoStorageLevel : ProtoData
{
    [ProtoMember(2, IsRequired = true)]
    public int level { get; set; }

    [ProtoMember(3, IsRequired = true)]
    public int totalItems { get; set; }

    [ProtoIdArrayReferenceValidator(typeof(ProtoInventoryItem), true)]
    [ProtoMember(4, IsRequired = false)]
    public KeyValuePair<string, int>[] upgradeCosts { get; set; }

    [ProtoMember(5, IsRequired = true)]
    public FarmStorageType type { get; set; }
}
