/*
 * Holds one part of clearing an obstacle: an item and amount it costs, loot tables rolled several
 * times, and UI reward hints.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class ProtoObstacleClearingPart
{
    /// <summary>
    /// The enum values count up from COSTITEM = 1 to 5, the same numbers as the ProtoMember tags
    /// below.
    /// </summary>
    private enum Fields
    {
        COSTITEM = 1,
        COSTAMOUNT,
        LOOTROLLS,
        SHOW_REWARD_IN_UI_ITEM,
        SHOW_REWARDS_TOOLTIP_PREFIX,
    }

    [ProtoMember(1, IsRequired=false)]
    public string costItem { get; set; }

    [ProtoMember(2, IsRequired=false)]
    public int costAmount { get; set; }

    /// <summary>
    /// Each pair joins a string key with an int; both come from the data.
    /// </summary>
    [ProtoMember(3, IsRequired =false)]
    public KeyValuePair<string,int>[] multiRollLoottables { get; set; }

    [ProtoMember(4, IsRequired=false)]
    public string showRewardInUiItem { get; set; }

    [ProtoMember(5, IsRequired=false)]
    public string showRewardTooltipPrefix { get; set; }
}
