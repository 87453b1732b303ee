namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System.Collections.Generic;

  /// <summary>
  /// Reply to a session start: the player's club in full, or no club (FullGuild null) when the
  /// player is in none.
  /// </summary>
  public class SessionStartDataModel : ILoadJson {
    public FullGuildDataModel FullGuild;

    public bool LoadJson(object obj) {
      var dict = obj as Dictionary<string, object>;
      if (dict == null) {
        return false;
      }

      var fullGuild = WellezoUtil.GetDictionary(dict, "fullGuild");
      FullGuild = null;
      return fullGuild == null || DataModelHelpers.LoadJsonOrDefault(fullGuild, out FullGuild);
    }
  }
}
