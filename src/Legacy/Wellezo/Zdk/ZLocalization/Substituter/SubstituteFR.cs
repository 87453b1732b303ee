/*
 * Builds French possessive phrases by prefixing the word instead of adding a suffix: a word
 * starting with a vowel gets "d'", and any other word gets "de ".
 */
using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk.ZLocalization.Substituter {

public class SubstituteFR : ISubstituter {
  /// <summary>
  /// Acts as a set of lowercase vowels, accented forms included; only whether a key is present
  /// matters.
  /// </summary>
  static Dictionary<string, int> vowels = new Dictionary<string, int> {
    { "a", 1 },
    { "à", 1 },
    { "á", 1 },
    { "â", 1 },
    { "ä", 1 },
    { "e", 1 },
    { "è", 1 },
    { "é", 1 },
    { "ê", 1 },
    { "ë", 1 },
    { "i", 1 },
    { "ì", 1 },
    { "í", 1 },
    { "î", 1 },
    { "ï", 1 },
    { "o", 1 },
    { "ò", 1 },
    { "ó", 1 },
    { "ô", 1 },
    { "ö", 1 },
    { "u", 1 },
    { "ù", 1 },
    { "ú", 1 },
    { "û", 1 },
    { "ü", 1 }
  };

  static Dictionary<string, string> possessiveRules = new Dictionary<string, string>{
    {"vowel", "d'"},
    {"other", "de "}
  };

  /// <summary>
  /// Makes the possessive form of a given word.
  /// </summary>
  /// <param name="input">The word to make possessive</param>
  /// <returns>The resulting possessive string</returns>
  public string MakePossessive(string input) {
    string output = input;

    if (input.Length == 0) {
      return output;
    }

    // Lowercasing lets capitalised words match, so "Anne" gives "d'Anne" and "Paul" gives "de
    // Paul"; "y" and "h" are not in the table, so they get "de ".
    string firstChar = WellezoConvert.ToStringInvariant(input[0]).ToLower();

    string rule = string.Empty;
    int found = 0;

    if(vowels.TryGetValue(firstChar, out found) && possessiveRules.TryGetValue("vowel", out rule)) {
      output = rule + input;
    } else if(possessiveRules.TryGetValue("other", out rule)) {
      output = rule + input;
    }

    return output;
  }
}

}
