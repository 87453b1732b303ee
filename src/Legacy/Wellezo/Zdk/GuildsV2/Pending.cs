using Legacy.Wellezo.Zdk.GuildsModelV2;
using Service = Wellezo.Zdk.Services.Common.GuildsV2;

namespace Legacy.Wellezo.Zdk.GuildsV2
{
	/// <summary>
	/// Join requests and invites. A null playerId is the signed-in player asking to join; another
	/// player's id is a leader accepting that player's request or inviting them.
	/// </summary>
	public static class Pending
	{
		public static void PostRequestOrInvite(string guildId, string playerId, Callback<GuildMembersDataModel> callback)
		{
			GuildsV2Call.Send(self => Service.PostRequestOrInvite(self, guildId, playerId), callback);
		}

		public static void DeleteRequestOrInvite(string guildId, string playerId, Callback<GenericDataModel> callback)
		{
			GuildsV2Call.Send(self => Service.DeleteRequestOrInvite(guildId, playerId ?? self), callback);
		}

		/// <summary>
		/// The club's open join requests from index on, at most size of them. withInvites is kept for
		/// the service's signature; only requests are listed.
		/// </summary>
		public static void Get(string guildId, int index, int size, bool withInvites, Callback<GuildPendingUsersDataModel> callback)
		{
			GuildsV2Call.Send(self => Service.GetPending(guildId, index, size), callback);
		}
	}
}
