/*
 * Serializable cruise ship event data, registered as ProtoData subtype 284. It holds the schedule,
 * cooldowns, skip costs, order slot limits, dialog and FTUE ids, and milestone loot ids as plain
 * properties with no logic. The ProtoMember numbers identify fields in the serialized data, so
 * existing numbers must not be changed or reused.
 */
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(284, typeof(ProtoData))]
public class ProtoCruiseShip : ProtoData
{
    public ProtoCruiseShip()
    {}

    [ProtoMember(2)]
    public string themeId { get; set; }

    [ProtoMember(3)]
    public long startTimestamp { get; set; }

    [ProtoMember(4)]
    public long durationSeconds  { get; set; }

    /// <summary>
    /// ProtoMember tags jump from 4 to 8 here, leaving 5 to 7 unassigned in this class.
    /// </summary>
    [ProtoMember(8)]
    public string endDay { get; set; }

    [ProtoMember(9)]
    public ProtoExpression unlockExpression { get; set; }

    [ProtoMember(10)]
    public long orderCooldownSeconds { get; set; }

    [ProtoMember(11)]
    public long trashCooldownSeconds { get; set; }

    [ProtoMember(12)]
    public int personalGoal { get; set; }

    [ProtoMember(13)]
    public int numExcursion { get; set; }

    [ProtoMember(14)]
    public int skipCoolDownCost { get; set; }

    [ProtoMember(15)]
    public int skipTrashCooldownCost { get; set; }

    [ProtoMember(16)]
    public int startNumOrderSlots { get; set; }

    [ProtoMember(17)]
    public int maxNumOrderSlots { get; set; }

    /// <summary>
    /// The slot cost is an expression rather than a fixed int, unlike the two skip costs.
    /// </summary>
    [ProtoMember(18)]
    public ProtoExpression slotGemCostExpression { get; set; }

    [ProtoMember(19)]
    public int bonusHappiness { get; set; }

    [ProtoMember(20)]
    public string introFtueId { get; set; }

    [ProtoMember(21)]
    public string introMotd { get; set; }

    [ProtoMember(22)]
    public string mainDialog { get; set; }

    [ProtoMember(23)]
    public string cleanupDialog { get; set; }
    
    /// <summary>
    /// This is the only property marked to be skipped by spreadsheet column mapping.
    /// </summary>
    [ProtoMember(24)]
    [SkipSpreadsheetColumnMapping]
    public string[] rewardMilestoneLootIds { get; set; }

    [ProtoMember(25)]
    public string cruiseIcon { get; set; }
}
