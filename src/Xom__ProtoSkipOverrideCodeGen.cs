/*
 * Defines data overrides. Each ProtoDataOverride names an experiment and a target object id,
 * carries override text and a field index, and holds key/value string pairs that are looked up
 * without regard to case. ProtoDataOverrideTable groups these overrides into one Entries array on
 * a ProtoData record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using System.Diagnostics.CodeAnalysis;

[ProtoContract()]
[ProtoSkipOverrideCodeGen]
public class ProtoDataOverride
{
    [ProtoMember(1, IsRequired = false)]
    public string experimentName { get; set; }

    [ProtoMember(2, IsRequired = false)]
    public string overrideValues { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public string protoObjectId { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public string overrideFieldIndex { get; set; }

    [ProtoMember(5, IsRequired = false)]
    public KeyValuePair <string, string>[] overrideKeyValuePairs { get; set; }

    /// <summary>
    /// Gets the value for a key, ignoring case.
    /// </summary>
    /// <returns>The value, or null if the key is not found.</returns>
    /// <param name="key">Key.</param>
    public string GetValueForString (string key)
    {
        // A linear scan in array order, so when keys differ only by case the first match wins.
        // With pairs ("Speed","2") and ("speed","3"), GetValueForString("SPEED") returns "2".
        for (int i = 0; i < overrideKeyValuePairs.Count (); i++)
        {
            // Comparing a stored key against a null argument yields false, so a null key falls
            // through and returns null.
            if (overrideKeyValuePairs [i].Key.Equals (key, StringComparison.OrdinalIgnoreCase))
            {
                return overrideKeyValuePairs [i].Value;
            }
        }

        return null;
    }


}

/// <summary>
/// Proto data override table.
/// </summary>
[ProtoContract()]
[ProtoDerivedFromData(229, typeof(ProtoData))]
[ProtoSkipOverrideCodeGen]
public class ProtoDataOverrideTable: ProtoData
{
    public ProtoDataOverrideTable() : base() { }



    [ProtoMember(2, IsRequired = false)]
    public ProtoDataOverride[] Entries{get;set;}

}
