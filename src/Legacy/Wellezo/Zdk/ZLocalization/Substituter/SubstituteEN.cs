using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk.ZLocalization.Substituter {

public class SubstituteEN : ISubstituter {
  /// <summary>
  /// Rules are keyed by the word's last character. "other" is the fallback suffix.
  /// </summary>
  static Dictionary<string, string> possessiveRules = new Dictionary<string, string>{
    {"s", "'"},
    {"other", "'s"}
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

    // The match is case-sensitive: "James" gives "James'", "Anna" gives "Anna's", and "JAMES"
    // gives "JAMES's".
    if(possessiveRules.TryGetValue(lastChar, out rule)) {
      output = input + rule;
    } else if(possessiveRules.TryGetValue("other", out rule)) {
      output = input + rule;
    }

    return output;
  }

}
}
