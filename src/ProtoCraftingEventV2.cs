/*
 * A crafting event as a ProtoEventV2 subtype: its phases plus a last-chance window in seconds, a
 * price, and the inventory item used as currency for that purchase; ProtoCraftingEventV2Validator
 * is attached to the record.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
[ProtoDerivedFromData(0xEF, typeof(ProtoEventV2))]
[ProtoCraftingEventV2Validator]
public class ProtoCraftingEventV2 : ProtoEventV2 {

    [ProtoBuf.ProtoMember(1000, IsRequired = false)]
    public ProtoCraftingEventV2Phase[] phases;
    [ProtoBuf.ProtoMember(1001, IsRequired = false)]
    public int lastChanceTimeSeconds;
    [ProtoBuf.ProtoMember(1002, IsRequired = false)]
    public int lastChanceBuyPrice;
    [ProtoIdReferenceValidator(typeof(ProtoInventoryItem), false, null)]
    [ProtoBuf.ProtoMember(1003, IsRequired = false)]
    public string lastChanceBuyCurrency;
}
