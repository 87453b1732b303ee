/*
 * Reads a count, a users list and a guild id from a JSON-style dictionary. Each user is loaded as
 * a GuildMemberDataModel, the same type GuildMembersDataModel uses, but under the keys userCount
 * and users.
 */
namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
	using System.Collections.Generic;
	
	public class GuildPendingUsersDataModel : ILoadJson {
    public int? UserCount;

    public List<GuildMemberDataModel> Users;

    public string GuildId;

    public bool LoadJson(object obj) {
      var dict = obj as Dictionary<string, object>;
      if (dict == null) {
        return false;
      }

      UserCount = WellezoUtil.GetNullableInt32(dict, "userCount");
      Users = DataModelHelpers.ListFromJsonOrDefault<GuildMemberDataModel>(WellezoUtil.GetList<object>(dict, "users"));
      GuildId = WellezoUtil.GetOrDefault(dict, "guildId", GuildId);

      return true;
    }
    
   
  }
}
