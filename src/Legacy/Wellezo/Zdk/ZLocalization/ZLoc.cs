using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZMiniJSON;
using Legacy.Wellezo.Zdk.ZLocalization.Substituter;

namespace Legacy.Wellezo.Zdk.ZLocalization {
  /// <summary>
  /// Static facade over instance. Every call forwards to it, so instance must be assigned before
  /// first use or calls throw NullReferenceException.
  /// </summary>
  public class ZLoc {
    #region Localization_Package_Callbacks
    // Use the callback function to override the current localization bundle that is loaded

    public delegate string GetCustomPackageDelegate(string package);
    /// <summary>
    /// Applied by T only. TK and the other calls pass pkg unchanged.
    /// </summary>
    public static GetCustomPackageDelegate GetCustomPackage;

    public delegate string GetCustomKeyDelegate(string package, string key);
    /// <summary>
    /// Applied by T and TK. In T it receives the package name after GetCustomPackage has rewritten
    /// it.
    /// </summary>
    public static GetCustomKeyDelegate GetCustomKey;
    #endregion

    #region Genders
    const string DEFAULT_GENDER = ZLoc.MASC;
    /// <summary>
    /// Masculine gender flag
    /// </summary>
    public const string MASC = "masc";

    /// <summary>
    /// Feminine gender flag
    /// </summary>
    public const string FEM = "fem";

    /// <summary>
    /// Sentinel passed to CreateToken when the caller gave no count.
    /// </summary>
    const int NO_COUNT = int.MinValue;
    #endregion
    public static ILocalizer instance;

    #region Public API
    /// <summary>
    /// Replacements alternate key and value. T2("p","k","name","Ann","n",3) builds {name: "Ann", n:
    /// 3}. An odd length throws. A null or non-string key throws. A repeated key keeps its last
    /// value.
    /// </summary>
    public static string T2(string pkg, string key, params object[] replacements) {
      // With no replacements this calls T with a null dictionary, not an empty one.
      if (null == replacements || replacements.Length == 0) {
        return T(pkg, key);
      } else if (replacements.Length % 2 != 0) {
        throw new System.ArgumentException("'replacements' parameter should contain an even number of elements.");
      }

      Dictionary<string, object> exp2Replacements = new Dictionary<string, object>();
      for (int i = 0; i < replacements.Length; i += 2) {
        if (replacements[i] is string) {
          exp2Replacements[replacements[i] as string] = replacements[i + 1];
        } else {
          throw new System.ArgumentException("'replacements' parameter contains an invalid key type.");
        }
      }

      return T(pkg, key, exp2Replacements);
    }

    /// <param name="pkg">String package name (usually nested object key from JSON) context for localization.</param>
    /// <param name="key">String key (nested object key from JSON) - must be unique within package.</param>
    /// <param name="replacements">Dictionary of substitution values for the string.</param>
    public static string T(string pkg, string key, Dictionary<string, object> replacements = null) {
      if (GetCustomPackage != null) {
        pkg = GetCustomPackage(pkg);
      }

      // Runs after the package rewrite, so the key callback sees the rewritten package.
      if (GetCustomKey != null) {
        key = GetCustomKey(pkg, key);
      }

      return ZLoc.instance.Translate(pkg, key, replacements);
    }

    /// <summary>
    /// Interface to create a new localizer token.
    /// </summary>
    /// <param name="pkg">Package.</param>
    /// <param name="key">Key.</param>
    /// <param name="attributes">Attributes - sequence of characters that describe what you want to create. Example: "cap-possessive" creates a capitalized.</param>
    /// <param name="count">Count is used to determine singular/plural.</param>
    public static ILocalizerToken TK(string pkg, string key, string attributes = "", int count = NO_COUNT) {
      // The package name is not rewritten here, so the key callback gets the caller's pkg.
      if (GetCustomKey != null) {
        key = GetCustomKey(pkg, key);
      }
      return ZLoc.instance.CreateToken(pkg, key, attributes, count);
    }

    /// <summary>
    /// Interface to create a new name token
    /// </summary>
    /// <param name="name">Can be: 
    ///  Up/Low/Cap.
    ///  Is a possessive
    ///  Multiple names are joined - example:
    ///    "Name1 and Name2"
    /// </param>
    /// <param name="gender">Defaults to DEFAULT_GENDER.</param>
    public static ILocalizerToken TN(string name, string gender = DEFAULT_GENDER) {
      return ZLoc.instance.CreateName(name, gender);
    }

    public static object TS(string gender = DEFAULT_GENDER) {
      return ZLoc.instance.CreateSilent(gender);
    }

    /// <summary>
    /// Use Exists when you want to check if the indicated Localizer entry
    /// exists.
    /// </summary>
    /// <returns><c>true</c>, if localized string (Unilang: zstring) exists, <c>false</c> otherwise.</returns>
    /// <param name="pkg">Package.</param>
    /// <param name="key">Key.</param>
    public static bool Exists(string pkg, string key) {
      return ZLoc.instance.Exists(pkg, key);
    }

    /// <summary>
    /// Developers should not normally use this method
    /// Extracts the original (English) string for the given
    /// key
    /// </summary>
    /// <param name="pkg">Package name</param>
    /// <param name="key">Key name</param>
    public static string GetOriginalString(string pkg, string key) {
      return ZLoc.instance.GetOriginalString(pkg, key);
    }

    /// <summary>
    /// Developers should not normally use this method
    /// Extracts the attributes of a given key. In Unilang
    /// these are available via the special key __zattributes
    /// </summary>
    /// <param name="pkg">Package name</param>
    /// <param name="key">Key name</param>
    public static object getStringAttributes(string pkg, string key) {
      return ZLoc.instance.GetStringAttributes(pkg, key);
    }

    /// <summary>
    /// In Unilang, objects are optional nested attributes.
    /// </summary>
    /// <param name="pkg">Package name</param>
    /// <param name="key">Key name</param>
    public static bool IsObject(string pkg, string key) {
      return ZLoc.instance.IsObject(pkg, key);
    }

    /// <summary>
    /// Convenience function that returns a context object to be used with a single package
    /// object instead of passing in the package name for every call.
    /// </summary>
    /// <param name="pkg">Package.</param>
    public static ILocalizerContext Context(string pkg) {
      return ZLoc.instance.Context(pkg);
    }

    public static string Truncate(string str, int limit, int modRange = 3) {
      return instance.Truncate(str, limit, modRange);
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets the locale.
    /// </summary>
    /// <returns>The locale.</returns>
    public static ILocale Locale
    {
      get{ return ZLoc.instance.Locale; }
    }
    #endregion
  }
}
