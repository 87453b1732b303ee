/*
 * Per-level tuning record: level number, XP requirement, desired minutes, coins per crown, crate
 * size and a boost price multiplier, in tags 2 to 8 with 6 unassigned.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class ProtoLevel : ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    public int level { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public int xpRequirement { get; set; }
    
    [ProtoMember(4, IsRequired = false)]
    public int desiredMins { get; set; }
    
    [ProtoMember(5, IsRequired = false)]
    public float coinsPerCrown { get; set; }
    
    [ProtoMember(7, IsRequired = false)]
    public int crateSize { get; set; }
    
    [ProtoMember(8, IsRequired = false)]
    public int boostCoinPriceMultiplier { get; set; }
}
