using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Legacy.Wellezo.Zdk.ZLocalization {
  /// <summary>
  /// Formats numbers and time spans for display in the current locale.
  /// </summary>
  public class LocaleFormatter {
    private static readonly char[] kUnits = { 'y', 'd', 'h', 'm', 's' };
    private static readonly int[] kUnitSeconds = { 365 * 86400, 86400, 3600, 60, 1 };

    private static CultureInfo Culture {
      get {
        StringLocale locale = ZLoc.instance != null ? ZLoc.Locale as StringLocale : null;
        return (locale != null && locale.CultureInfo != null) ? locale.CultureInfo : CultureInfo.InvariantCulture;
      }
    }

    /// <summary>
    /// "number" gives the whole number, "decimal" keeps two decimals; with useGrouping the
    /// locale's thousands separator is written.
    /// </summary>
    public static string formatNumber(double number, string style = "number", bool useGrouping = true) {
      string format = (style == "decimal") ? (useGrouping ? "#,0.##" : "0.##") : (useGrouping ? "#,0" : "0");
      return number.ToString(format, Culture);
    }

    /// <summary>
    /// The units that may be used follow the '%' of the format (y, d, h, m; "%" alone allows every
    /// unit down to seconds). A leading '-' reads the span as time past, so a negative span is
    /// turned around. maxUnits limits how many units are written, largest first; 0 writes all.
    /// </summary>
    public static string formatRelativeTime(int seconds, string format, int maxUnits = 0) {
      if (format.StartsWith("-")) {
        seconds = Math.Abs(seconds);
      }
      int percent = format.IndexOf('%');
      string allowed = percent >= 0 ? format.Substring(percent + 1) : string.Empty;
      if (allowed.Length == 0) {
        allowed = new string(kUnits);
      }
      List<string> parts = new List<string>();
      int remaining = Math.Max(0, seconds);
      char smallest = 's';
      for (int i = 0; i < kUnits.Length; i++) {
        if (allowed.IndexOf(kUnits[i]) < 0) {
          continue;
        }
        smallest = kUnits[i];
        int count = remaining / kUnitSeconds[i];
        if (count > 0 && (maxUnits <= 0 || parts.Count < maxUnits)) {
          parts.Add(count.ToString(CultureInfo.InvariantCulture) + kUnits[i]);
          remaining -= count * kUnitSeconds[i];
        }
      }
      if (parts.Count == 0) {
        return "0" + smallest;
      }
      StringBuilder text = new StringBuilder(parts[0]);
      for (int i = 1; i < parts.Count; i++) {
        text.Append(' ').Append(parts[i]);
      }
      return text.ToString();
    }
  }
}
