/*
 * Maps a locale's code to the ISubstituter class for its language and creates a new instance by
 * reflection on each call, returning null when the code is not in the table.
 */
using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk.ZLocalization.Substituter {

public class SubstituterFactory {
  static Dictionary<string, Type> substituters = new Dictionary<string, Type> {
    { "da_DK", typeof(SubstituteDA) },
    { "de_DE", typeof(SubstituteDE) },
    { "en_US", typeof(SubstituteEN) },
    { "fr_FR", typeof(SubstituteFR) },
    { "nb_NO", typeof(SubstituteNO) },
    { "nl_NL", typeof(SubstituteNL) },
    { "sv_SE", typeof(SubstituteSV) }
  };

  /// <summary>
  /// Matching is exact on the full code, so "en_GB" or "en-US" has no substituter.
  /// </summary>
  public static bool HasSubstituter(ILocale locale) {
    return substituters.ContainsKey(locale.Code);
  }

  public static ISubstituter NewSubstituter(ILocale locale) {
    ISubstituter substituter = null;

    if (HasSubstituter(locale)) {
      Type type = substituters[locale.Code];
      substituter = (ISubstituter)Activator.CreateInstance(type);
    }

    return substituter;
  }
}

}
