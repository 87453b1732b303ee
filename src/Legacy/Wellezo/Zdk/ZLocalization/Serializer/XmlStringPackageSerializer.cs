using System.Collections.Generic;
using System.Xml.Linq;

namespace Legacy.Wellezo.Zdk.ZLocalization.Serializer {
  /// <summary>
  /// Reads a package of the form
  /// &lt;package locale="en_US"&gt;&lt;bundle name="Dialogs"&gt;&lt;string key="Ok"&gt;OK&lt;/string&gt;&lt;/bundle&gt;&lt;/package&gt;.
  /// A string element's "attributes" (such as its gender) are kept as its default attributes, and
  /// its plural forms, given as attributes named after the plural categories
  /// (&lt;string key="apple" one="apple" other="apples"&gt;apples&lt;/string&gt;), as its variations.
  /// </summary>
  public class XmlStringPackageSerializer : IStringPackageSerializer {
    private static readonly string[] kPluralCategories = { "zero", "one", "two", "few", "many", "other" };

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
          Dictionary<string, object> forms = null;
          foreach (string category in kPluralCategories) {
            XAttribute form = stringElement.Attribute(category);
            if (form != null) {
              if (forms == null) {
                forms = new Dictionary<string, object>();
              }
              forms[category] = form.Value;
            }
          }
          if (forms != null) {
            bundle.variations[key] = forms;
          }
        }
        package.bundles[(string)bundleElement.Attribute("name")] = bundle;
      }
      return package;
    }
  }
}
