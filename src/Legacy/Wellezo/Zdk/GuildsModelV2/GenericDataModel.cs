namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System.Collections.Generic;

  /// <summary>
  /// A reply with no typed model: the parsed JSON object as it came.
  /// </summary>
  public class GenericDataModel : ILoadJson {
    public Dictionary<string, object> Data;

    public bool LoadJson(object obj) {
      Data = obj as Dictionary<string, object>;
      return Data != null;
    }
  }
}
