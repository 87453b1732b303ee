using System.Collections.Generic;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;
using Service = Wellezo.Zdk.Services.Common.Leaderboards;

namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The client of the leaderboard service: posts and deletes the player's scores and reads boards,
	/// answering each callback with the reply loaded into its model. Without a session no call goes
	/// out and the callback answers NetworkFail.
	/// </summary>
	public static class LeaderboardsV2
	{
		public enum Result
		{
			Success,
			NetworkFail,
			MethodFail
		}

		public class CallbackArgs<T> where T : ILoadJson, new()
		{
			public Result Result;
			public ResponseContainer<T> ResponseContainer;
		}

		public delegate void Callback<T>(CallbackArgs<T> args) where T : ILoadJson, new();

		static bool Online
		{
			get { return DapiClientV2.Singleton.CurrentSessionObject != null; }
		}

		static void Answer<T>(Dictionary<string, object> data, Callback<T> callback) where T : ILoadJson, new()
		{
			CallbackArgs<T> args = new CallbackArgs<T>();
			if (!Online)
			{
				args.Result = Result.NetworkFail;
			}
			else
			{
				args.ResponseContainer = ResponseContainer<T>.FromJson(new Dictionary<string, object> { { "status_code", "200" }, { "data", data } });
				args.Result = args.ResponseContainer != null && args.ResponseContainer.Data != null ? Result.Success : Result.MethodFail;
			}
			if (callback != null)
			{
				callback(args);
			}
		}

		public static void SetScore(string playerId, string leaderboard, long score, string tier, string extra, Callback<GenericDataModel> callback)
		{
			if (Online)
			{
				Service.SetScore(playerId, leaderboard, score, tier, extra);
			}
			Answer(new Dictionary<string, object> { { "id", playerId }, { "score", score } }, callback);
		}

		public static void DeleteScore(string playerId, string leaderboard, int periodOffset)
		{
			if (Online && periodOffset == 0)
			{
				Service.DeleteScore(playerId, leaderboard);
			}
		}

		/// <summary>
		/// The top count entries of the board (of tier; "all" for every tier) for the period
		/// periodOffset periods back.
		/// </summary>
		public static void GetLeaderboardData(string leaderboard, int? before, int after, int count, string tier,
			bool includeCardinality, bool includeExtra, int periodOffset, bool includeDetails, Callback<LeaderboardData> callback)
		{
			Answer(Service.Top(leaderboard, tier, count, periodOffset), callback);
		}

		/// <summary>
		/// The count entries of the board around the player, starting before (else after) ranks above.
		/// </summary>
		public static void GetScoresForPlayer(string playerId, string leaderboard, int? before, int after, int count, string tier,
			bool includeCardinality, bool includeExtra, int periodOffset, bool includeDetails, Callback<GetScoresForPlayerData> callback)
		{
			Answer(Service.AroundPlayer(playerId, leaderboard, before, after, count, tier, periodOffset), callback);
		}

		public static void GetScoresFromList(string[] playerIds, string leaderboard, string tier, Callback<LeaderboardData> callback)
		{
			Answer(Service.OfPlayers(playerIds, leaderboard, tier), callback);
		}
	}
}
