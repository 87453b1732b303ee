/*
 * Keeps the local player's friend graph in five sub-managers, all created in Awake and reached
 * through the static Instance. Refresh runs on game load and then every 9 seconds. It re-reads
 * friends and incoming and outgoing invites from GraphService, and raises the list events only
 * when the set of ids changed. Blocks are never cached: each query asks the service.
 * Recommendations merge the registered providers, in rank order, with the players the local player
 * has dealt with. Friend codes convert the numeric player id to and from base 36.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;
using Wellezo.Zdk.Services.Common;
using Wellezo.Zdk.Services.Graph;

/// <summary>
/// The player's friend graph: friends, invites both ways, blocked players, friend codes and the
/// recommended friends that the game's features offer. Friends, invites and blocks are the social
/// graph service's (GraphService), read when the game has loaded and every 9 seconds after, and
/// changed through it; the friends' records are loaded into SocialManager.
/// </summary>
public class GraphManager : MonoBehaviour
{
	public enum FriendReason
	{
		SEEN_RANDOMLY,
		VIEWED_PROFILE,
		ALLIANCE,
		COMPETING_WITH,
		COMPETED_WITH,
		HELPED_ME,
		I_HELPED,
		TRADING_BOUGHT_FROM_ME,
		TRADING_SOLD_TO_ME,
	}

	/// <summary>
	/// Sorting compares these values, so ESSENTIAL (0) providers come before BASIC (1) ones;
	/// reordering the members changes the recommendation order.
	/// </summary>
	public enum RecommendationProviderRank
	{
		ESSENTIAL,
		BASIC,
	}

	/// <summary>
	/// These limits are checked by IsAtFriendMax and IsAtInviteMax, and through them by
	/// VerifyAbleToSendInvites.
	/// </summary>
	public const int MaxNumFriends = 100;
	public const int MaxNumInvites = 50;

	public static GraphManager Instance { get; private set; }

	public static event Action OnFriendsListUpdated;
	public static event Action OnIncomingInviteListUpdated;

	public FriendManager Friends { get; private set; }
	public FriendInviteManager Invites { get; private set; }
	public RecommendedFriendManager Recommended { get; private set; }
	public BlockManager Blocks { get; private set; }
	public FriendCodeManager FriendCodes { get; private set; }

	/// <summary>
	/// The sub-managers are created here so that they exist before Start, and before any static
	/// helper reaches them through Instance.
	/// </summary>
	private void Awake()
	{
		Instance = this;
		Friends = new FriendManager();
		Invites = new FriendInviteManager();
		Recommended = new RecommendedFriendManager();
		Blocks = new BlockManager();
		FriendCodes = new FriendCodeManager();
	}

	/// <summary>
	/// No read happens here, so Friends.IsInitialized, and with it CheckGraphServiceAvailable,
	/// stays false until the first GameDidLoad or 9-second tick.
	/// </summary>
	private void Start()
	{
		SVEngineNotifications.GameDidLoad += Refresh;
		SVGameNotifications.PeriodicUpdate9Sec += Refresh;
		Recommended.Initialize();
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= Refresh;
		SVGameNotifications.PeriodicUpdate9Sec -= Refresh;
		// Instance is cleared only when it still points here, so a newer instance is not lost.
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>Reads the player's friends and invites from the graph service.</summary>
	public void Refresh()
	{
		// Friends are read first, so an OnFriendsListUpdated handler still sees the invites from
		// the previous read.
		Friends.Initialize();
		Invites.Initialize();
	}

	private static string Me
	{
		// The local player's id, passed as the owner to every GraphService call.
		get { return SVGameManager.PlayerIDString; }
	}

	public static bool ShouldUseGraphService()
	{
		// True as soon as the manager exists, even before any friends have been read.
		return Instance != null;
	}

	public static bool CheckGraphServiceAvailable()
	{
		return ShouldUseGraphService() && Instance.Friends.IsInitialized();
	}

	public static bool IsAtFriendMax()
	{
		return Instance != null && Instance.Friends.GetNumFriends() >= MaxNumFriends;
	}

	public static bool IsAtInviteMax()
	{
		return Instance != null && Instance.Invites.NumOutgoingInvites >= MaxNumInvites;
	}

	/// <summary>
	/// True when an invite may be sent now; otherwise the player is told why.
	/// </summary>
	public static bool VerifyAbleToSendInvites(GameObject source, string trackingContext)
	{
		string reasonKey = null;
		// Only the first failing check is reported. Example: a player with 100 friends and 50
		// outgoing invites sees Graph_FriendMaxReached.
		if (!CheckGraphServiceAvailable())
		{
			reasonKey = "Graph_ServiceUnavailable";
		}
		else if (IsAtFriendMax())
		{
			reasonKey = "Graph_FriendMaxReached";
		}
		else if (IsAtInviteMax())
		{
			reasonKey = "Graph_InviteMaxReached";
		}
		if (reasonKey != null)
		{
			ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", reasonKey));
			return false;
		}
		return true;
	}

	/// <summary>
	/// Notes a player the local player dealt with, so that they can be recommended as a friend.
	/// </summary>
	public static void RaiseFriendableInteraction(string playerId, FriendReason reason, string extraData = null)
	{
		// Empty ids and the local player's own id are dropped, so the player is never recommended
		// to themselves.
		if (Instance == null || string.IsNullOrEmpty(playerId) || playerId == SVGameManager.PlayerIDString)
		{
			return;
		}
		Instance.Recommended.AddInteraction(playerId, reason, extraData);
	}

	public bool IsAlreadyFriend(string playerId)
	{
		return Friends.GetFriendByPid(playerId) != null;
	}

	public bool HasAnyFriends()
	{
		return Friends.GetNumFriends() > 0;
	}

	public List<GraphFriend> GetFriends()
	{
		return Friends.GetAllFriends();
	}

	/// <summary>Invites the player whose friend code was entered; an unknown code is refused.</summary>
	public void InviteFriendWithCode(string code, Action<bool, SendInviteResult> callback)
	{
		// An empty code, or one with a character outside base 36, becomes a null id that is still
		// handed to SendFriendInvite; the callback reports whatever the service returns.
		Invites.SendFriendInvite(FriendCodes.GetPlayerIdFromCode(code), callback);
	}

	public class FriendManager
	{
		public static event Action OnFullyInitialized;

		private readonly Dictionary<string, GraphFriend> _friends = new Dictionary<string, GraphFriend>();
		private bool _initialized;

		/// <summary>
		/// Takes the friends the graph service holds, loads their records and tells the listeners
		/// when the list changed (and the first time).
		/// </summary>
		public void Initialize()
		{
			List<string> ids = GraphService.Friends(Me);
			// Example: cached {A,B} and a service list {A,C} have equal counts, but C is missing,
			// so this counts as a change. When nothing changed, the existing GraphFriend objects
			// are kept.
			bool changed = ids.Count != _friends.Count || ids.Exists(id => !_friends.ContainsKey(id));
			if (changed)
			{
				// A change rebuilds every entry, so GraphFriend objects handed out earlier are no
				// longer the cached ones.
				_friends.Clear();
				foreach (string playerId in ids)
				{
					_friends[playerId] = new GraphFriend(new Bond(new Pid(playerId)));
				}
			}
			if (SocialManager.Instance != null)
			{
				// SocialManager gets the ids on every read, changed or not, and before the change
				// event is raised.
				SocialManager.Instance.SetGraphFriends(ids);
			}
			if (changed && OnFriendsListUpdated != null)
			{
				OnFriendsListUpdated();
			}
			// Raised once per manager, on the first read. With an empty list on that read nothing
			// counts as changed, so only this event fires.
			if (!_initialized)
			{
				_initialized = true;
				if (OnFullyInitialized != null)
				{
					OnFullyInitialized();
				}
			}
		}

		public bool IsInitialized()
		{
			return _initialized;
		}

		public int GetNumFriends()
		{
			return _friends.Count;
		}

		public GraphFriend GetFriendByPid(string playerId)
		{
			GraphFriend friend;
			return playerId != null && _friends.TryGetValue(playerId, out friend) ? friend : null;
		}

		public List<GraphFriend> GetAllFriends()
		{
			// A copy, so callers cannot alter the cache.
			return new List<GraphFriend>(_friends.Values);
		}

		public void DeleteFriend(string playerId, Action<bool> callback)
		{
			// The list is re-read only on success; a null id or a refusal from the service reports
			// false and changes nothing.
			bool removed = playerId != null && GraphService.Unfriend(Me, playerId);
			if (removed)
			{
				Initialize();
			}
			if (callback != null)
			{
				callback(removed);
			}
		}
	}

	public class FriendInviteManager
	{
		public static event Action OnFullyInitialized;

		private readonly Dictionary<string, GraphIncomingInvite> _incoming = new Dictionary<string, GraphIncomingInvite>();
		private readonly List<string> _outgoing = new List<string>();
		private bool _initialized;

		public int NumOutgoingInvites
		{
			get { return _outgoing.Count; }
		}

		/// <summary>Takes the invites the graph service holds for and from the player.</summary>
		public void Initialize()
		{
			List<string> incoming = GraphService.IncomingInvites(Me);
			bool changed = incoming.Count != _incoming.Count || incoming.Exists(id => !_incoming.ContainsKey(id));
			if (changed)
			{
				_incoming.Clear();
				foreach (string playerId in incoming)
				{
					_incoming[playerId] = new GraphIncomingInvite(new IncomingInvite(new Pid(playerId)));
				}
			}
			// The outgoing list is replaced on every read without a change test, and no event
			// reports changes to it.
			_outgoing.Clear();
			_outgoing.AddRange(GraphService.OutgoingInvites(Me));
			// Unlike FriendManager, the first-read event fires here before the change event.
			if (!_initialized)
			{
				_initialized = true;
				if (OnFullyInitialized != null)
				{
					OnFullyInitialized();
				}
			}
			if (changed)
			{
				RaiseIncomingChanged();
			}
		}

		public bool IsInitialized()
		{
			return _initialized;
		}

		public bool HasBasicInvites()
		{
			return _incoming.Count > 0;
		}

		public List<GraphIncomingInvite> GetIncomingInvites()
		{
			return new List<GraphIncomingInvite>(_incoming.Values);
		}

		public List<string> GetOutgoingInviteIds()
		{
			return new List<string>(_outgoing);
		}

		public bool SentInviteTo(string playerId)
		{
			return playerId != null && _outgoing.Contains(playerId);
		}

		public bool HasInviteFrom(string playerId)
		{
			return playerId != null && _incoming.ContainsKey(playerId);
		}

		/// <summary>
		/// An invite to a player who invited us accepts theirs and makes a friend; otherwise the
		/// invite waits as outgoing.
		/// </summary>
		public void SendFriendInvite(string playerId, Action<bool, SendInviteResult> callback)
		{
			// Refresh re-reads friends as well as invites, because an invite to someone who
			// invited us makes a friend. This needs a live Instance.
			GraphErrorInfo error = GraphService.Invite(Me, playerId);
			Instance.Refresh();
			if (callback != null)
			{
				callback(error == null, error == null ? null : new SendInviteResult(error));
			}
		}

		public void RejectIncomingInvite(string playerId, Action<bool> callback)
		{
			// DeleteInvite takes the sender first: rejecting deletes playerId→Me, cancelling
			// deletes Me→playerId. The invites are re-read even when the delete fails.
			bool removed = playerId != null && GraphService.DeleteInvite(playerId, Me);
			Initialize();
			if (callback != null)
			{
				callback(removed);
			}
		}

		public void CancelOutgoingInvite(string playerId, Action<bool> callback)
		{
			bool removed = playerId != null && GraphService.DeleteInvite(Me, playerId);
			Initialize();
			if (callback != null)
			{
				callback(removed);
			}
		}

		private static void RaiseIncomingChanged()
		{
			if (OnIncomingInviteListUpdated != null)
			{
				OnIncomingInviteListUpdated();
			}
		}
	}

	public class RecommendedFriendManager
	{
		public static event Action OnFullyInitialized;
		public static event Action OnRecommendationsRefreshed;

		private readonly List<KeyValuePair<IRecommendedFriendProvider, RecommendationProviderRank>> _providers = new List<KeyValuePair<IRecommendedFriendProvider, RecommendationProviderRank>>();
		private readonly Dictionary<string, GraphRecommendedFriend> _interactions = new Dictionary<string, GraphRecommendedFriend>();
		private bool _initialized;

		public void Initialize()
		{
			_initialized = true;
			if (OnFullyInitialized != null)
			{
				OnFullyInitialized();
			}
		}

		public bool IsInitialized()
		{
			return _initialized;
		}

		public void RegisterRecommendedFriendProvider(IRecommendedFriendProvider provider, RecommendationProviderRank rank)
		{
			// Removing the provider first makes a re-registration replace its rank rather than add
			// a duplicate. List.Sort is unstable, so providers of equal rank may not keep their
			// registration order.
			UnregisterRecommendedFriendProvider(provider);
			_providers.Add(new KeyValuePair<IRecommendedFriendProvider, RecommendationProviderRank>(provider, rank));
			_providers.Sort((a, b) => a.Value.CompareTo(b.Value));
			RaiseRefreshed();
		}

		public void UnregisterRecommendedFriendProvider(IRecommendedFriendProvider provider)
		{
			_providers.RemoveAll(p => p.Key == provider);
		}

		public void AddInteraction(string playerId, FriendReason reason, string extraData)
		{
			GraphRecommendedFriend recommended = new GraphRecommendedFriend(playerId, reason);
			recommended.ExtraData = extraData;
			// One entry per player: a later interaction replaces the earlier reason and extra
			// data.
			_interactions[playerId] = recommended;
			RaiseRefreshed();
		}

		/// <summary>
		/// Recommendations of the providers, most essential first, then of past interactions; each
		/// player once, leaving out friends, invited and blocked players.
		/// </summary>
		public List<GraphRecommendedFriend> GetCurrentRecommendedFriends()
		{
			List<GraphRecommendedFriend> result = new List<GraphRecommendedFriend>();
			HashSet<string> seen = new HashSet<string>();
			List<IEnumerable<GraphRecommendedFriend>> sources = new List<IEnumerable<GraphRecommendedFriend>>();
			foreach (KeyValuePair<IRecommendedFriendProvider, RecommendationProviderRank> provider in _providers)
			{
				// Providers are asked again on each call; a null sequence is skipped below.
				sources.Add(provider.Key.GetRecommendedFriends());
			}
			sources.Add(_interactions.Values);
			foreach (IEnumerable<GraphRecommendedFriend> source in sources)
			{
				if (source == null)
				{
					continue;
				}
				foreach (GraphRecommendedFriend recommended in source)
				{
					string pid = recommended.PlayerId;
					// The first occurrence of a player wins, so a provider's entry beats that
					// player's interaction entry. Each candidate costs one GraphService.Blocked
					// query through IsBlocked.
					if (seen.Add(pid) && !Instance.IsAlreadyFriend(pid) && !Instance.Invites.SentInviteTo(pid) && !Instance.Blocks.IsBlocked(pid))
					{
						result.Add(recommended);
					}
				}
			}
			return result;
		}

		private static void RaiseRefreshed()
		{
			if (OnRecommendationsRefreshed != null)
			{
				OnRecommendationsRefreshed();
			}
		}
	}

	public class BlockManager
	{
		public List<string> GetBlockedIds()
		{
			return GraphService.Blocked(Me);
		}

		public bool IsBlocked(string playerId)
		{
			return playerId != null && GraphService.Blocked(Me).Contains(playerId);
		}

		/// <summary>A block ends the friendship and the invites with that player.</summary>
		public void BlockPid(string playerId, Action<bool, BlockPlayerResult> callback)
		{
			// Both lists are re-read whether or not the block succeeded, and the result object is
			// passed empty.
			bool added = playerId != null && GraphService.Block(Me, playerId);
			Instance.Refresh();
			if (callback != null)
			{
				callback(added, new BlockPlayerResult());
			}
		}

		public void UnblockPid(string playerId, Action<bool> callback)
		{
			// No refresh follows an unblock.
			bool removed = playerId != null && GraphService.Unblock(Me, playerId);
			if (callback != null)
			{
				callback(removed);
			}
		}
	}

	/// <summary>
	/// A friend code is the player id written in base 36, in groups of four.
	/// </summary>
	public class FriendCodeManager
	{
		/// <summary>
		/// A character's index in this string is its digit value.
		/// </summary>
		private const string DIGITS = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		public string GetMyDisplayFriendCode()
		{
			long id = SVGameManager.PlayerID;
			string code = string.Empty;
			// The do-while makes id 0 come out as "0". Example: 1295 = 35×36+35, which gives "ZZ".
			do
			{
				code = DIGITS[(int)(id % 36)] + code;
				id /= 36;
			} while (id > 0);
			string display = string.Empty;
			for (int i = 0; i < code.Length; i++)
			{
				// A dash goes before each character where the remaining length is a multiple of 4,
				// grouping from the right: "123456" becomes "12-3456".
				if (i > 0 && (code.Length - i) % 4 == 0)
				{
					display += "-";
				}
				display += code[i];
			}
			return display;
		}

		public string GetPlayerIdFromCode(string code)
		{
			if (string.IsNullOrEmpty(code))
			{
				return null;
			}
			long id = 0;
			// Matching ignores case, and dashes and spaces are skipped, so "zz" and "Z-Z" both
			// give 1295; any other character makes the result null.
			foreach (char c in code.ToUpperInvariant())
			{
				if (c == '-' || c == ' ')
				{
					continue;
				}
				int digit = DIGITS.IndexOf(c);
				if (digit < 0)
				{
					return null;
				}
				id = id * 36 + digit;
			}
			// A code worth zero, or made only of separators, gives null.
			return id > 0 ? id.ToString() : null;
		}
	}
}
