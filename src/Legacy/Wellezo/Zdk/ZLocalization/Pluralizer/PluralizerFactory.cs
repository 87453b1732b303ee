namespace Legacy.Wellezo.Zdk.ZLocalization.Pluralizer {
  public class PluralizerFactory {
    /// <summary>
    /// A fresh pluralizer for the locale's language; a locale without a code gets the default rule.
    /// </summary>
    public static IPluralizer NewPluralizer(ILocale locale) {
      string code = locale != null ? locale.Code : null;
      string language = (code != null && code.Length >= 2) ? code.Substring(0, 2) : string.Empty;
      return new LocalePluralizer(language);
    }
  }
}
