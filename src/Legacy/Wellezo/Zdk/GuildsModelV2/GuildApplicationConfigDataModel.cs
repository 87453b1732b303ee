/*
 * Maps the guild application configuration between a JSON-style dictionary and typed fields.
 * LoadJson overwrites each field from its key, except AppId, which passes its current value as the
 * fallback. It also turns the string-keyed maxMembersPerLevel map into an integer map. ToJson
 * writes back only the fields that are non-null, so a load followed by ToJson drops keys that were
 * absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Legacy.Wellezo.Zdk.GuildsModelV2
{
    public class GuildApplicationConfigDataModel : ILoadJson {

	    public string AppId;

	    public bool? RequireUniqueGuildNames;

	    public Dictionary<string, object> UserGuildRules;

	    public Dictionary<string, object> GuildRules;

		public Dictionary<int, int> MaxMembersPerLevel;

		public int? AdministrativeRank;

	    public Dictionary<string, object> UserRules;

	    public List<string> Conversations;


	    public bool LoadJson(object obj) {
	      var dict = obj as Dictionary<string, object>;
	      if (dict == null) {
	        return false;
	      }

	      AppId = WellezoUtil.GetOrDefault(dict, "appId", AppId);
	      RequireUniqueGuildNames = WellezoUtil.GetNullableBoolean(dict, "requireUniqueGuildNames");
	      UserGuildRules = WellezoUtil.GetDictionary(dict, "userGuildRules");
	      GuildRules = WellezoUtil.GetDictionary(dict, "guildRules");

	      var maxMembersDict = WellezoUtil.GetDictionary(dict, "maxMembersPerLevel");
		  // When the lookup returns null, the previous MaxMembersPerLevel is kept rather than
		  // cleared.
		  if (maxMembersDict != null) {
			  MaxMembersPerLevel = new Dictionary<int, int>();
			  foreach (KeyValuePair<string, object> entry in maxMembersDict) {
			  	// Keys arrive as strings, so an entry "3" → 25 becomes level 3 with 25 members. A
			  	// key or value that Convert.ToInt32 rejects, or two keys that convert to the same
			  	// level (such as "3" and "03", which make Add throw), logs an error and ends the
			  	// loop. The entries added before that point stay in the map.
			  	try {
			  		int level = Convert.ToInt32(entry.Key);
			  		int maxMembers = Convert.ToInt32(entry.Value);

			  		MaxMembersPerLevel.Add(level, maxMembers);
			  	} catch {
					Debug.LogError("GuildApplicationConfigDataModel: Problem parsing maxMembersPerLevel - please investigate.");
			  		break;
			  	}
			  }
		  }

	      AdministrativeRank = WellezoUtil.GetNullableInt32(dict, "administrativeRank");
	      UserRules = WellezoUtil.GetDictionary(dict, "userRules");
	      Conversations = WellezoUtil.GetList<string>(dict, "conversations");

	      return true;
	    }

	    public Dictionary<string, object> ToJson()
	    {
		var dict = new Dictionary<string, object>();

		if (AppId != null)
		  dict["appId"] = AppId;
		if (RequireUniqueGuildNames != null)
		  dict["requireUniqueGuildNames"] = RequireUniqueGuildNames.Value;
		if (UserGuildRules != null)
		  dict["userGuildRules"] = UserGuildRules;
		if (GuildRules != null)
		  dict["guildRules"] = GuildRules;
		// The integer-keyed map goes out as it is, without converting its keys back to strings.
		if (MaxMembersPerLevel != null)
		  dict["maxMembersPerLevel"] = MaxMembersPerLevel;
		if (AdministrativeRank != null)
		  dict["administrativeRank"] = AdministrativeRank.Value;
		if (UserRules != null)
		  dict["userRules"] = UserRules;
		if (Conversations != null)
		  dict["conversations"] = Conversations;


		return dict;
	    }
   
  }
}
