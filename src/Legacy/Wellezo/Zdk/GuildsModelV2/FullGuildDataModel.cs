namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System.Collections.Generic;

  /// <summary>
  /// A club record together with its member list.
  /// </summary>
  public class FullGuildDataModel : ILoadJson {
    public GuildDataModel Guild;

    public GuildMembersDataModel Members;

    public bool LoadJson(object obj) {
      var dict = obj as Dictionary<string, object>;
      if (dict == null) {
        return false;
      }

      // Both parts are required; a reply missing either fails the load.
      return DataModelHelpers.LoadJsonOrDefault(WellezoUtil.GetDictionary(dict, "guild"), out Guild)
        && DataModelHelpers.LoadJsonOrDefault(WellezoUtil.GetDictionary(dict, "members"), out Members);
    }
  }
}
