/*
 * Stores one tuning value as a string plus an optional expression, and lets callers read it
 * through implicit conversions to int, float, string or ProtoExpression. Each conversion accepts a
 * null instance and returns 0, 0.0f, an empty string or null.
 */
using System.Diagnostics.CodeAnalysis;
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(227, typeof(ProtoData))]
public class ProtoTuning : ProtoData
{
    public ProtoTuning()
        : base() { }

    [ProtoMember(2, IsRequired = false)]
    public string stringValue { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public ProtoExpression expressionValue { get; set; }

    public static implicit operator int(ProtoTuning d)
    {
        // A null instance or empty text gives 0. Otherwise int.Parse uses the current culture and
        // throws on text such as "1.5" or on values outside the int range.
        if (d == null || string.IsNullOrEmpty(d.stringValue))
        {
            return 0;
        }

        return int.Parse(d.stringValue);
    }

    /// <summary>
    /// float.Parse uses the invariant culture, so a value such as "1.5" parses the same on every
    /// device locale.
    /// </summary>
    public static implicit operator float(ProtoTuning d)
    {
        if (d == null || string.IsNullOrEmpty(d.stringValue))
        {
            return 0.0f;
        }

        return float.Parse(d.stringValue, System.Globalization.CultureInfo.InvariantCulture);
    }

    public static implicit operator string(ProtoTuning d)
    {
        // Only a null instance becomes an empty string; an instance whose stringValue is null
        // returns null.
        if(d == null)
        {
            return string.Empty;
        }
        
        return d.stringValue;
    }

    public static implicit operator ProtoExpression(ProtoTuning d)
    {
        if (d == null)
            return null;

        return d.expressionValue;
    }
}
