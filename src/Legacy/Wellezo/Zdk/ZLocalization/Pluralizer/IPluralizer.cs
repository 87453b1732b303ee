namespace Legacy.Wellezo.Zdk.ZLocalization.Pluralizer {
  /// <summary>
  /// Picks the plural category ("one", "few", "many", "other") that a count takes in a language.
  /// </summary>
  public interface IPluralizer {
    string GetPluralCategory(int count);
  }
}
