namespace Legacy.Wellezo.Zdk.ZLocalization.Serializer {
  public class SerializerFactory {
    /// <summary>
    /// The XML serializer is the one format the packages ship in, so every format name, null
    /// included, gets it.
    /// </summary>
    public static IStringPackageSerializer NewSerializer(string format) {
      return new XmlStringPackageSerializer();
    }
  }
}
