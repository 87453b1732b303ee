/*
 * Reads a page of guild members: the guild id, a member count, and a list whose entries are each
 * loaded as GuildMemberDataModel through DataModelHelpers.ListFromJsonOrDefault.
 */
namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System.Collections.Generic;

  public class GuildMembersDataModel : ILoadJson {
    public string GuildId;

    public int? MemberCount;

    public List<GuildMemberDataModel> Members;

    public bool LoadJson(object obj) {
      var dict = obj as Dictionary<string, object>;
      if (dict == null) {
        return false;
      }

      GuildId = WellezoUtil.GetOrDefault(dict, "guildId", GuildId);
      // MemberCount comes from its own key and is never checked against the number of loaded
      // Members.
      MemberCount = WellezoUtil.GetNullableInt32(dict, "memberCount");
      Members = DataModelHelpers.ListFromJsonOrDefault<GuildMemberDataModel>(WellezoUtil.GetList<object>(dict, "members"));
      return true;
    }
  }
}
