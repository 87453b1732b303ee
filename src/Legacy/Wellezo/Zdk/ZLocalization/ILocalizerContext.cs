namespace Legacy.Wellezo.Zdk.ZLocalization {
  /// <summary>
  /// A localizer bound to a single string package, handed out by ZLoc.Context.
  /// </summary>
  public interface ILocalizerContext {
  }
}
