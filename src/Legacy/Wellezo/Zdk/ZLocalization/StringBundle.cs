using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk.ZLocalization {
  /// <summary>
  /// One named bundle of a StringPackage: its strings by key and the per-key data that goes with them.
  /// </summary>
  public class StringBundle {
    public Dictionary<string, string> strings = new Dictionary<string, string>();
    public Dictionary<string, object> variations = new Dictionary<string, object>();
    public Dictionary<string, object> defaultAttributes = new Dictionary<string, object>();
    public Dictionary<string, object> cases = new Dictionary<string, object>();
  }
}
