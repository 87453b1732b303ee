using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;
using Wellezo.Zdk.Services.Graph;

/// <summary>
/// The player's friend graph: friends, invites both ways, blocked players, friend codes and the
/// recommended friends that the game's features offer. Changed by the calls and saved with the
/// player's data.
/// </summary>
public class GraphManager : MonoBehaviour, IUserBlobCallbacksSimple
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

	public enum RecommendationProviderRank
	{
		ESSENTIAL,
		BASIC,
	}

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

	private void Awake()
	{
		Instance = this;
		Friends = new FriendManager();
		Invites = new FriendInviteManager();
		Recommended = new RecommendedFriendManager();
		Blocks = new BlockManager();
		FriendCodes = new FriendCodeManager();
	}

	private void Start()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		Friends.Initialize();
		Invites.Initialize();
		Recommended.Initialize();
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public static bool ShouldUseGraphService()
	{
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

	public void InviteFriendWithCode(string code, Action<bool, SendInviteResult> callback)
	{
		string playerId = FriendCodes.GetPlayerIdFromCode(code);
		if (playerId == null || playerId == SVGameManager.PlayerIDString)
		{
			if (callback != null)
			{
				callback(false, Failure(GraphServiceError.PlayerIdNotFound, string.Empty));
			}
			return;
		}
		Invites.SendFriendInvite(playerId, callback);
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		data.Add("friends", new BlobSaveList(Friends.GetAllFriends().ConvertAll(f => f.PlayerId).GetEnumerator(), false));
		data.Add("in", new BlobSaveList(Invites.GetIncomingInvites().ConvertAll(i => i.PlayerId).GetEnumerator(), false));
		data.Add("out", new BlobSaveList(Invites.GetOutgoingInviteIds().GetEnumerator(), false));
		data.Add("blocked", new BlobSaveList(Blocks.GetBlockedIds().GetEnumerator(), false));
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		if (membersAndValues == null)
		{
			return;
		}
		foreach (string playerId in Ids(membersAndValues, "blocked"))
		{
			Blocks.BlockPid(playerId, null);
		}
		foreach (string playerId in Ids(membersAndValues, "friends"))
		{
			Friends.AddFriend(playerId);
		}
		foreach (string playerId in Ids(membersAndValues, "in"))
		{
			Invites.ReceiveInvite(playerId);
		}
		foreach (string playerId in Ids(membersAndValues, "out"))
		{
			Invites.AddOutgoingInvite(playerId);
		}
		SVEngineNotifications.RaiseFriendsDataUpdated(false);
	}

	private static List<string> Ids(Dictionary<string, object> data, string key)
	{
		List<string> ids = new List<string>();
		List<object> saved = data.GetOrDefault<List<object>>(key, null);
		if (saved != null)
		{
			foreach (object id in saved)
			{
				if (id != null)
				{
					ids.Add(id.ToString());
				}
			}
		}
		return ids;
	}

	private static SendInviteResult Failure(GraphServiceError error, string message)
	{
		return new SendInviteResult(new GraphErrorInfo(error, message));
	}

	private static Friend FriendFor(string playerId)
	{
		Friend friend = SocialManager.Instance != null ? SocialManager.Instance.GetFriendByPID(playerId, false) : null;
		if (friend == null)
		{
			friend = new Friend();
			friend.PlayerID = playerId;
		}
		return friend;
	}

	public class FriendManager
	{
		public static event Action OnFullyInitialized;

		private readonly Dictionary<string, GraphFriend> _friends = new Dictionary<string, GraphFriend>();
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
			return new List<GraphFriend>(_friends.Values);
		}

		public void AddFriend(string playerId)
		{
			if (!_friends.ContainsKey(playerId))
			{
				_friends[playerId] = new GraphFriend(FriendFor(playerId));
				if (OnFriendsListUpdated != null)
				{
					OnFriendsListUpdated();
				}
			}
		}

		public void DeleteFriend(string playerId, Action<bool> callback)
		{
			bool removed = playerId != null && _friends.Remove(playerId);
			if (removed && OnFriendsListUpdated != null)
			{
				OnFriendsListUpdated();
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
		private readonly Dictionary<string, GraphOutgoingInvite> _outgoing = new Dictionary<string, GraphOutgoingInvite>();
		private bool _initialized;

		public int NumOutgoingInvites
		{
			get { return _outgoing.Count; }
		}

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
			return new List<string>(_outgoing.Keys);
		}

		public void AddOutgoingInvite(string playerId)
		{
			if (!_outgoing.ContainsKey(playerId))
			{
				_outgoing[playerId] = new GraphOutgoingInvite(FriendFor(playerId));
			}
		}

		public bool SentInviteTo(string playerId)
		{
			return playerId != null && _outgoing.ContainsKey(playerId);
		}

		public bool HasInviteFrom(string playerId)
		{
			return playerId != null && _incoming.ContainsKey(playerId);
		}

		public void ReceiveInvite(string playerId)
		{
			if (!_incoming.ContainsKey(playerId) && !Instance.IsAlreadyFriend(playerId))
			{
				_incoming[playerId] = new GraphIncomingInvite(FriendFor(playerId));
				RaiseIncomingChanged();
			}
		}

		/// <summary>
		/// An invite to a player who invited us accepts theirs and makes a friend; otherwise the
		/// invite waits as outgoing.
		/// </summary>
		public void SendFriendInvite(string playerId, Action<bool, SendInviteResult> callback)
		{
			SendInviteResult failure = null;
			if (string.IsNullOrEmpty(playerId) || Instance.Blocks.IsBlocked(playerId))
			{
				failure = Failure(GraphServiceError.Unknown, string.Empty);
			}
			else if (Instance.IsAlreadyFriend(playerId))
			{
				failure = Failure(GraphServiceError.FailedPrecondition, "IsFriend");
			}
			else if (_outgoing.ContainsKey(playerId))
			{
				failure = Failure(GraphServiceError.FailedPrecondition, "AlreadyExists");
			}
			bool success = failure == null;
			if (success)
			{
				if (_incoming.Remove(playerId))
				{
					Instance.Friends.AddFriend(playerId);
					RaiseIncomingChanged();
				}
				else
				{
					_outgoing[playerId] = new GraphOutgoingInvite(FriendFor(playerId));
				}
			}
			if (callback != null)
			{
				callback(success, failure);
			}
		}

		public void RejectIncomingInvite(string playerId, Action<bool> callback)
		{
			bool removed = playerId != null && _incoming.Remove(playerId);
			if (removed)
			{
				RaiseIncomingChanged();
			}
			if (callback != null)
			{
				callback(removed);
			}
		}

		public void CancelOutgoingInvite(string playerId, Action<bool> callback)
		{
			bool removed = playerId != null && _outgoing.Remove(playerId);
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
		private readonly HashSet<string> _blocked = new HashSet<string>();

		public List<string> GetBlockedIds()
		{
			return new List<string>(_blocked);
		}

		public bool IsBlocked(string playerId)
		{
			return playerId != null && _blocked.Contains(playerId);
		}

		public void BlockPid(string playerId, Action<bool, BlockPlayerResult> callback)
		{
			bool added = playerId != null && _blocked.Add(playerId);
			if (added && Instance.IsAlreadyFriend(playerId))
			{
				Instance.Friends.DeleteFriend(playerId, null);
			}
			if (callback != null)
			{
				callback(added, new BlockPlayerResult());
			}
		}

		public void UnblockPid(string playerId, Action<bool> callback)
		{
			bool removed = playerId != null && _blocked.Remove(playerId);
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
		private const string DIGITS = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		public string GetMyDisplayFriendCode()
		{
			long id = SVGameManager.PlayerID;
			string code = string.Empty;
			do
			{
				code = DIGITS[(int)(id % 36)] + code;
				id /= 36;
			} while (id > 0);
			string display = string.Empty;
			for (int i = 0; i < code.Length; i++)
			{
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
			return id > 0 ? id.ToString() : null;
		}
	}
}
