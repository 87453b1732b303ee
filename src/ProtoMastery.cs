/*
 * A mastery record for one item: difficulty, tiers, a prefab path, and grouping data with a filter
 * expression and a newspaper icon prefab.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
[ProtoDerivedFromData(0xEA, typeof(ProtoData))]
public class ProtoMastery : ProtoData {

    /// <summary>
    /// tiers starts as an empty array, so a new record does not have it null until something
    /// assigns null.
    /// </summary>
    public ProtoMastery() {
      tiers = new ProtoMasteryTier[0];
    }
    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string itemId;
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public int difficulty;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public ProtoMasteryTier[] tiers;
    [ProtoBuf.ProtoMember(5, IsRequired = false)]
    [ResourcePathValidator]
    public string prefab;
    [ProtoBuf.ProtoMember(6, IsRequired = false)]
    public string groupName { get; set; }
    [ProtoBuf.ProtoMember(7, IsRequired = false)]
    public ProtoExpression filterExpression { get; set; }
    [ProtoBuf.ProtoMember(8, IsRequired = false)]
    public string newspaperIconPrefab { get; set; }
}
