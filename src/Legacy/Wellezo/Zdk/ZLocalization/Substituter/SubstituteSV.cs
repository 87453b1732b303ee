using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk.ZLocalization.Substituter {

public class SubstituteSV : ISubstituter {
  /// <summary>
  /// A final "s" adds nothing, so "Lars" stays "Lars". "Anna" gives "Annas".
  /// </summary>
  static Dictionary<string, string> possessiveRules = new Dictionary<string, string>{
    {"s", string.Empty},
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

    // The match is case-sensitive, so "LARS" falls to "other" and gives "LARSs".
    if(possessiveRules.TryGetValue(lastChar, out rule)) {
      output = input + rule;
    } else if(possessiveRules.TryGetValue("other", out rule)) {
      output = input + rule;
    }

    return output;
  }
}
}
