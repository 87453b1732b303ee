using System;
using System.Collections.Generic;
using Wellezo.Zdk.Services.Common;
using Wellezo.Zdk.Services.Graph;

namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The SDK's social channels (Facebook and the other networks): the player's profile, friends,
	/// requests and stories. No social network sign-in happens in this build, so there is no channel:
	/// no profile, no friends, and posts fail; a request sent to friends by their network user ids is
	/// kept for them (AppRequests), and the player receives those sent to the user id that the social
	/// graph holds of the player.
	/// </summary>
	public static class WellezoMiSocial
	{
		/// <summary>How many friends one request batch may name.</summary>
		public static int kFriendsToRequest = 50;
		/// <summary>How many player ids one lookup may name.</summary>
		public static int PlayerIdGetLimit = 100;
		/// <summary>How many zids one mapping call may name, and the cache key of the mapping.</summary>
		public static int ZidsMapLimit = 100;
		public static string ZidsMapKey = "zidsMap";

		/// <summary>Whether friends are being loaded, per network.</summary>
		public static readonly Dictionary<ZDKSNID, bool> isLoadingFriends = new Dictionary<ZDKSNID, bool>();

		/// <summary>The friend records the networks gave: all, those who play, those who do not.</summary>
		public static readonly List<Dictionary<string, object>> Friends = new List<Dictionary<string, object>>();
		public static readonly List<Dictionary<string, object>> AppFriends = new List<Dictionary<string, object>>();
		public static readonly List<Dictionary<string, object>> NonAppFriends = new List<Dictionary<string, object>>();

		/// <summary>The signed-in player's profile on the networks; null where no network gave one.</summary>
		public static string PlayerName { get { return null; } }
		public static string Email { get { return null; } }
		public static string Gender { get { return null; } }
		public static string PictureURL { get { return null; } }

		/// <summary>The player's user id on the networks as the social graph holds it; null where none.</summary>
		private static string PlayerUserId
		{
			get
			{
				Dictionary<string, object> record = GraphService.GetPlayer(SVGameManager.PlayerIDString);
				object userId;
				return record != null && record.TryGetValue("userId", out userId) ? userId as string : null;
			}
		}

		/// <summary>Whether the player is signed in on any social network.</summary>
		public static bool AnyChannels()
		{
			return false;
		}

		/// <summary>Whether the player is signed in on any network that gives friends.</summary>
		public static bool AnyFriendChannels()
		{
			return AnyChannels() && Friends.Count > 0;
		}

		/// <summary>
		/// Sends a request to the friends of snid named by their network ids, who receive it; success
		/// gets the ids it reached, which are the ids it was sent. Without any id (null asks for every
		/// friend of the channel, and no channel gives friends) the error callback runs.
		/// </summary>
		public static void SendRequestToFriendsWithSnuids(List<string> snuids, ZDKSNID snid, string title, string message,
			Dictionary<string, string> data, Action<List<string>> success, Action error)
		{
			if (snuids == null || snuids.Count == 0)
			{
				if (error != null)
				{
					error();
				}
				return;
			}
			AppRequests.Send(PlayerUserId, snuids, message, data);
			if (success != null)
			{
				success(new List<string>(snuids));
			}
		}

		/// <summary>
		/// The requests friends sent the player, with the call that consumes one by id (it is then
		/// received no more). None where the player has no user id on the networks.
		/// </summary>
		public static void GetRequests(Action<List<object>, Action<string>> callback)
		{
			string userId = PlayerUserId;
			callback(userId == null ? new List<object>() : AppRequests.Received(userId), id => AppRequests.Consume(userId, id));
		}

		/// <summary>Posts a story (action on an object at url); with no channel it fails.</summary>
		public static void PostStory(string action, string objectType, string url, Action<bool> callback, Dictionary<string, string> optionalArgs = null)
		{
			if (callback != null)
			{
				callback(false);
			}
		}
	}
}
