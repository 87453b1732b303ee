namespace Legacy.Wellezo.Zdk.ZLocalization {
  /// <summary>
  /// A piece of text (a localized string of a package, or a name) put into another localized
  /// string as a replacement; it renders itself through ToString.
  /// </summary>
  public interface ILocalizerToken {
  }
}
