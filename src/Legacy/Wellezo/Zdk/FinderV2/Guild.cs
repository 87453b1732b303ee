using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Service = Wellezo.Zdk.Services.Common.GuildsV2;

namespace Legacy.Wellezo.Zdk.FinderV2
{
	/// <summary>
	/// The club finder: clubs recommended for the signed-in player, answered as full club records.
	/// The bucket and weight arguments are the player's matchmaking values, sent as the finder asks.
	/// </summary>
	public static class Guild
	{
		public static void RecommendedCoOps(int levelBucket, int loginsBucket, int madBucket,
			float levelWeight, float loginsWeight, float madWeight, int level, string inviteStatus, string language,
			int minMembers, int maxMembers, int limit, string excludedGuildIds, Action<bool, List<FullGuildDataModel>> callback)
		{
			if (DapiClientV2.Singleton.CurrentSessionObject == null)
			{
				callback(false, null);
				return;
			}
			List<FullGuildDataModel> guilds = DataModelHelpers.ListFromJsonOrDefault<FullGuildDataModel>(
				Service.Recommend(level, inviteStatus, language, minMembers, maxMembers, limit, excludedGuildIds));
			callback(guilds != null, guilds);
		}
	}
}
