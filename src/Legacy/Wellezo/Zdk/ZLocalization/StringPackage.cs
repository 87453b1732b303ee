using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZMiniJSON;

namespace Legacy.Wellezo.Zdk.ZLocalization {
  /// <summary>
  /// Localizer package class
  /// </summary>
  public class StringPackage {
    /// <summary>
    /// Can be null until assigned; nothing in this class sets it.
    /// </summary>
    public ILocale locale;
    public Dictionary<string, StringBundle> bundles = new Dictionary<string, StringBundle>();
    /// <summary>
    /// Get localization bundle from name
    /// </summary>
    /// <param name="bundleName">Bundle name</param>
    public StringBundle GetBundle(string bundleName) {
      // Returns null when no bundle has that name. A null bundleName throws from the dictionary
      // lookup.
      StringBundle bundle = null;
      bundles.TryGetValue(bundleName, out bundle);
      return bundle;
    }
  }
}
