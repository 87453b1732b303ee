using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk.ZLocalization.Substituter {

public class SubstituteNO : ISubstituter {
  /// <summary>
  /// Names ending in s, x or z take only an apostrophe; all others take "s".
  /// </summary>
  static Dictionary<string, string> possessiveRules = new Dictionary<string, string>{
    {"s", "'"},
    {"x", "'"},
    {"z", "'"},
    {"other", "s"}
  };

  /// <summary>
  /// Makes the possessive form of a given word.
  /// </summary>
  /// <param name="input">The word to make possessive</param>
  /// <returns>The resulting possessive string</returns>
  public string MakePossessive(string input) {
    string output = input;

    // Empty input comes back unchanged. Null input throws on Length.
    if (input.Length == 0) {
      return output;
    }

    string lastChar = WellezoConvert.ToStringInvariant(input[input.Length - 1]);

    string rule = string.Empty;

    // The match is case-sensitive: "Max" gives "Max'", "Ola" gives "Olas", and "MAX" gives "MAXs".
    if(possessiveRules.TryGetValue(lastChar, out rule)) {
      output = input + rule;
    } else if(possessiveRules.TryGetValue("other", out rule)) {
      output = input + rule;
    }

    return output;
  }
}
}
