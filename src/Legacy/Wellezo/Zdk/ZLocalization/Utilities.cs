using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Legacy.Wellezo.Zdk.ZLocalization {
  public class Utilities {
    /// <summary>
    /// Iterates through a list of strings and concatenates them within a single string, separated by the delimiter.
    /// </summary>
    /// <param name="list">String list</param>
    /// <param name="joinWith">Delimeter string</param>
    public static string JoinList(List<string> list, string joinWith = "") {
      // A null or empty list gives an empty string, never null.
      if (null == list || list.Count == 0)
        return string.Empty;

      // The delimiter goes only between items. ["a","b","c"] joined with ", " gives "a, b, c".
      // Null items append nothing.
      bool needToJoin = false;
      StringBuilder builder = new StringBuilder();
      foreach(string str in list) {
        if (needToJoin) {
          builder.Append(joinWith);
        }

        builder.Append(str);
        needToJoin = true;
      }

      return WellezoConvert.ToStringInvariant(builder);
    }

    /// <summary>
    /// Same as JoinList except it uses an array of string as an input.
    /// </summary>
    /// <param name="array">Array of string objects</param>
    /// <param name="joinWith">Delimeter string</param>
    public static string JoinArray(string[] array, string joinWith = "") {
      if(null == array || array.Length == 0)
        return string.Empty;

      StringBuilder builder = new StringBuilder();
      // The loop stops before the last element, so no delimiter trails. A one-element array skips
      // the loop.
      for(int i = 0; i < (array.Length - 1); i++) {
        builder.Append(array[i]).Append(joinWith);
      }
      builder.Append(array[array.Length - 1]);
      return WellezoConvert.ToStringInvariant(builder);
    }

    public static bool IsFloat(double val) {
      // True when there is a fractional part: 2.5 gives true, 3.0 gives false, -1.5 gives true.
      // NaN and infinities also give true, because their remainder is NaN.
      return ((val % 1) != 0);
    }
  }
}
