/*
 * Holds a loot table name with its optional settings and compares two such sets value by value.
 * The constructor defaults to no heroes or boost overrides, POISkip 0, and Multiple and Dist of 1.
 */
using System.Collections.Generic;
using System.Linq;

public struct LootArgs : System.IEquatable<LootArgs>
{
    public string LootTableName;
    public IEnumerable<string> Heroes;
    public float POISkip;
    public int Multiple;
    public List<Boost> BoostOverrides;
    public int Dist;

    public LootArgs(string lootTableName)
    {
        this.LootTableName = lootTableName;
        this.Heroes = null;
        this.POISkip = 0;
        this.Multiple = 1;
        this.BoostOverrides = null;
        this.Dist = 1;
    }

    /// <summary>
    /// Matches when every field matches; Heroes compare as ordered string sequences and
    /// BoostOverrides position by position, with null equal only to null, so an empty list differs
    /// from null.
    /// </summary>
    public bool Equals(LootArgs otherLootArgs)
    {
        if (otherLootArgs.LootTableName != LootTableName) return false;
        if (Heroes != null && otherLootArgs.Heroes == null) return false;
        if (otherLootArgs.Heroes != null && Heroes == null) return false;
        if (Heroes != null)
        {
            // Checking lengths first means the pairwise walk, which stops at the shorter sequence,
            // cannot pass two sequences of different length.
            var count = Heroes.Count();
            if (count != otherLootArgs.Heroes.Count()) return false;
            var enu1 = Heroes.GetEnumerator();
            var enu2 = otherLootArgs.Heroes.GetEnumerator();
            while (enu1.MoveNext() && enu2.MoveNext())
            {
                var hero1 = enu1.Current;
                var hero2 = enu2.Current;
                if (hero1 != hero2) return false;
            }
        }
        if (POISkip != otherLootArgs.POISkip) return false;
        if (Multiple != otherLootArgs.Multiple) return false;
        if (BoostOverrides != null && otherLootArgs.BoostOverrides == null) return false;
        if (otherLootArgs.BoostOverrides != null && BoostOverrides == null) return false;
        if (BoostOverrides != null)
        {
            if (BoostOverrides.Count != otherLootArgs.BoostOverrides.Count) return false;
            for (int i = 0; i < BoostOverrides.Count; i++)
            {
                var boost1 = BoostOverrides[i];
                var boost2 = otherLootArgs.BoostOverrides[i];
                // Only ids are compared, so boosts with equal ids count as equal whatever their
                // other fields hold.
                if (boost1.id != boost2.id) return false;
            }
        }
        if (Dist != otherLootArgs.Dist) return false;

        return true;
    }
}
