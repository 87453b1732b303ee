/*
 * Wraps each guild service request in a lambda passed to GuildsV2Call.Send, which runs it with the
 * signed-in player's id and loads the reply into the callback's model type. Create is the only
 * call that uses that id; the others name the club by guildId or address. Currency transactions
 * are merged into one amount per currency before a single posting.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Service = Wellezo.Zdk.Services.Common.GuildsV2;

namespace Legacy.Wellezo.Zdk.GuildsV2
{
	/// <summary>
	/// The guild service's calls about one club: creation, reading it in full, its attributes, meta
	/// and currencies.
	/// </summary>
	public static class Guild
	{
		/// <summary>
		/// Creates the club with the signed-in player as its owner.
		/// </summary>
		public static void Create(GuildCreateParameters parameters, Callback<GuildCreateResponseDataModel> callback)
		{
			GuildsV2Call.Send(self => Service.Create(self, parameters.ToJson()), callback);
		}

		public static void GetWithFullInformation(string guildId, Callback<FullGuildDataModel> callback)
		{
			// The lambda ignores the player id, yet Send still checks the session, so without one
			// no request goes out.
			GuildsV2Call.Send(self => Service.GetFull(guildId), callback);
		}

		public static class Attributes
		{
			public static void Put(string guildId, Dictionary<string, object> attributes, Callback<GuildDataModel> callback)
			{
				GuildsV2Call.Send(self => Service.PutAttributes(guildId, attributes), callback);
			}

			public static void GetSubset(string guildId, string[] keys, Callback<GenericDataModel> callback)
			{
				GuildsV2Call.Send(self => Service.GetAttributes(guildId, keys), callback);
			}
		}

		public static class Meta
		{
			public static void Put(string guildId, Dictionary<string, object> meta, Callback<GuildDataModel> callback)
			{
				GuildsV2Call.Send(self => Service.PutMeta(guildId, meta), callback);
			}

			/// <summary>
			/// Writes the meta through the service address given (which names the club).
			/// </summary>
			public static void Put(Dictionary<string, object> meta, string url, Callback<GuildDataModel> callback)
			{
				// The club is taken from the address rather than a guildId argument.
				GuildsV2Call.Send(self => Service.PutMetaAt(url, meta), callback);
			}

			public static void GetSubset(string guildId, string key, Callback<GenericDataModel> callback)
			{
				GuildsV2Call.Send(self => Service.GetMeta(guildId, key), callback);
			}
		}

		/// <summary>
		/// A meta group is a dictionary held under one meta key, written and deleted by entry.
		/// </summary>
		public static class MetaGroup
		{
			public static void Put(string guildId, string group, Dictionary<string, object> entries, Callback<GuildDataModel> callback)
			{
				GuildsV2Call.Send(self => Service.PutMetaGroup(guildId, group, entries), callback);
			}

			public static void Delete(string guildId, string group, string key, Callback<GuildDataModel> callback)
			{
				GuildsV2Call.Send(self => Service.DeleteMetaGroupEntry(guildId, group, key), callback);
			}
		}

		public static class Currencies
		{
			public static void PostTransaction(string guildId, CurrencyActionParameters transaction, Callback<MultipleGuildCurrencyTransactionDataModel> callback)
			{
				// Wrapped in a one-item list so that single and batched transactions share one
				// path and reply model.
				PostTransactions(guildId, new List<CurrencyActionParameters> { transaction }, callback);
			}

			public static void PostTransactions(string guildId, IList<CurrencyActionParameters> transactions, Callback<MultipleGuildCurrencyTransactionDataModel> callback)
			{
				Dictionary<string, long> amounts = new Dictionary<string, long>();
				foreach (CurrencyActionParameters each in transactions)
				{
					// Transactions naming the same currency are gathered under one key through
					// AddWith, and a null Amount counts as zero.
					amounts.AddWith(each.Name, each.Amount ?? 0L);
				}
				GuildsV2Call.Send(self => Service.PostGuildTransactions(guildId, amounts), callback);
			}

			public static void GetAmount(string guildId, string currency, Callback<GenericDataModel> callback)
			{
				GuildsV2Call.Send(self => Service.GetGuildCurrency(guildId, currency), callback);
			}
		}
	}
}
