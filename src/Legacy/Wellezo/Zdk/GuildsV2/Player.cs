using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Service = Wellezo.Zdk.Services.Common.GuildsV2;

namespace Legacy.Wellezo.Zdk.GuildsV2
{
	/// <summary>
	/// The guild service's calls about a player (null playerId: the signed-in player).
	/// </summary>
	public static class Player
	{
		public static void Get(string playerId, Callback<PlayerDataModel> callback)
		{
			GuildsV2Call.Send(self => Service.GetPlayer(playerId ?? self), callback);
		}

		/// <summary>
		/// Starts the player's guild session; the reply holds the player's club in full, if any.
		/// </summary>
		public static void Start(string playerId, Callback<SessionStartDataModel> callback)
		{
			GuildsV2Call.Send(self => Service.StartSession(playerId ?? self), callback);
		}

		/// <summary>
		/// The ids of the clubs that the player asked to join and that have not answered.
		/// </summary>
		public static void GetRequests(string playerId, Callback<StringDataModel> callback)
		{
			GuildsV2Call.Send(self => Service.GetRequests(playerId ?? self), callback);
		}

		public static class Currencies
		{
			/// <summary>
			/// Sets the player's amounts (in the given club where guildId is set).
			/// </summary>
			public static void Put(string playerId, string guildId, Dictionary<string, object> currencies, Callback<GenericDataModel> callback)
			{
				GuildsV2Call.Send(self => Service.PutPlayerCurrencies(playerId ?? self, guildId, currencies, false), callback);
			}

			/// <summary>
			/// Adds each amount to the player's amount of that currency (in the given club where
			/// guildId is set).
			/// </summary>
			public static void PostTransaction(string playerId, string guildId, IList<CurrencyActionParameters> transactions, Callback<PlayerDataModel> callback)
			{
				Dictionary<string, object> amounts = new Dictionary<string, object>();
				foreach (CurrencyActionParameters each in transactions)
				{
					amounts[each.Name] = amounts.GetOrDefault(each.Name, 0L) + (each.Amount ?? 0L);
				}
				GuildsV2Call.Send(self => Service.PutPlayerCurrencies(playerId ?? self, guildId, amounts, true), callback);
			}
		}
	}
}
