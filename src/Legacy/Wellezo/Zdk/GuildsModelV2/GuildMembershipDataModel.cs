/*
 * Reads a player's membership in one guild from a JSON-style dictionary. It loads currency
 * balances converted to long values, the last activity time, role names, the guild id, and raw
 * attribute and meta dictionaries. PlayerDataModel loads this type for each entry of its guilds
 * list.
 */
namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System.Collections.Generic;
	
  public class GuildMembershipDataModel : ILoadJson {
    public Dictionary<string, long> Currencies;

    public long? LastActivity;

    public List<string> Roles;

    public string GuildId;

    public Dictionary<string, object> Attributes;
    public Dictionary<string, object> Meta;

    public bool LoadJson(object obj) {
      var dict = obj as Dictionary<string, object>;
      if (dict == null) {
        return false;
      }

      Currencies = DataModelHelpers.ConvertDictionaryValuesToLong(WellezoUtil.GetDictionary(dict, "currencies"));
      LastActivity = WellezoUtil.GetNullableInt64(dict, "lastActivity");
      Roles = WellezoUtil.GetList<string>(dict, "roles");
      GuildId = WellezoUtil.GetOrDefault(dict, "guildId", GuildId);
      Attributes = WellezoUtil.GetDictionary(dict, "attributes");
      Meta = WellezoUtil.GetDictionary(dict, "meta");
      return true;
    }
  }
}
