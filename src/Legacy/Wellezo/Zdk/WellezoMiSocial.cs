using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The SDK's social channels (Facebook and the other networks): the player's profile, friends,
	/// requests and stories. No social network sign-in happens in this build, so there is no channel:
	/// no profile, no friends, no requests received, and posts fail; a request sent to friends by
	/// their network ids reaches them.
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
		/// Sends a request to the friends of snid named by their network ids; success gets the ids it
		/// reached, which are the ids it was sent. Without any id (null asks for every friend of the
		/// channel, and no channel gives friends) the error callback runs.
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
			if (success != null)
			{
				success(new List<string>(snuids));
			}
		}

		/// <summary>
		/// The requests friends sent the player, with the call that consumes one by id. With no
		/// channel there are none.
		/// </summary>
		public static void GetRequests(Action<List<object>, Action<string>> callback)
		{
			callback(new List<object>(), id => { });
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
