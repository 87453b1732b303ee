namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System.Collections.Generic;

  /// <summary>
  /// Reply to a club creation: the id the service gave the new club.
  /// </summary>
  public class GuildCreateResponseDataModel : ILoadJson {
    public string GuildId;

    public bool LoadJson(object obj) {
      var dict = obj as Dictionary<string, object>;
      if (dict == null) {
        return false;
      }

      GuildId = WellezoUtil.GetOrDefault(dict, "guildId", GuildId);
      return GuildId != null;
    }
  }
}
