using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk.ZLocalization {
  /// <summary>
  /// The localizer behind the ZLoc facade: looks strings up by package and key and fills in their
  /// replacements.
  /// </summary>
  public interface ILocalizer {
    ILocale Locale { get; }

    string T(string pkg, string key);
    string Translate(string pkg, string key, Dictionary<string, object> replacements);
    ILocalizerToken CreateToken(string pkg, string key, string attributes, int count);
    ILocalizerToken CreateName(string name, string gender);
    object CreateSilent(string gender);
    bool Exists(string pkg, string key);
    string GetOriginalString(string pkg, string key);
    object GetStringAttributes(string pkg, string key);
    bool IsObject(string pkg, string key);
    ILocalizerContext Context(string pkg);
    string Truncate(string str, int limit, int modRange);
  }
}
