/*
 * A set of loot table edits split into fixed, random and hero drops, with a table name and
 * ProtoLootTableValidator on the record.
 */
using ProtoBuf;
using UnityEngine;

[ProtoLootTableValidator]
[ProtoBuf.ProtoContract]
[ProtoDerivedFromData(0xEC, typeof(ProtoData))]
public class ProtoLootTableChanges : ProtoData {

    /// <summary>
    /// Starts all three drop arrays empty rather than null.
    /// </summary>
    public ProtoLootTableChanges() {
      fixedDrops = new ProtoFixedLootInfo[0];
      randomDrops = new ProtoRandomLootInfo[0];
      heroDrops = new ProtoHeroLootInfo[0];
    }
    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public ProtoFixedLootInfo[] fixedDrops;
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public ProtoRandomLootInfo[] randomDrops;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public ProtoHeroLootInfo[] heroDrops;
    [ProtoBuf.ProtoMember(5, IsRequired = false)]
    public string tableName;
}
