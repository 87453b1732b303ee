/*
 * Turns package keys into display text: Resolve picks a bundle's string or, given a count and a
 * Pluralizer, its plural form, and Fill then swaps placeholders for replacement values that Render
 * formats first. Conjugator, Substituter and Pluralizer are optional and set after construction;
 * left null, prepositions join with a plain space, "possessive" does nothing and counts are
 * ignored. A null package or key reads as a missing string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Legacy.Wellezo.Zdk.ZLocalization.Conjugator;
using Legacy.Wellezo.Zdk.ZLocalization.Pluralizer;
using Legacy.Wellezo.Zdk.ZLocalization.Substituter;

namespace Legacy.Wellezo.Zdk.ZLocalization {
  /// <summary>
  /// The localizer over one StringPackage. A string's placeholders are "{name}", filled from the
  /// replacements, and "{word name}", where the preposition word is joined to the replacement by
  /// the locale's conjugator. Tokens render lazily: a key token picks its plural variation for its
  /// count and applies its attributes ("cap", "up", "low", "possessive", joined by '-'). A missing
  /// string translates to its key.
  /// </summary>
  public class FastLocalizer : ILocalizer {
    /// <summary>
    /// Sentinel for "no count given"; Translate passes it so plural variations are skipped, and a
    /// token created with int.MinValue as its count is treated the same way.
    /// </summary>
    private const int NO_COUNT = int.MinValue;
    private const string ELLIPSIS = "...";

    private readonly StringPackage _package;

    public IConjugator Conjugator { get; set; }
    public ISubstituter Substituter { get; set; }
    public IPluralizer Pluralizer { get; set; }

    public FastLocalizer(StringPackage package) {
      _package = package;
    }

    public ILocale Locale {
      get { return _package.locale; }
    }

    private CultureInfo Culture {
      get {
        StringLocale locale = _package.locale as StringLocale;
        // Falls back to the invariant culture when the locale is not a StringLocale or has no
        // CultureInfo; only the case attributes in ApplyAttributes use it.
        return (locale != null && locale.CultureInfo != null) ? locale.CultureInfo : CultureInfo.InvariantCulture;
      }
    }

    private StringBundle Bundle(string pkg) {
      return pkg == null ? null : _package.GetBundle(pkg);
    }

    public bool Exists(string pkg, string key) {
      StringBundle bundle = Bundle(pkg);
      return bundle != null && key != null && bundle.strings.ContainsKey(key);
    }

    public string GetOriginalString(string pkg, string key) {
      StringBundle bundle = Bundle(pkg);
      string text;
      return (bundle != null && key != null && bundle.strings.TryGetValue(key, out text)) ? text : null;
    }

    public object GetStringAttributes(string pkg, string key) {
      StringBundle bundle = Bundle(pkg);
      object attributes;
      return (bundle != null && key != null && bundle.defaultAttributes.TryGetValue(key, out attributes)) ? attributes : null;
    }

    public bool IsObject(string pkg, string key) {
      StringBundle bundle = Bundle(pkg);
      return bundle != null && key != null && bundle.variations.ContainsKey(key);
    }

    public string T(string pkg, string key) {
      return Translate(pkg, key, null);
    }

    public string Translate(string pkg, string key, Dictionary<string, object> replacements) {
      return Fill(Resolve(pkg, key, NO_COUNT), replacements);
    }

    public ILocalizerToken CreateToken(string pkg, string key, string attributes, int count) {
      return new KeyToken(this, pkg, key, attributes, count);
    }

    public ILocalizerToken CreateName(string name, string gender) {
      return new NameToken(name, gender);
    }

    public object CreateSilent(string gender) {
      return new NameToken(string.Empty, gender);
    }

    public ILocalizerContext Context(string pkg) {
      return new PackageContext(this, pkg);
    }

    /// <summary>
    /// Cuts str to at most limit characters plus an ellipsis, at the last space within modRange
    /// characters before the limit when there is one.
    /// </summary>
    public string Truncate(string str, int limit, int modRange) {
      // A null string, a negative limit or a string already within the limit comes back unchanged,
      // with no ellipsis.
      if (str == null || limit < 0 || str.Length <= limit) {
        return str;
      }
      int cut = limit;
      // Searches backwards from index limit over modRange+1 characters, capped so it stops at
      // index 0; for "hello big world", limit 10 and modRange 5 it checks indices 10 down to 5,
      // finds the space at 9 and gives "hello big...". A space at index 0 is ignored so the cut
      // never leaves nothing.
      int space = str.LastIndexOf(' ', limit, Math.Min(modRange, limit) + 1);
      if (space > 0) {
        cut = space;
      }
      // TrimEnd drops any whitespace just before the cut, so the ellipsis follows the last word.
      return str.Substring(0, cut).TrimEnd() + ELLIPSIS;
    }

    /// <summary>
    /// The string for the key, or its plural variation for the count where the bundle has one.
    /// </summary>
    private string Resolve(string pkg, string key, int count) {
      StringBundle bundle = Bundle(pkg);
      if (bundle == null || key == null) {
        return key;
      }
      object variation;
      // A plural form is tried only with a real count, a Pluralizer and variations for the key;
      // for "apple" with forms one/other and count 3, the default rule gives "other" and so
      // "apples". A missing or non-string form falls through to the plain string.
      if (count != NO_COUNT && Pluralizer != null && bundle.variations.TryGetValue(key, out variation)) {
        Dictionary<string, object> forms = variation as Dictionary<string, object>;
        object form;
        if (forms != null && forms.TryGetValue(Pluralizer.GetPluralCategory(count), out form) && form is string) {
          return (string)form;
        }
      }
      string text;
      return bundle.strings.TryGetValue(key, out text) ? text : key;
    }

    private string Fill(string text, Dictionary<string, object> replacements) {
      // Without replacements the text comes back with its placeholders untouched; text with no '{'
      // skips the scan.
      if (text == null || replacements == null || text.IndexOf('{') < 0) {
        return text;
      }
      StringBuilder result = new StringBuilder(text.Length);
      int pos = 0;
      while (pos < text.Length) {
        int open = text.IndexOf('{', pos);
        int close = (open < 0) ? -1 : text.IndexOf('}', open + 1);
        if (open < 0 || close < 0) {
          result.Append(text, pos, text.Length - pos);
          break;
        }
        result.Append(text, pos, open - pos);
        string placeholder = text.Substring(open + 1, close - open - 1).Trim();
        int space = placeholder.LastIndexOf(' ');
        // The placeholder's last space-separated word names the replacement and anything before it
        // is the preposition; "{to city}" with city "Paris" and no Conjugator gives "to Paris".
        string name = (space < 0) ? placeholder : placeholder.Substring(space + 1);
        object value;
        if (replacements.TryGetValue(name, out value)) {
          string replacement = Render(value);
          if (space < 0) {
            result.Append(replacement);
          } else {
            string antecedent = placeholder.Substring(0, space).Trim();
            result.Append(Conjugator != null ? Conjugator.Format(antecedent, replacement, true) : antecedent + " " + replacement);
          }
        } else {
          // A name missing from the replacements keeps the whole placeholder, braces included, in
          // the output.
          result.Append(text, open, close - open + 1);
        }
        pos = close + 1;
      }
      return result.ToString();
    }

    private string Render(object value) {
      if (value == null) {
        return string.Empty;
      }
      // Integers become whole numbers with grouping, 1234 giving "1,234" in the invariant culture;
      // LocaleFormatter takes its culture from ZLoc's locale.
      if (value is int || value is long || value is short) {
        return LocaleFormatter.formatNumber(Convert.ToDouble(value, CultureInfo.InvariantCulture));
      }
      if (value is float || value is double || value is decimal) {
        double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
        return LocaleFormatter.formatNumber(number, Utilities.IsFloat(number) ? "decimal" : "number");
      }
      // Any other value, a token included, goes through Convert.ToString, which ends in its
      // ToString, so a KeyToken resolves and applies its attributes only at this point.
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    private string ApplyAttributes(string text, string attributes) {
      if (string.IsNullOrEmpty(attributes) || string.IsNullOrEmpty(text)) {
        return text;
      }
      // Attributes apply left to right and unknown names are ignored, so order matters: "cap-low"
      // ends all lower case while "low-cap" capitalizes the first letter. The empty-text check
      // above keeps text[0] in range.
      foreach (string attribute in attributes.Split('-')) {
        switch (attribute) {
          case "possessive":
            if (Substituter != null) {
              text = Substituter.MakePossessive(text);
            }
            break;
          case "cap":
            text = Culture.TextInfo.ToUpper(text[0]) + text.Substring(1);
            break;
          case "up":
            text = Culture.TextInfo.ToUpper(text);
            break;
          case "low":
            text = Culture.TextInfo.ToLower(text);
            break;
        }
      }
      return text;
    }

    /// <summary>
    /// A string of the package, rendered when it is put into another string.
    /// </summary>
    private class KeyToken : ILocalizerToken {
      private readonly FastLocalizer _localizer;
      private readonly string _pkg;
      private readonly string _key;
      private readonly string _attributes;
      private readonly int _count;

      public KeyToken(FastLocalizer localizer, string pkg, string key, string attributes, int count) {
        _localizer = localizer;
        _pkg = pkg;
        _key = key;
        _attributes = attributes;
        _count = count;
      }

      public override string ToString() {
        // Resolving on every ToString makes the text follow the localizer's Pluralizer and
        // Substituter as they are at render time.
        return _localizer.ApplyAttributes(_localizer.Resolve(_pkg, _key, _count), _attributes);
      }
    }

    /// <summary>
    /// A person's name (or, silent, none) with its grammatical gender.
    /// </summary>
    private class NameToken : ILocalizerToken {
      private readonly string _name;

      public NameToken(string name, string gender) {
        // A null name renders as the empty string, as CreateSilent's token does; only Gender tells
        // them apart.
        _name = name ?? string.Empty;
        Gender = gender;
      }

      public string Gender { get; private set; }

      public override string ToString() {
        return _name;
      }
    }

    /// <summary>
    /// The localizer bound to one package.
    /// </summary>
    private class PackageContext : ILocalizerContext {
      public PackageContext(FastLocalizer localizer, string pkg) {
        Localizer = localizer;
        Package = pkg;
      }

      public FastLocalizer Localizer { get; private set; }
      public string Package { get; private set; }
    }
  }
}
