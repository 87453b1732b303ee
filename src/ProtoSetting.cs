/*
 * Stores one setting as a string, with an optional expression, and converts it implicitly to int,
 * float, string or ProtoExpression, so a setting can be assigned straight to a typed variable. The
 * numeric conversions parse stringValue. When parsing fails on an overridden setting, they log and
 * fall back to originalStringValue. Any final failure logs a sampled message and yields 0. A null
 * setting converts to 0, null or null without logging.
 */
using System;
using System.Globalization;
using ProtoBuf;
using UnityEngine;

[ProtoContract]
[ProtoSettingValidator]
public class ProtoSetting
    : ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    public string stringValue { get; set; }

    /// <summary>
    /// Neither originalStringValue nor isOverridden has ProtoMember, so neither is serialized. The
    /// numeric conversions read them only after stringValue fails to parse.
    /// </summary>
    public string originalStringValue { get; set; }
    public bool isOverridden { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public ProtoExpression expressionValue { get; set; }

    public static implicit operator int (ProtoSetting d)
    {
        // Starts at 0, so a null setting converts to 0.
        int result = 0;
        if (d != null)
        {
            // Int32.TryParse without a culture uses the current culture and integer style only, so
            // "1,000" and "1.5" fail here, while the float conversion accepts "1,000". TryParse
            // sets result to 0 on failure, so the result is 0 unless the original value parses.
            if (!Int32.TryParse(d.stringValue, out result))
            {
                // check override to see if proper value is defined there
                if (d.isOverridden)
                {
                    SVDebugLog.SplunkLogSampled(
                        "ProtoSetting: override int parse failure! Attempting to use original value.",
                        "ParseFailure",
                        string.Format(
                            "{0}: override - {1}",
                            d.id,
                            d.stringValue));

                    // Example: stringValue "abc" with originalStringValue "7" gives 7 after one
                    // log. If the original is also bad, a second log follows and the result is 0.
                    if (!Int32.TryParse(d.originalStringValue, out result))
                    {
                        SVDebugLog.SplunkLogSampled(
                                "ProtoSetting: int parse failure! ProtoDB has an invalid setting and override.",
                                "ParseFailure",
                                string.Format(
                                    "{0}: override - {1}, original - {2}",
                                    d.id,
                                    d.stringValue,
                                    d.originalStringValue));
                    }
                }
                else
                {
                    SVDebugLog.SplunkLogSampled(
                            "ProtoSetting: int parse failure! ProtoDB has an invalid setting.",
                            "ParseFailure",
                            string.Format(
                                "{0}: {1}",
                                d.id,
                                d.stringValue));
                }
            }
        }
        return result;
    }

    public static implicit operator float (ProtoSetting d)
    {
        float result = 0;
        if (d != null)
        {
            // float.TryParse uses the invariant culture, so "1.5" parses the same on every
            // device locale.
            if (!float.TryParse(d.stringValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
            {
                // check override to see if proper value is defined there
                if (d.isOverridden)
                {
                    SVDebugLog.SplunkLogSampled(
                        "ProtoSetting: override float parse failure! Attempting to use original value.",
                        "ParseFailure",
                        string.Format(
                            "{0}: override - {1}",
                            d.id,
                            d.stringValue));

                    // The same fallback as the int conversion, under the same invariant-culture
                    // and thousands rules; "1,000.5" parses to 1000.5.
                    if (!float.TryParse(d.originalStringValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                    {
                        SVDebugLog.SplunkLogSampled(
                            "ProtoSetting: float parse failure! ProtoDB has an invalid setting and override.",
                            "ParseFailure",
                            string.Format(
                                "{0}: override - {1}, original - {2}",
                                d.id,
                                d.stringValue,
                                d.originalStringValue));
                    }
                }
                else
                {
                    SVDebugLog.SplunkLogSampled(
                            "ProtoSetting: float parse failure! ProtoDB has an invalid setting.",
                            "ParseFailure",
                            string.Format(
                                "{0}: {1}",
                                d.id,
                                d.stringValue));
                }
            }
        }
        return result;
    }

    public static implicit operator string (ProtoSetting d)
    {
        // No parsing and no logging: the raw string, or null.
        return d == null ? null : d.stringValue;
    }

    public static implicit operator ProtoExpression (ProtoSetting d)
    {
        // Returns expressionValue, which is separate from stringValue; a setting may carry either
        // one.
        return d == null ? null : d.expressionValue;
    }
    public string[] GetValueArray()
    {
        // Splits on commas with no trimming: "a, b" gives "a" and " b", and an empty string gives
        // one empty element. Only null gives an empty array.
        if (this.stringValue != null)
        {
            return this.stringValue.Split(',');
        }
        else
        {
            return new string[0];
        }
    }
}
