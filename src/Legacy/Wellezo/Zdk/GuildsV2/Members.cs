/*
 * Each method wraps one member call in a lambda that GuildsV2Call.Send runs with the signed-in
 * player's id (self). That means every call needs a session and answers only through the callback.
 */
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Service = Wellezo.Zdk.Services.Common.GuildsV2;

namespace Legacy.Wellezo.Zdk.GuildsV2
{
	/// <summary>
	/// A club's members: the list, leaving or removing (null playerId: the signed-in player), and roles.
	/// </summary>
	public static class Members
	{
		public static void Get(string guildId, Callback<GuildMembersDataModel> callback)
		{
			GuildsV2Call.Send(self => Service.GetMembers(guildId), callback);
		}

		public static void RemovePlayerFromGuild(string guildId, string playerId, Callback<GuildMembersDataModel> callback)
		{
			// Removal is the only call here that passes self to the service, alongside playerId.
			GuildsV2Call.Send(self => Service.RemoveMember(self, guildId, playerId), callback);
		}

		public static void AddRole(string guildId, string playerId, string role, Callback<GuildMemberDataModel> callback)
		{
			// The final bool picks adding (true) or removing (false) the role; both answer with
			// one member's record.
			GuildsV2Call.Send(self => Service.SetRole(guildId, playerId, role, true), callback);
		}

		public static void RemoveRole(string guildId, string playerId, string role, Callback<GuildMemberDataModel> callback)
		{
			GuildsV2Call.Send(self => Service.SetRole(guildId, playerId, role, false), callback);
		}
	}
}
