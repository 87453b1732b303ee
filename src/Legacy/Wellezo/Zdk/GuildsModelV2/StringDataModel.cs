namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  /// <summary>
  /// One string item of a reply list (for example a club id).
  /// </summary>
  public class StringDataModel : ILoadJson {
    public string Data;

    public bool LoadJson(object obj) {
      Data = obj as string;
      return Data != null;
    }
  }
}
