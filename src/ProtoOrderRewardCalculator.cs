/*
 * Sets how an order's reward is worked out: a calculator type, an XP ratio range, fixed and
 * weighted multipliers, a special chance and an extra loot table with its chance.
 */
using System;
using ProtoBuf;

[ProtoContract]
public class ProtoOrderRewardCalculator
{
    /// <summary>
    /// extraMultiplier has no ProtoMember tag, so serialized data never sets it; the constructor
    /// gives it 1.0 so that multiplying by it changes nothing until code sets another value.
    /// </summary>
    public ProtoOrderRewardCalculator()
    {
        extraMultiplier = 1.0f;
    }

    [ProtoMember(1, IsRequired = false)]
    public RewardCalculatorType type { get; set; }

    [ProtoMember(11, IsRequired = false)]
    [SkipSpreadsheetColumnMapping]
    public Range<float> xpRatioRange { get; set; }

    public float extraMultiplier { get; set; }

    [ProtoMember(12, IsRequired=false)]
    public float staticMultiplier { get; set; }

    [SkipSpreadsheetColumnMapping]
    [ProtoMember(13, IsRequired=false)]
    public float[] dynamicMultipliers { get; set; }

    /// <summary>
    /// Like the XP range and multipliers above, this array is kept out of the spreadsheet column
    /// mapping.
    /// </summary>
    [SkipSpreadsheetColumnMapping]
    [ProtoMember(14, IsRequired=false)]
    public int[] dynamicMultiplierWeights { get; set; }

    [ProtoMember(21, IsRequired=false)]
    public float specialChance { get; set; }

    [ProtoMember(31, IsRequired=false)]
    public string additionalLootTable { get; set; }

    [ProtoMember(32, IsRequired=false)]
    public float lootTableChance { get; set; }
}
