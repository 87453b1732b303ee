/*
 * Reads a player's record from a JSON-style dictionary. Each entry of guilds becomes a
 * GuildMembershipDataModel, currency values are converted to long, and attributes and meta stay as
 * raw dictionaries. PlayerId passes its current value as the fallback, while the other fields are
 * overwritten by their lookups.
 */
namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System.Collections.Generic;

  public class PlayerDataModel : ILoadJson {
    public List<GuildMembershipDataModel> Guilds;

    public Dictionary<string, long> Currencies;

    public string PlayerId;

    public Dictionary<string, object> Attributes;

    public Dictionary<string, object> Meta;

    public bool LoadJson(object obj) {
      var dict = obj as Dictionary<string, object>;
      if (dict == null) {
        return false;
      }

    
	  Guilds = DataModelHelpers.ListFromJsonOrDefault<GuildMembershipDataModel>(WellezoUtil.GetList<object>(dict, "guilds"));
      Currencies = DataModelHelpers.ConvertDictionaryValuesToLong(WellezoUtil.GetDictionary(dict, "currencies"));
      PlayerId = WellezoUtil.GetOrDefault(dict, "playerId", PlayerId);
      Attributes = WellezoUtil.GetDictionary(dict, "attributes");
      Meta = WellezoUtil.GetDictionary(dict, "meta");
      return true;
    }

  }
}
