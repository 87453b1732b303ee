namespace Legacy.Wellezo.Zdk.ZLocalization.Serializer {
  /// <summary>
  /// Reads string data (text of a string package) into a StringPackage.
  /// </summary>
  public interface IStringPackageSerializer {
    StringPackage Deserialize(object data);
  }
}
