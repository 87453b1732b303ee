namespace Legacy.Wellezo.Zdk.ZLocalization {
  /// <summary>
  /// A locale, named by its canonical code (eg. "pt_BR").
  /// </summary>
  public interface ILocale {
    string Code { get; }
  }
}
