using System.Xml.Linq;

namespace Legacy.Wellezo.Zdk.ZLocalization.Serializer {
  /// <summary>
  /// Reads a package of the form
  /// &lt;package locale="en_US"&gt;&lt;bundle name="Dialogs"&gt;&lt;string key="Ok"&gt;OK&lt;/string&gt;&lt;/bundle&gt;&lt;/package&gt;.
  /// A string element's "attributes" (such as its gender) are kept as its default attributes.
  /// </summary>
  public class XmlStringPackageSerializer : IStringPackageSerializer {
    public StringPackage Deserialize(object data) {
      string text = data as string;
      if (string.IsNullOrEmpty(text)) {
        return null;
      }
      XElement root = XDocument.Parse(text).Root;
      StringPackage package = new StringPackage();
      XAttribute locale = root.Attribute("locale");
      if (locale != null) {
        package.locale = new StringLocale(locale.Value);
      }
      foreach (XElement bundleElement in root.Elements("bundle")) {
        StringBundle bundle = new StringBundle();
        foreach (XElement stringElement in bundleElement.Elements("string")) {
          string key = (string)stringElement.Attribute("key");
          bundle.strings[key] = stringElement.Value;
          XAttribute attributes = stringElement.Attribute("attributes");
          if (attributes != null) {
            bundle.defaultAttributes[key] = attributes.Value;
          }
        }
        package.bundles[(string)bundleElement.Attribute("name")] = bundle;
      }
      return package;
    }
  }
}
