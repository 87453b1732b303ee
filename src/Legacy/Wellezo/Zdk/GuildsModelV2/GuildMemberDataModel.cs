/*
 * Reads one guild member's join date, player id and role names from a JSON-style dictionary.
 * LoadJson returns false for other input, and PlayerId passes its current value as the fallback.
 */
namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System.Collections.Generic;

  public class GuildMemberDataModel : ILoadJson {
    public long? JoinDate;

    public string PlayerId;

    public List<string> Roles;

    public bool LoadJson(object obj) {
      var dict = obj as Dictionary<string, object>;
      if (dict == null) {
        return false;
      }

      JoinDate = WellezoUtil.GetNullableInt64(dict, "joinDate");
      PlayerId = WellezoUtil.GetOrDefault(dict, "playerId", PlayerId);
      Roles = WellezoUtil.GetList<string>(dict, "roles");
      return true;
    }
  }
}
