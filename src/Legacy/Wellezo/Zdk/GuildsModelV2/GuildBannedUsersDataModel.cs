/*
 * Reads a guild's banned user ids, their count and the guild id from a JSON-style dictionary.
 * LoadJson returns false for input that isn't a dictionary. It overwrites the list and the count,
 * and passes the current GuildId as the fallback.
 */
namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System.Collections.Generic;
  
  using Legacy.Wellezo.Zdk.GuildsModelV2;

  public class GuildBannedUsersDataModel : ILoadJson {
    public List<string> BannedUsers;

    public int? BannedUserCount;

    public string GuildId;

    public bool LoadJson(object obj) {
      var dict = obj as Dictionary<string, object>;
      if (dict == null) {
        return false;
      }

	  BannedUsers = WellezoUtil.GetList<string>(dict, "bannedUsers");
	  BannedUserCount = WellezoUtil.GetNullableInt32(dict, "bannedUserCount");
      GuildId = WellezoUtil.GetOrDefault(dict, "guildId", GuildId);
      return true;
    }
  }
}
