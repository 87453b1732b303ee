using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Welcome wagon: the player's friends who have just started playing, to whom a welcome gift
/// can be sent once. The friends already welcomed are kept in the player's blob.
/// </summary>
public class WelcomeWagonManager : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>Friends up to this level count as new players.</summary>
	public const int NEW_PLAYER_MAX_LEVEL = 5;
	public const string NEW_PLAYER_MAX_LEVEL_ZRUNTIME_KEY = "WelcomeWagonNewPlayerMaxLevel";
	public const int GIFT_SEND_COUNT = 1;
	public const string GIFT_SEND_COUNT_ZRUNTIME_KEY = "WelcomeWagonGiftCount";

	private const string BLOBDATA_WELCOMED = "welcomed";

	public static WelcomeWagonManager Instance { get; private set; }

	private readonly HashSet<string> _welcomed = new HashSet<string>();
	private readonly List<Friend> _friendsToWelcome = new List<Friend>();

	/// <summary>How many welcome gifts each friend receives.</summary>
	public int GiftSendCount
	{
		get { return SVZRuntime.GetOrDefault(GIFT_SEND_COUNT_ZRUNTIME_KEY, GIFT_SEND_COUNT); }
	}

	/// <summary>
	/// The friends playing the game who are still new players and have not been welcomed yet,
	/// gathered afresh on each read.
	/// </summary>
	public List<Friend> FriendsToWelcome
	{
		get
		{
			_friendsToWelcome.Clear();
			SocialManager social = SocialManager.Instance;
			if (social == null)
			{
				return _friendsToWelcome;
			}
			int maxLevel = SVZRuntime.GetOrDefault(NEW_PLAYER_MAX_LEVEL_ZRUNTIME_KEY, NEW_PLAYER_MAX_LEVEL);
			foreach (Friend friend in social.AppUserFriends.Values)
			{
				if (friend != null && friend.Level <= maxLevel && !_welcomed.Contains(friend.PlayerID ?? string.Empty))
				{
					_friendsToWelcome.Add(friend);
				}
			}
			return _friendsToWelcome;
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

	/// <summary>
	/// Sends the welcome gift to the given friends; those the request reached are marked welcomed.
	/// </summary>
	public void SendTo(List<Friend> friends)
	{
		if (friends == null || friends.Count == 0 || FacebookGiftingManager.Instance == null)
		{
			return;
		}
		Dictionary<string, Friend> byUserId = new Dictionary<string, Friend>();
		foreach (Friend friend in friends)
		{
			if (friend != null && !string.IsNullOrEmpty(friend.UserId))
			{
				byUserId[friend.UserId] = friend;
			}
		}
		if (byUserId.Count == 0)
		{
			return;
		}
		FacebookGiftingManager.Instance.SendWelcomeGifts(new List<string>(byUserId.Keys), delegate(bool success, List<string> sentIds)
		{
			if (!success || sentIds == null)
			{
				return;
			}
			foreach (string userId in sentIds)
			{
				Friend friend;
				if (byUserId.TryGetValue(userId, out friend) && !string.IsNullOrEmpty(friend.PlayerID))
				{
					_welcomed.Add(friend.PlayerID);
				}
			}
			SVGameManager.RequestSaveUserBlob();
		}, GiftSendCount);
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveList welcomed = new BlobSaveList();
		foreach (string playerId in _welcomed)
		{
			welcomed.Add(playerId);
		}
		return new BlobSaveDictionary()
		{
			{ BLOBDATA_WELCOMED, welcomed },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_welcomed.Clear();
		List<string> welcomed = membersAndValues.GetList<string>(BLOBDATA_WELCOMED);
		if (welcomed != null)
		{
			_welcomed.UnionWith(welcomed);
		}
	}
}
