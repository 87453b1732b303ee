/*
 * Carries the values for creating a guild. LoadJson reads them from a JSON-style dictionary and
 * ToJson writes the non-null ones back out. The constructor sets only the name and the
 * description, and Meta starts as an empty dictionary.
 */
namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System;
  using System.Collections.Generic;

  public class GuildCreateParameters : ILoadJson {
    public Dictionary<string, object> Meta = new Dictionary<string, object>();

	public string Description;

	public string Name;

	public string CreatorPlayerId;

	public int? AdditionalMaxMembers;

    public GuildInviteStatus? InviteStatus;
	
	public GuildCreateParameters(string name, string description)
	{
			Name = name;
			Description = description;
	}
	
    public bool LoadJson(object obj) {
      var dict = obj as Dictionary<string, object>;
      if (dict == null) {
        return false;
      }

      Description = WellezoUtil.GetOrDefault(dict, "description", Description);
      Name = WellezoUtil.GetOrDefault(dict, "name", Name);
      CreatorPlayerId = WellezoUtil.GetOrDefault(dict, "creatorPlayerId", CreatorPlayerId);
	  var inviteStatusString = WellezoUtil.GetOrDefault(dict, "inviteStatus",(string)null);
     	// An inviteStatus string that Enum.Parse can't match to a GuildInviteStatus member is
     	// swallowed, and InviteStatus keeps its earlier value. The match is case-sensitive.
     	try
		{
			if (inviteStatusString != null)
			  InviteStatus = (GuildInviteStatus)Enum.Parse(typeof(GuildInviteStatus), inviteStatusString);
		}
		catch
		{
		}
      // Meta is overwritten by the lookup result, replacing the empty dictionary set at
      // construction.
      Meta = WellezoUtil.GetDictionary(dict, "meta");

      AdditionalMaxMembers = WellezoUtil.GetNullableInt32(dict, "additionalMaxMembers");
      // The same key is read a second time with -1 as the sentinel. Any value other than -1
      // overrides the nullable read above, and a stored -1 leaves that first result in place.
      var additionalMembersValue = WellezoUtil.GetOrDefault(dict, "additionalMaxMembers", -1);
      if (additionalMembersValue != -1) {
        AdditionalMaxMembers = additionalMembersValue;
      }
      return true;
    }

			
	//for parameter serialization
   
   public Dictionary<string, object> ToJson()
    {
	var dict = new Dictionary<string, object>();

	if (Description != null)
	  dict["description"] = Description;
	if (Name != null)
	  dict["name"] = Name;
	if (CreatorPlayerId != null)
	  dict["creatorPlayerId"] = CreatorPlayerId;
	if (AdditionalMaxMembers != null)
	  dict["additionalMaxMembers"] = AdditionalMaxMembers.Value;

	if (Meta != null)
	  dict["meta"] = Meta;

	// InviteStatus is written as a string from WellezoConvert.ToStringInvariant rather than as the
	// enum value.
	if (InviteStatus != null)
	  dict["inviteStatus"] = WellezoConvert.ToStringInvariant(InviteStatus);

	return dict;
    }

    
  }
}
