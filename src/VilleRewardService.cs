using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk;

/// <summary>
/// Client of the cross-game reward service: sessions, rewards shared between players and
/// install incentives. This build has no such server, so a small in-memory service stands in:
/// it keeps the rewards granted to this player until they are redeemed, the apps registered as
/// installed, and answers each call from that.
/// </summary>
public static class VilleRewardService
{
	public enum Result
	{
		Success,
		Failure
	}

	public class CallbackArgs<T> where T : ILoadJson, new()
	{
		public Result Result;
		public T ResponseData;
		private readonly string _call;

		public CallbackArgs(string call, Dictionary<string, object> response)
		{
			_call = call;
			ResponseData = new T();
			Result = ResponseData.LoadJson(response) ? Result.Success : Result.Failure;
		}

		public string GetDiagnosticStr()
		{
			return _call + ": " + Result;
		}
	}

	private static readonly List<Dictionary<string, object>> _rewardQueue = new List<Dictionary<string, object>>();
	private static readonly HashSet<string> _installedApps = new HashSet<string>();
	private static bool _installGranted;

	/// <summary>Takes the rewards out of the queue; each result says whether it was there.</summary>
	private static Dictionary<string, object> RedeemFrom(List<Dictionary<string, object>> queue, List<VilleReward> rewards)
	{
		List<object> results = new List<object>();
		foreach (VilleReward reward in rewards)
		{
			int index = queue.FindIndex(q => q.GetDictionary("item").GetOrDefault<string>("id", null) == reward.ItemId);
			if (index >= 0)
			{
				queue.RemoveAt(index);
			}
			results.Add(index >= 0 ? "success" : "failure");
		}
		return new Dictionary<string, object> { { "results", results } };
	}

	public static class Session
	{
		/// <summary>Registers the session; no shared experiments run, so none are returned.</summary>
		public static void Register(WellezoUsersession session, List<string> experiments, Action<CallbackArgs<SessionDataModel>> callback)
		{
			callback(new CallbackArgs<SessionDataModel>("Session.Register", new Dictionary<string, object>()));
		}
	}

	public static class Rewards
	{
		public static void Fetch(Action<CallbackArgs<RewardDataModel>> callback)
		{
			Dictionary<string, object> response = new Dictionary<string, object>
			{
				{ "list", new List<object>() },
				{ "queue", new List<object>(_rewardQueue) },
				{ "granted", false },
			};
			callback(new CallbackArgs<RewardDataModel>("Rewards.Fetch", response));
		}

		/// <summary>Shares the player's next reward with the others; no one else plays here.</summary>
		public static void Grant(Action<CallbackArgs<NoDataModel>> callback)
		{
			callback(new CallbackArgs<NoDataModel>("Rewards.Grant", null));
		}

		public static void Redeem(List<VilleReward> rewards, Action<CallbackArgs<RedeemResultModel>> callback)
		{
			callback(new CallbackArgs<RedeemResultModel>("Rewards.Redeem", RedeemFrom(_rewardQueue, rewards)));
		}
	}

	public static class Installs
	{
		public static void Fetch(Action<CallbackArgs<InstallDataModel>> callback)
		{
			Dictionary<string, object> status = new Dictionary<string, object>();
			foreach (string appId in _installedApps)
			{
				status[appId] = new Dictionary<string, object> { { "installed", true } };
			}
			Dictionary<string, object> response = new Dictionary<string, object>
			{
				{ "installed", _installGranted },
				{ "queue", new List<object>() },
				{ "other", status },
			};
			callback(new CallbackArgs<InstallDataModel>("Installs.Fetch", response));
		}

		public static void Grant(Action<CallbackArgs<NoDataModel>> callback)
		{
			_installGranted = true;
			callback(new CallbackArgs<NoDataModel>("Installs.Grant", null));
		}

		public static void Register(string appId, Action<CallbackArgs<NoDataModel>> callback)
		{
			_installedApps.Add(appId);
			callback(new CallbackArgs<NoDataModel>("Installs.Register", null));
		}

		/// <summary>No install rewards are queued here, so each one redeemed fails.</summary>
		public static void Redeem(List<VilleReward> rewards, Action<CallbackArgs<RedeemResultModel>> callback)
		{
			callback(new CallbackArgs<RedeemResultModel>("Installs.Redeem", RedeemFrom(new List<Dictionary<string, object>>(), rewards)));
		}
	}
}
