/*
 * A data record for a dialog tied to an xp requirement, with three loot table ids and a custom
 * title checked by StringReferenceValidator against "Dialogs".
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
[ProtoDerivedFromData(0xE9, typeof(ProtoData))]
public class ProtoCustomMidLevelDialog : ProtoData {

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public int xpRequirement { get; set; }
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public string lootTableId { get; set; }
    [StringReferenceValidator("Dialogs", 0, true)]
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public string customTitle { get; set; }
    [ProtoBuf.ProtoMember(5, IsRequired = false)]
    public string lootTableId2 { get; set; }
    [ProtoBuf.ProtoMember(6, IsRequired = false)]
    public string lootTableId3 { get; set; }
}
