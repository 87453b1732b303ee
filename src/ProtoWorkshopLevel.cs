/*
 * Holds one workshop level: a limit, upgrade costs as string and int pairs checked against
 * inventory items, and two float discounts for time and ingredients.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoContract()]
[ProtoDerivedFromData(226, typeof(ProtoData))]
public class ProtoWorkshopLevel : ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    public int limit { get; set; }

    [ProtoMember(3, IsRequired = false)]
    [ProtoIdArrayReferenceValidator(typeof(ProtoInventoryItem), true)]
    public KeyValuePair<string, int>[] upgradeCosts { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public float timeDiscount { get; set; }

    [ProtoMember(5, IsRequired = false)]
    public float ingredientDiscount { get; set; }
}
