using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk;
using UnityEngine;
using Wellezo.Zdk.Services.Graph;

/// <summary>
/// The player's social side: own name and picture, the friends known from the social networks and
/// the game, likes, and when requests were last sent to whom. No social network sign-in happens in
/// this build (see WellezoMiSocial), so every network reports signed out and a connect fails; the
/// friends are the social graph's (GraphManager), and the players' records come from the graph
/// service.
/// </summary>
public class SocialManager : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>The kinds of request whose last send time to each friend is kept.</summary>
	public enum RequestType
	{
		Invite,
		SendGift,
		SendSpeedSeed,
		RequestSpeedSeed,
		AllianceInvite
	}

	/// <summary>The networks a friend can come from, numbered as ZDKSNID numbers them.</summary>
	public enum SourceNetworks
	{
		Anonymous = 0,
		Facebook = 1,
		Google = 2,
		GoogleGames = 3,
		WellezoWithFriends = 4
	}

	private const long kRequestCooldownSeconds = 24 * 60 * 60;
	private const int kFBIncentiveCrownAmount = 10;
	private const string kRequestTimesKey = "requestTimes";
	private const string kLikedKey = "liked";
	private const string kSeenKey = "seen";

	public static SocialManager Instance { get; private set; }

	public static event Action OnLoginWaitDialogClose;
	public static event Action<string> SocialManagerEvent;

	public static bool IsLoadingFriends { get; private set; }
	public static bool IsRetrievingFriendBlobs { get; private set; }

	public static bool IsFacebookAuthenticated { get { return false; } }
	public static bool IsGoogleGamesAuthenticated { get { return false; } }
	public static bool IsGooglePlayAuthenticated { get { return false; } }
	public static bool IsGooglePlusAuthenticated { get { return false; } }
	public static bool IsWFNAuthenticated { get { return false; } }

	public readonly Dictionary<string, Friend> SocialFriends = new Dictionary<string, Friend>();
	public readonly Dictionary<string, Friend> AppUserFriends = new Dictionary<string, Friend>();
	public readonly Dictionary<string, Friend> NonAppUserFriends = new Dictionary<string, Friend>();
	public readonly Dictionary<string, Friend> InvitableUserFriends = new Dictionary<string, Friend>();

	private readonly Dictionary<string, long> _requestTimes = new Dictionary<string, long>();
	private readonly HashSet<string> _likedPlayers = new HashSet<string>();
	private readonly HashSet<string> _seenFriends = new HashSet<string>();
	private readonly HashSet<string> _graphFriends = new HashSet<string>();
	private Friend _playerAsFriend;

	public bool ReceivedInvitableFriends { get; private set; }

	public int NumFriendsWhoLikeMe { get { return FriendAppendBlobManager.Instance.PlayersThatLikeMe; } }

	public string PlayerName
	{
		get { return WellezoMiSocial.PlayerName ?? string.Empty; }
	}

	public string AnonymousPlayerName
	{
		get { return string.IsNullOrEmpty(WellezoMiSocial.PlayerName) ? FarmName : WellezoMiSocial.PlayerName; }
	}

	public string FarmName
	{
		get { return PlayerPrefs.GetString("FarmName", string.Empty); }
	}

	public string PictureURL
	{
		get { return WellezoMiSocial.PictureURL; }
	}

	/// <summary>The player as the friend lists show them: id, names, picture (the avatar picked), level and likes.</summary>
	public Friend PlayerAsFriend
	{
		get
		{
			if (_playerAsFriend == null)
			{
				_playerAsFriend = new Friend();
			}
			_playerAsFriend.PlayerID = SVGameManager.PlayerIDString;
			_playerAsFriend.Name = PlayerName;
			_playerAsFriend.HasName = !string.IsNullOrEmpty(PlayerName);
			_playerAsFriend.FarmName = FarmName;
			_playerAsFriend.Picture = AvatarManager.Instance != null ? AvatarManager.Instance.CurrentAvatar : null;
			_playerAsFriend.Level = SVLevelManager.Instance != null ? SVLevelManager.Instance.Level : 0;
			_playerAsFriend.NumLikes = NumFriendsWhoLikeMe;
			_playerAsFriend.isAppUser = true;
			return _playerAsFriend;
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public static bool IsMe(string playerId)
	{
		return playerId == SVGameManager.PlayerIDString;
	}

	public static bool FastConnectivityCheck()
	{
		return NetStatus.IsOnline();
	}

	/// <summary>The incentive is for players who have not yet connected Facebook.</summary>
	public static bool IsEligibleForFBIncentive()
	{
		return !IsFacebookAuthenticated;
	}

	public static int GetFBIncentiveCrownAmount()
	{
		return kFBIncentiveCrownAmount;
	}

	/// <summary>Asking for the friends permission needs a Facebook session; there is none.</summary>
	public static void CheckAskFbFriendPerms()
	{
	}

	public static void UpdateFbFriendPerms()
	{
	}

	public static void Logout(ZDKSNID network)
	{
		if (Instance != null)
		{
			Instance.ClearFriends();
		}
	}

	public static void RaiseSocialManagerEvent(string eventName)
	{
		if (SocialManagerEvent != null)
		{
			SocialManagerEvent(eventName);
		}
	}

	private static void RaiseLoginWaitDialogClose()
	{
		if (OnLoginWaitDialogClose != null)
		{
			OnLoginWaitDialogClose();
		}
	}

	public static object isNotFacebookAuthenticated(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return !IsFacebookAuthenticated;
	}

	public static object isFacebookAuthenticated(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return IsFacebookAuthenticated;
	}

	public static object isEligibleForFbIncentive(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return IsEligibleForFBIncentive();
	}

	public static object canPromptForPermission(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return IsFacebookAuthenticated;
	}

	/// <summary>Sign-in is a stand-in that always fails; the callback hears false.</summary>
	public void Connect(ZDKSNID network, Action<bool> callback)
	{
		RaiseLoginWaitDialogClose();
		if (callback != null)
		{
			callback(false);
		}
	}

	public Friend GetFriendByPID(string playerId, bool fetchIfMissing = true)
	{
		Friend friend;
		if (playerId != null && SocialFriends.TryGetValue(playerId, out friend))
		{
			return friend;
		}
		if (fetchIfMissing && playerId != null)
		{
			GetGameDataForFriends(new List<string> { playerId });
			return SocialFriends.TryGetValue(playerId, out friend) ? friend : null;
		}
		return null;
	}

	public Friend GetFriendBySnIdAndUserId(string snId, string userId)
	{
		foreach (Friend friend in SocialFriends.Values)
		{
			if (friend.SnId == snId && friend.UserId == userId)
			{
				return friend;
			}
		}
		return null;
	}

	/// <summary>
	/// Looks a Facebook friend up by network id; the callback hears the friend and whether one was
	/// found.
	/// </summary>
	public Friend FetchMissingFriend(string fbid, Action<Friend, bool> callback)
	{
		Friend friend = GetFriendBySnIdAndUserId(((int)SourceNetworks.Facebook).ToString(), fbid);
		if (callback != null)
		{
			callback(friend, friend != null);
		}
		return friend;
	}

	/// <summary>
	/// Loads the records of the given players from the social graph service into SocialFriends
	/// (and the graph friends among them into AppUserFriends, with isFriend set); a player the
	/// service does not hold is left out. Success runs once the lookup is done.
	/// </summary>
	public void GetGameDataForFriends(List<string> playerIds, Action onSuccess = null, Action onFailure = null, bool forceRefresh = false)
	{
		foreach (string playerId in playerIds)
		{
			Dictionary<string, object> record = GraphService.GetPlayer(playerId);
			if (record == null)
			{
				continue;
			}
			Friend friend;
			if (!SocialFriends.TryGetValue(playerId, out friend))
			{
				friend = new Friend();
				friend.PlayerID = playerId;
				SocialFriends[playerId] = friend;
			}
			friend.Name = record.GetOrDefault("name", friend.Name);
			friend.HasName = !string.IsNullOrEmpty(friend.Name);
			friend.SnId = record.GetOrDefault("snId", friend.SnId);
			friend.UserId = record.GetOrDefault("userId", friend.UserId);
			friend.isFriend = _graphFriends.Contains(playerId);
			if (friend.isFriend)
			{
				AppUserFriends[playerId] = friend;
			}
			friend.UpdateFromSummaryData(record);
		}
		if (onSuccess != null)
		{
			onSuccess();
		}
	}

	/// <summary>The friends the social graph holds: their records are loaded.</summary>
	public void SetGraphFriends(List<string> playerIds)
	{
		_graphFriends.Clear();
		_graphFriends.UnionWith(playerIds);
		foreach (string playerId in new List<string>(AppUserFriends.Keys))
		{
			if (!_graphFriends.Contains(playerId))
			{
				AppUserFriends[playerId].isFriend = false;
				AppUserFriends.Remove(playerId);
			}
		}
		GetGameDataForFriends(playerIds);
		SVEngineNotifications.RaiseFriendsDataUpdated(false);
	}

	public bool IsLiked(string playerId)
	{
		return playerId != null && _likedPlayers.Contains(playerId);
	}

	public bool IsLiked(long playerId)
	{
		return _likedPlayers.Contains(playerId.ToString());
	}

	/// <summary>Records that the player likes (or no longer likes) another player.</summary>
	public void SetLiked(string playerId, bool liked)
	{
		if (liked)
		{
			_likedPlayers.Add(playerId);
		}
		else
		{
			_likedPlayers.Remove(playerId);
		}
		SVGameManager.RequestSaveUserBlob();
	}

	public bool CheckForSpecialPurchase()
	{
		return PlayerPurchaseTracker.Instance != null && PlayerPurchaseTracker.Instance.IsAPayer();
	}

	public void MarkAllFriendsSeen()
	{
		foreach (string playerId in SocialFriends.Keys)
		{
			_seenFriends.Add(playerId);
		}
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>A request of a kind may be sent to a friend again once a day has passed.</summary>
	public bool IsFriendRequestOutdated(string friendId, RequestType type)
	{
		long sentAt;
		if (!_requestTimes.TryGetValue(RequestKey(friendId, type), out sentAt))
		{
			return true;
		}
		return SVTime.CurrentUnix() - sentAt >= kRequestCooldownSeconds;
	}

	public void SetFriendRequestTime(string friendId, RequestType type)
	{
		_requestTimes[RequestKey(friendId, type)] = SVTime.CurrentUnix();
		SVGameManager.RequestSaveUserBlob();
	}

	private static string RequestKey(string friendId, RequestType type)
	{
		return type.ToString() + ":" + friendId;
	}

	private void ClearFriends()
	{
		SocialFriends.Clear();
		AppUserFriends.Clear();
		NonAppUserFriends.Clear();
		InvitableUserFriends.Clear();
		ReceivedInvitableFriends = false;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary requestTimes = new BlobSaveDictionary();
		foreach (KeyValuePair<string, long> kvp in _requestTimes)
		{
			requestTimes.Add(kvp.Key, kvp.Value);
		}
		BlobSaveList liked = new BlobSaveList();
		foreach (string playerId in _likedPlayers)
		{
			liked.Add(playerId);
		}
		BlobSaveList seen = new BlobSaveList();
		foreach (string playerId in _seenFriends)
		{
			seen.Add(playerId);
		}
		return new BlobSaveDictionary()
		{
			{ kRequestTimesKey, requestTimes },
			{ kLikedKey, liked },
			{ kSeenKey, seen },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_requestTimes.Clear();
		Dictionary<string, object> requestTimes = membersAndValues.GetDictionary(kRequestTimesKey);
		if (requestTimes != null)
		{
			foreach (KeyValuePair<string, object> kvp in requestTimes)
			{
				_requestTimes[kvp.Key] = Convert.ToInt64(kvp.Value);
			}
		}
		_likedPlayers.Clear();
		List<string> liked = membersAndValues.GetList<string>(kLikedKey);
		if (liked != null)
		{
			_likedPlayers.UnionWith(liked);
		}
		_seenFriends.Clear();
		List<string> seen = membersAndValues.GetList<string>(kSeenKey);
		if (seen != null)
		{
			_seenFriends.UnionWith(seen);
		}
	}
}
