/*
 * Manages Facebook gifting: it polls incoming app requests, sorts them into gifts to accept and
 * gift requests, picks a daily list of friends to send gifts to, and sends gifts, welcome gifts,
 * thank-you gifts and requests through the social layer. The gifting state lives in one component
 * that is saved to and restored from the user blob, and a calendar-day rollover clears the daily
 * send list and per-friend accept counts. Polling starts only after the game has loaded. Picking
 * recipients and listing pending gifts wait until friend data has arrived. Each incoming request
 * id is passed to the server's consume callback once it is processed, so it is not fetched again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// Set as Instance when constructed and cleared in OnDestroy; registers itself with the game
/// manager in Awake so its state goes into the user blob.
/// </summary>
public sealed class FacebookGiftingManager : MonoBehaviour, IUserBlobCallbacks2
{
	// Types
	public class SendReward
	{
		/// <summary>
		/// Reward type key; SendRewards fills it with the sender-reward coin key or the speed seed
		/// key.
		/// </summary>
		public readonly string ItemType;
		public readonly int Amount;

		public SendReward(string itemType, int amount)
		{
			this.ItemType = itemType;
			this.Amount = amount;
		}
	}

	/// <summary>
	/// Holds one incoming app request: either a gift to accept or a gift request, told apart by
	/// type.
	/// </summary>
	public class Gift
	{
		public string requestId;
		public string fromId;
		public string type;
		public int count;
		/// <summary>
		/// Unix seconds; starts as the request's creation time and is reset to the moment it is
		/// first viewed.
		/// </summary>
		public long timestamp;
		public bool hasViewed;
		public bool isSpecialFirstTime;
		/// <summary>
		/// Filled in by GetRequestsToAccept; AcceptGifts reads it, so gifts passed there must have
		/// come from that method.
		/// </summary>
		public Friend friend;

		public Gift() {}

		public Gift(string requestId, long timestamp, string fromId, string type, int count)
		{
			this.requestId = requestId;
			this.timestamp = timestamp;
			this.fromId = fromId;
			this.type = type;
			this.count = count;
		}

		/// <summary>
		/// Unviewed gifts never expire; after SetViewed the clock counts from the view time. With
		/// expirySeconds 86400 and a view at T, the gift expires once now - T exceeds 86400.
		/// </summary>
		public bool IsExpired(int expirySeconds)
		{
			if (!hasViewed) return false;

			long now = SVTime.CurrentUnixWithFeatureOffset(kFeatureTime);
			return now - timestamp > expirySeconds;
		}

		/// <summary>
		/// Resets timestamp to now, so a gift stays listed for a full expiry period after the
		/// player first sees it.
		/// </summary>
		public void SetViewed()
		{
			hasViewed = true;
			timestamp = SVTime.CurrentUnixWithFeatureOffset(kFeatureTime);
		}
	}

	/// <summary>
	/// One chosen recipient of today's gifts; sent turns true once a gift to that id succeeds, and
	/// the flag is saved in the blob.
	/// </summary>
	public class GiftToSend
	{
		public string toId;
		public bool sent;

		public GiftToSend(string toId, bool sent)
		{
			this.toId = toId;
			this.sent = sent;
		}
	}

	// Static
	public static FacebookGiftingManager Instance = null;

	/// <summary>
	/// Feature key for SVTime's offset clock; every gifting time read here goes through it.
	/// </summary>
	public const string kFeatureTime = "gifting";
	public const string kSpeedSeed = "speedseed";
	public const string kElbowGrease = "elbowgrease";
	private const string kSenderReward = "coin";

	public const string kGiftSendAlertId = "sendGifts";

	public const string kGift = "gift";
	public const string kGiftRequest = "gift_request";
	public const string kWelcomeGift = "welcome_gift";
	public const string kThankYouGift = "thanks_gift";

	public const string kMobileSource = "mobile";

	// Events
	public delegate void GiftSentEvent(string giftType, int numSent);
	public static event GiftSentEvent OnGiftSent;
	/// <summary>
	/// Raises OnGiftSent only when it has subscribers, which avoids a null delegate call.
	/// </summary>
	public static void GiftSentHandler(string giftType, int numSent)
	{
		if (OnGiftSent != null) {
			OnGiftSent(giftType, numSent);
		}
	}

	public delegate void GiftRequestSentEvent(string giftType, int numSent);
	public static event GiftRequestSentEvent OnGiftRequestSent;
	public static void GiftRequestSentHandler(string giftType, int numSent)
	{
		if (OnGiftRequestSent != null) {
			OnGiftRequestSent(giftType, numSent);
		}
	}

	// Members
	private long _lastSessionStartTime = 0;

	// all NEW Gift requests
	private List<Gift> _giftRequests = new List<Gift>(0);
	// all unaccpeted gifts
	private List<Gift> _giftsToAccept = new List<Gift>(0);
	// NEW gifts to send
	private List<GiftToSend> _giftsToSend = new List<GiftToSend>(0);
	// all accepted gifts, per friend per day
	private Dictionary<string, int> _numGiftsAcceptedPerFriend = new Dictionary<string, int>();
	// cached data for rewards sent back to the user
	private List<SendReward> _cachedSendRewards = null;
	/// <summary>
	/// Level at which _cachedSendRewards was built; SendRewards rebuilds the list when the player
	/// level changes.
	/// </summary>
	private int _cachedPlayerLevel = 0;

	// request IDs that have been processed
	private HashSet<string> _processedRequestIds = new HashSet<string>();
	/// <summary>
	/// Stays true until friend data arrives without error; while true, recipient choice and
	/// pending-gift lists come back empty.
	/// </summary>
	private bool _waitingForFriends = true;

	/// <summary>
	/// Space-delimited set of friend ids, always starting with a space and ending with a space
	/// after each id, so a lookup for " id " matches whole ids only.
	/// </summary>
	private string firstTimeConnectFriends = " ";
	// List of the users who've already received the 3x. Will be empty often.
	// Only friends who've received the "3x" are added, but people can "3x" unlimited times
	private string receivedFirstTimeFriends = " ";

	/// <summary>
	/// Sets the static Instance on construction; OnDestroy sets it back to null.
	/// </summary>
	public FacebookGiftingManager()
	{
		if (GetType() == typeof(FacebookGiftingManager))
		{
			Instance = this;
		}
	}

	/// <summary>
	/// Kept as an inventory flag instead of in the blob fields below, so it persists separately
	/// from the id strings.
	/// </summary>
	private const string kFirstTimeCachedKey = "3xFriendsCached";
	private static bool hasCachedFirstTimeFriends
	{
		get { return InventoryHelper.GetFlag(kFirstTimeCachedKey) != 0; }
		set { InventoryHelper.SetFlag(kFirstTimeCachedKey, value ? 1 : 0); }
	}

	/// <summary>
	/// The empty set is the single string " ", so a length above 1 means at least one id is still
	/// listed.
	/// </summary>
	public bool HasAnyUnsentFirstTimeFriends
	{
		get { return hasCachedFirstTimeFriends && firstTimeConnectFriends.Length > 1; }
	}

	/// <summary>
	/// Fills the set only once, while the flag is off; after that, sends only remove ids through
	/// Use3xSend. Example: friends 12 and 34 give " 12 34 ".
	/// </summary>
	public void TryPrimeFirstTimeFriendList()
	{
		if (hasCachedFirstTimeFriends)
			return;

		firstTimeConnectFriends = " ";
		foreach (var kvp in SocialManager.Instance.SocialFriends)
		{
			firstTimeConnectFriends += kvp.Value.UserId + " ";
		}
		hasCachedFirstTimeFriends = true;
	}

	/// <summary>
	/// Whole-token check: with " 12 34 ", id 3 searches for " 3 " and finds nothing.
	/// </summary>
	public bool Is3xAvailable(string id)
	{
		return firstTimeConnectFriends.Contains(" " + id + " ");
	}

	public void Use3xSend(string id)
	{
		if (!Is3xAvailable(id)) return;
		// Replacing " id " with one space keeps the spaces that separate the remaining ids, so "
		// 12 34 " becomes " 34 ".
		firstTimeConnectFriends = firstTimeConnectFriends.Replace(" " + id + " ", " ");
	}

	// True if you haven't received a 3x invite from friend
	public bool CanReceive3xFromFriend(string id)
	{
		return !receivedFirstTimeFriends.Contains(" " + id + " ");
	}
	/// <summary>
	/// Appends the id and a trailing space to a string that already starts with a space, so every
	/// id stays bounded by spaces for later Contains checks.
	/// </summary>
	public void Claim3xReceiptFromFriend(string id)
	{
		if (CanReceive3xFromFriend(id))
			receivedFirstTimeFriends += id + " ";
	}

	public static int GiftExpirySeconds
	{
		get { return (int)SVProtoDatabase.GetSetting("GiftingExpirySeconds"); }
	}

	public static int MaxGiftsAcceptablePerFriend
	{
		get { return (int)SVProtoDatabase.GetSetting("GiftingMaxGiftsAcceptablePerFriend"); }
	}

	/// <summary>
	/// Daily cap on accepted gifts: the player's speed seed currency maximum when an inventory
	/// exists, otherwise the GiftingMaxGifts setting.
	/// </summary>
	private int MaxGiftsToAccept
	{
		get
		{
			SVPlayer player = SVPlayer.Instance;
			if (player != null) {
				SVInventory currency = player.GetInventory("currency");
				if (currency != null) {
					return currency.GetMaxValue(kSpeedSeed);
				}
			}

			return (int)SVProtoDatabase.GetSetting("GiftingMaxGifts");
		}
	}

	private int MaxGiftRequests
	{
		get { return (int)SVProtoDatabase.GetSetting("GiftingMaxRequests"); }
	}

	public static int MaxGiftsToSend
	{
		get { return (int)SVProtoDatabase.GetSetting("GiftingMaxGiftsToSend"); }
	}

	/// <summary>
	/// Builds a reward ladder of MaxGiftsToSend entries: coins for each slot but the last, and one
	/// speed seed in the last slot. Example: MaxGiftsToSend 5 and bonus 10 give coins 10, 20, 30,
	/// 40, then 1 speed seed; a bonus of 2.5 is truncated to 2, 5, 7, 10.
	/// </summary>
	public List<SendReward> SendRewards
	{
		get
		{
			int level = SVLevelManager.Instance.Level;
			// Cached per level; a level change or a first call rebuilds the list.
			if (_cachedSendRewards == null || _cachedPlayerLevel != level) {
				ProtoExpression gsrb = (ProtoExpression)SVProtoDatabase.GetSetting("GiftingSendRewardBonus");
				// Falls back to 10 when the setting's expression cannot be evaluated.
				float rb = gsrb.EvaluateOrDefault(10f);

				_cachedPlayerLevel = level;
				_cachedSendRewards = new List<SendReward>(MaxGiftsToSend);

				for (int i = 0; i < MaxGiftsToSend - 1; i++) {
					_cachedSendRewards.Add(new SendReward(kSenderReward, (int)((i + 1) * rb)));
				}
				_cachedSendRewards.Add(new SendReward(kSpeedSeed, 1));
			}
			return _cachedSendRewards;
		}
	}

	void DebugLog(string message)
	{
	}

	/// <summary>
	/// Polling loop, started once from OnGameDidLoad. It waits first and fetches afterwards, and it
	/// reads the interval on every pass, so a changed runtime value applies from the next wait.
	/// </summary>
	private System.Collections.IEnumerator FetchGiftsAndFriends()
	{
		for (;;)
		{
			int waitSeconds = SVZRuntime.GetOrDefault("FetchGiftsAndFriendsInterval", 30);
			yield return new WaitForSeconds(waitSeconds);

			// Skips fetching when not signed in to Facebook, or when another gifting system is set
			// to replace this one.
			if (SocialManager.IsFacebookAuthenticated && !SocialGiftManager.ShouldReplaceFacebookGifting) {
				GetAppRequests();
			}
		}
	}

	/// <summary>
	/// Runs once friend data is loaded; an error result leaves _waitingForFriends set, so the lists
	/// stay empty until a successful update.
	/// </summary>
	private void OnFriendsReady(bool error)
	{
		if (error) {
			return;
		}

		_waitingForFriends = false;

		// Drops saved gifts whose senders cannot be resolved, now that the friend lists exist.
		PurgeUnknownRequests();

		// An empty list means no recipients were chosen today, or a day rollover cleared them.
		if (_giftsToSend.Count == 0) {
			ChooseGiftRecipients();
		}

		// When gifting is locked or disabled, all pending gifts and requests are discarded instead
		// of kept.
		if (!IsUnlocked) {
			DeleteRequests(_giftsToAccept);
			DeleteRequests(_giftRequests);
		}
	}

	public static int LevelGate
	{
		get { return (int)SVProtoDatabase.GetSetting("GiftingLevelGate"); }
	}

	/// <summary>
	/// Requires both the GiftingEnabled runtime switch and a player level at or above LevelGate;
	/// with no level manager it reports locked.
	/// </summary>
	public static bool IsUnlocked
	{
		get
		{
			if (!SVZRuntime.GetOrDefault("GiftingEnabled", false))
			{
				return false;
			}

			// Check the players's level
			SVLevelManager levelManager = SVLevelManager.Instance;
			return levelManager != null && levelManager.Level >= LevelGate;
		}
	}

	/// <summary>
	/// Registering in Awake puts this component in the user blob save/restore cycle through the
	/// callbacks below.
	/// </summary>
	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
	}

	/// <summary>
	/// Subscribes to friend updates. If friend lists are already filled before the event fires, it
	/// runs the handler directly so the ready state is not missed.
	/// </summary>
	private void Start()
	{
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
		SVEngineNotifications.FriendsDataUpdated += OnFriendsReady;

		if (WellezoMiSocial.AppFriends.Count > 0 || WellezoMiSocial.NonAppFriends.Count > 0)
		{
			OnFriendsReady(false);
		}

		// Shows the send-gifts alert while the SendGiftsPanel3X experiment is on and that panel
		// has not been seen.
		if (SendGiftsPanel3X.experimentIsActive && !SendGiftsPanel3X.hasBeenSeen)
		{
			SVAlertManager.AddAlert(kGiftSendAlertId, string.Empty);
		}
	}

	private void OnDestroy()
	{
		SVEngineNotifications.FriendsDataUpdated -= OnFriendsReady;

		Instance = null;
	}

	/// <summary>
	/// Unsubscribes right away, so the polling coroutine is started only once.
	/// </summary>
	void OnGameDidLoad()
	{
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;

		StartCoroutine(FetchGiftsAndFriends());
	}

	// IUserBlobCallbacks /////////////////////////////////////////////////////

	public BlobSaveDictionary GetBlobDataToSave()
	{
		// Blob layout: "last", the two id strings, "send" (toId to sent), "friends" (id to
		// accepted count), "accept" (requestId to gift fields) and "requests" (requestId to
		// ts/from only).
		BlobSaveDictionary data = new BlobSaveDictionary();

		//Base Settings
		data.Add("last", _lastSessionStartTime);
		data.Add("firstTimeFriends", firstTimeConnectFriends);
		data.Add("receivedFriends", receivedFirstTimeFriends);

		//GiftToSend (socialGifts)
		BlobSaveDictionary send = new BlobSaveDictionary();
		// The sub-dictionary is added before it is filled; later Adds still land in the saved
		// object because the same reference is kept.
		data.Add("send", send);
		foreach (GiftToSend gift in _giftsToSend)
		{
			send.Add(gift.toId, gift.sent);
		}

		//FriendsGifted
		BlobSaveDictionary friends = new BlobSaveDictionary();
		data.Add("friends", friends);
		foreach (KeyValuePair<string, int> pair in _numGiftsAcceptedPerFriend)
		{
			friends.Add(pair.Key, pair.Value);
		}

		//GiftsAccepted
		BlobSaveDictionary accept = new BlobSaveDictionary();
		data.Add("accept", accept);
		// Keyed by requestId, so two pending gifts with the same id would make Add fail;
		// IsDuplicateGift keeps ids unique on the way in.
		foreach (Gift gift in _giftsToAccept)
		{
			BlobSaveDictionary giftSave = new BlobSaveDictionary();
			giftSave.Add("type", gift.type);
			giftSave.Add("count", gift.count);
			giftSave.Add("ts", gift.timestamp);
			giftSave.Add("from", gift.fromId);
			giftSave.Add("flag", gift.hasViewed);
			giftSave.Add("spe", gift.isSpecialFirstTime);
			accept.Add(gift.requestId, giftSave);
		}

		//GiftRequests
		BlobSaveDictionary requests = new BlobSaveDictionary();
		data.Add("requests", requests);
		// Type and viewed flag are not written for requests, so on restore they fall back to
		// kGiftRequest and false.
		foreach (Gift request in _giftRequests)
		{
			BlobSaveDictionary requestSave = new BlobSaveDictionary();
			requestSave.Add("ts", request.timestamp);
			requestSave.Add("from", request.fromId);
			requests.Add(request.requestId, requestSave);
		}

		return data;
	}

	/// <summary>
	/// Restores each section in order inside one try. An exception keeps whatever sections were
	/// already read and skips the rest. UpdateLastSessionStartTime then runs in every case, and it
	/// may clear the send list and counts if the saved day is not today.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> dataTable)
	{
		_lastSessionStartTime = dataTable.GetOrDefault("last", 0L);
		// The send list is replaced, but gifts and requests are appended to the current lists; the
		// duplicate checks below stop ids already present from being added twice.
		_giftsToSend = new List<GiftToSend>(0);

		try
		{
			//Base Settings
			firstTimeConnectFriends = dataTable.GetOrDefault("firstTimeFriends", " ");
			receivedFirstTimeFriends = dataTable.GetOrDefault("receivedFriends", " ");

			//GiftToSend (socialGifts)
			Dictionary<string, object> send = dataTable.GetDictionary("send");
			if (send != null)
			{
				foreach (KeyValuePair<string, object> kv in send)
				{
					bool sent = send.GetOrDefault(kv.Key, false);
					_giftsToSend.Add(new GiftToSend(kv.Key, sent));
				}
			}

			//FriendsGifted
			Dictionary<string, object> friends = dataTable.GetDictionary("friends");
			if(friends != null)
			{
				foreach (KeyValuePair<string, object> kv in friends)
				{
					int value = friends.GetOrDefault(kv.Key, 0);
					_numGiftsAcceptedPerFriend[kv.Key] = value;
				}
			}

			//GiftsAccepted
			Dictionary<string, object> accept = dataTable.GetDictionary("accept");
			if (accept != null)
			{
				foreach (KeyValuePair<string, object> kv in accept)
				{
					// Skips ids already pending, and also empty ids, which IsDuplicateGift treats
					// as duplicates.
					if (IsDuplicateGift(kv.Key, _giftsToAccept)) {
						continue;
					}

					Dictionary<string, object> giftSave = kv.Value as Dictionary<string, object>;
					if (giftSave != null)
					{
						Gift gift = new Gift();
						gift.requestId = kv.Key;
						// Missing fields fall back to a plain gift of count 1 with timestamp 0 and
						// no sender.
						gift.type = giftSave.GetOrDefault("type", kGift);
						gift.count = giftSave.GetOrDefault("count", 1);
						gift.timestamp = giftSave.GetOrDefault("ts", 0L);
						gift.fromId = giftSave.GetOrDefault("from", (string)null);
						gift.hasViewed = giftSave.GetOrDefault("flag", false);
						gift.isSpecialFirstTime = giftSave.GetOrDefault("spe", false);
						_giftsToAccept.Add(gift);
					}
				}
			}

			//GiftRequests			
			Dictionary<string, object> requests = dataTable.GetDictionary("requests");
			if (requests != null)
			{
				foreach (KeyValuePair<string, object> kv in requests)
				{
					// otherwise this might be processed twice, and that would be bad
					if (IsDuplicateGift(kv.Key, _giftRequests)) {
						continue;
					}

					Dictionary<string, object> requestSave = kv.Value as Dictionary<string, object>;
					if (requestSave != null)
					{
						Gift request = new Gift();
						request.requestId = kv.Key;
						request.type = requestSave.GetOrDefault("type", kGiftRequest);
						request.timestamp = requestSave.GetOrDefault("ts", 0L);
						request.fromId = requestSave.GetOrDefault("from", (string)null);
						request.hasViewed = requestSave.GetOrDefault("flag", false);
						_giftRequests.Add(request);
					}
				}
			}
		}
		catch (Exception)
		{
			// temp data, fail silently
		}

		// Runs after restore so a blob saved on an earlier day starts today with a fresh send list
		// and accept counts.
		UpdateLastSessionStartTime();
	}

	/* Event Handlers *************************************************************************************************/

	private void OnApplicationPause(bool pause)
	{
		// On resuming from pause, checks for a day rollover.
		if (!pause)
		{
			UpdateLastSessionStartTime();
		}
	}

	/* Helpers ********************************************************************************************************/

	private void UpdateLastSessionStartTime()
	{
		// Today's calendar date on the gifting clock, compared against the saved session start's
		// date.
		DateTime now = SVTime.UnixTimeStampToDateTime(SVTime.CurrentUnixWithFeatureOffset(kFeatureTime)).Date;

		// A zero start time (never set) counts as a new day. On a new day it resets the daily send
		// list and per-friend accept counts and saves, so the next GetGiftsToSend picks new
		// recipients.
		if (_lastSessionStartTime == 0 || now != SVTime.ToLocalDateTime(_lastSessionStartTime).Date)
		{
			_lastSessionStartTime = SVTime.CurrentUnixWithFeatureOffset(kFeatureTime);
			_giftsToSend = new List<GiftToSend>(0);
			_numGiftsAcceptedPerFriend = new Dictionary<string, int>();

			SVGameManager.RequestSaveUserBlob();
		}
	}

	/// <summary>
	/// Picks recipients on demand when the list is empty. Returns only entries whose friend can
	/// still be resolved, and does not change the stored list. The retry argument is not read.
	/// </summary>
	public List<GiftToSend> GetGiftsToSend(bool retry = true)
	{
		if (_giftsToSend.Count == 0)
		{
			ChooseGiftRecipients();
		}

		List<GiftToSend> filteredGiftsToSend = new List<GiftToSend>(0);
		foreach (GiftToSend gift in _giftsToSend)
		{
			Friend friend = GetFriend(gift.toId);
			if (friend != null)
			{
				filteredGiftsToSend.Add(gift);
			}
		}

		return filteredGiftsToSend;
	}

	public float GetSecondsUntilGiftRefresh()
	{
		return SVTime.SecondsUntilTomorrow(kFeatureTime);
	}

	/// <summary>
	/// Reports sends to StatManager. The message event lists only friends that have a ZID; the
	/// click_send count uses all fbids, including unresolved ones.
	/// </summary>
	private void TrackSendGifts(List<string> fbids, string trackingCategory, string trackingCreative = "", string trackingSubCategory = "")
	{
		long nowTimestamp = SVTime.CurrentUnixWithFeatureOffset(kFeatureTime);

		List<long> zids = new List<long>(0);
		foreach (string fbid in fbids)
		{
			Friend friend = GetFriend(fbid);
			if (friend == null || String.IsNullOrEmpty(friend.ZID))
				continue;

			// Convert.ToInt64 throws on a non-numeric ZID; callers wrap this call in try/catch.
			zids.Add(Convert.ToInt64(friend.ZID));
		}

		if (zids.Count > 0)
		{
			StatManager.Instance.TrackMessage(zids, "request", "ok", trackingCategory, trackingSubCategory, trackingCreative, string.Empty, nowTimestamp);
		}

		StatManager.Instance.TrackSocialGifting(trackingCategory, "click_send", fbids.Count.ToStringInvariant());
	}

	/// <summary>
	/// Sends one push per resolvable friend that has an SNZID, in that friend's locale, with the
	/// player shown by the anonymous name; it does nothing when either manager is missing.
	/// </summary>
	private void SendPushNotif(List<string> fbids, int notifID, string locKey, string eventName, string trackData)
	{
		SocialManager social = SocialManager.Instance;
		PushNotificationManager pushNotifMgr = PushNotificationManager.Instance;

		if (social == null || pushNotifMgr == null)
		{
			return;
		}

		foreach (string fbid in fbids)
		{
			Friend friend = GetFriend(fbid);
			if (friend == null || string.IsNullOrEmpty(friend.SNZID))
			{
				continue;
			}

			// The eventName and trackData arguments are passed through unchanged as the push's
			// tracking fields.
			pushNotifMgr.PushNotification(friend.SNZID, notifID, friend.LanguageLocale, "App", locKey, new Dictionary<string, object> { { "friendName", social.AnonymousPlayerName } }, eventName, trackData);
		}
	}

	/// <summary>
	/// Runs after a gift send succeeds. For each id it marks the daily recipient as sent (skipped
	/// when replying to requests) and removes one pending request from that sender. It then fires
	/// OnGiftSent, saves, tracks, sends pushes and clears the send alert.
	/// </summary>
	public void OnSentGifts(List<string> fbids, bool inResponseToRequests = false)
	{
		if (fbids == null)
		{
			SVDebugLog.SplunkLogDynamicSampled("FacebookGiftingManager.OnSentGifts fbids==null", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.FacebookGiftingManager_OnSentGifts_fbids_Null);
			return;
		}

		// Only the first matching entry is changed in each list; the break right after Remove also
		// ends the foreach before the changed list is enumerated again.
		foreach (string fbid in fbids)
		{
			// set the GiftToSend.sent flag to true so we don't send more gifts 
			if (!inResponseToRequests)
			{
				foreach (GiftToSend gift in _giftsToSend)
				{
					if (gift.toId != fbid)
					{
						continue;
					}

					gift.sent = true;
					break;
				}
			}

			// if we sent a gift in response to someone's request, remove it from gift requests
			foreach (Gift giftRequest in _giftRequests)
			{
				if (giftRequest.fromId != fbid)
				{
					continue;
				}

				_giftRequests.Remove(giftRequest);
				break;
			}
		}

		// A failing event subscriber is logged, so it cannot stop the save and tracking steps
		// below.
		try
		{
			GiftSentHandler(kGift, fbids.Count());
		}
		catch (Exception ex)
		{
			SVDebugLog.SplunkLogDynamicSampled("FacebookGiftingManager.OnSentGifts Exception During GiftSentHandler ex='" + ex + "'", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.FacebookGiftingManager_OnSentGifts_Handler);
		}

		SVGameManager.RequestSaveUserBlob();

		try
		{
			// Replies are split by whether the friend is still in the 3x set; each such friend is
			// removed from it, so the 3x creative is tracked only on the first reply to them.
			if (inResponseToRequests)
			{
				List<string> fbids_normal = new List<string>(0);
				List<string> fbids_firstTime = new List<string>(0);
				foreach (string fbid in fbids)
				{
					if (Is3xAvailable(fbid))
					{
						fbids_firstTime.Add(fbid);
						Use3xSend(fbid);
					}
					else
					{
						fbids_normal.Add(fbid);
					}
				}

				TrackSendGifts(fbids_normal, kFeatureTime, "sunshine", "gift_send");
				TrackSendGifts(fbids_firstTime, kFeatureTime, "3x_sunshine", "gift_send");
			}
			else
			{
				TrackSendGifts(fbids, kFeatureTime, "sunshine", "gift_send");
			}

			SendPushNotif(fbids, (int)PushNotificationBlastType.GiftsSent, "gifting_notif", kFeatureTime, kSpeedSeed);
		}
		catch (Exception ex)
		{
			SVDebugLog.SplunkLogDynamicSampled("FacebookGiftingManager.OnSentGifts Exception During TrackSendGifts or SendPushNotif ex='" + ex + "'", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.FacebookGiftingManager_OnSentGifts_TrackNotif);
		}

		DebugLog("SendGifts success");
		DebugLog("Facebook request sent to " + string.Join(",", fbids.ToArray()));

		// Any successful send removes the send-gifts alert, whether or not gifts remain unsent.
		SVAlertManager.RemoveAlertById(kGiftSendAlertId);
	}
	// Welcome Wagon Gifting
	public void SendWelcomeGifts(List<string> fbids, Action<bool, List<string>> callback, int count = 1)
	{
		// Request payload read back by ParseRequest on the receiving side: type, count as an
		// invariant string, and source, which the optional source check compares to "mobile".
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("type", kWelcomeGift);
		data.Add("count", count.ToStringInvariant());
		data.Add("source", kMobileSource);

		SocialManager social = SocialManager.Instance;
		// Uses the player's name as a localized token when known, otherwise the generic no-name
		// dialog text.
		ILocalizerToken nameToken = (social != null && !string.IsNullOrEmpty(social.PlayerName)) ?
			ZLoc.TN(social.PlayerName, "masc") : ZLoc.TN("Dialogs", "FriendsGiftRequest_NoName");

		WellezoMiSocial.SendRequestToFriendsWithSnuids(fbids, ZDKSNID.Facebook,
			ZLoc.T2("Dialogs", "WelcomeWagonGift_requestTitle"),
			ZLoc.T2("Dialogs", "WelcomeWagonGift_requestBody", "friendName", nameToken),
			data,
			delegate (List<string> fbids_)
			{
				// Marks matching daily recipients as sent, the same way OnSentGifts does, but does
				// not touch gift requests or the 3x set.
				foreach (string fbid in fbids_)
				{
					foreach (GiftToSend gift in _giftsToSend)
					{
						if (gift.toId != fbid)
						{
							continue;
						}

						gift.sent = true;
						break;
					}
				}

				GiftSentHandler(kWelcomeGift, fbids_.Count());

				SVGameManager.RequestSaveUserBlob();

				try
				{
					TrackSendGifts(fbids_, "gift_send", kWelcomeGift);
					SendPushNotif(fbids_, (int)PushNotificationBlastType.WelcomeWagonFriendGift, "WelcomeWagonGift_notif", kFeatureTime, kWelcomeGift);
				}
				catch (Exception)
				{
				}

				DebugLog("SendGifts success");
				DebugLog("Facebook request sent to " + string.Join(",", fbids_.ToArray()));

				SVAlertManager.RemoveAlertById(kGiftSendAlertId);

				if (callback != null)
				{
					callback(true, fbids_);
				}
			},
			delegate ()
			{
				DebugLog("SendGifts error");

				if (callback != null)
				{
					callback(false, null);
				}
			}
		);
	}

	// Copied from above function
	public void SendThankYouGift(string fbid, Action onSuccess = null, Action onFailure = null)
	{
		// Sends a fixed count of 1 to a single friend; on success it fires the gift-sent event,
		// saves and calls onSuccess; on failure it logs and calls onFailure.
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("type", kThankYouGift);
		data.Add("count", "1");
		data.Add("source", kMobileSource);

		SocialManager social = SocialManager.Instance;
		ILocalizerToken nameToken = (social != null && !string.IsNullOrEmpty(social.PlayerName)) ?
			ZLoc.TN(social.PlayerName, "masc") : ZLoc.TN("Dialogs", "FriendsGiftRequest_NoName");

		WellezoMiSocial.SendRequestToFriendsWithSnuids(new List<string> { fbid }, ZDKSNID.Facebook,
			ZLoc.T2("Dialogs", "HelicopterThankYouGift_requestTitle"),
			ZLoc.T2("Dialogs", "HelicopterThankYouGift_requestBody", "friendName", nameToken),
			data,
			delegate (List<string> fbids_)
			{
				SocialHelpManager.Instance.Log("SendRequestToFriendsWithSnuids: success");

				// The event reports kWelcomeGift as the type, while the payload above sends
				// kThankYouGift.
				GiftSentHandler(kWelcomeGift, fbids_.Count());
				SVGameManager.RequestSaveUserBlob();

				if (onSuccess != null)
				{
					onSuccess();
				}
			},
			delegate ()
			{
				SVDebugLog.SplunkLog("SocialHelpManager.SendGift - FacebookGiftingManagerSendThankYouGift error");
				SocialHelpManager.Instance.Log("SendGifts error");

				if (onFailure != null)
				{
					onFailure();
				}
			}
		);
	}

	// Send the gifts to the server
	public void SendGifts(List<string> fbids, Action<bool, List<string>> callback, int count = 1, bool inResponseToRequests = false)
	{
		// Primes the 3x set before sending, so OnSentGifts can tell first-time replies apart when
		// tracking.
		TryPrimeFirstTimeFriendList();

		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("type", kGift);
		data.Add("count", count.ToStringInvariant());
		data.Add("source", kMobileSource);
		WellezoMiSocial.SendRequestToFriendsWithSnuids(fbids, ZDKSNID.Facebook,
			ZLoc.T2("Dialogs", "FriendsGifting_FB_Title"),
			ZLoc.T2("Dialogs", "FriendsGifting_FB_Message"),
			data,
			delegate (List<string> fbids_)
			{
				// All follow-up work happens in OnSentGifts; callers get the ids the social layer
				// reports as sent, or false and null on failure.
				OnSentGifts(fbids_, inResponseToRequests);

				if (callback != null)
				{
					callback(true, fbids_);
				}
			},
			delegate ()
			{
				SVDebugLog.SplunkLogDynamicSampled("FacebookGiftingManager.SendGifts error", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.FacebookGiftingManager_SendGifts);

				if (callback != null)
				{
					callback(false, null);
				}
			}
		);
	}
	/// <summary>
	/// Fires GiftRequestSentHandler once per recipient. The loop stops at the first id whose friend
	/// cannot be found, or when SocialManager is missing; the save and tracking below run anyway.
	/// </summary>
	public void OnSentRequests(List<string> fbids)
	{
		if (fbids == null)
		{
			SVDebugLog.SplunkLogDynamicSampled("FacebookGiftingManager.OnSentRequests fbids==null", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.FacebookGiftingManager_OnSentRequests_fbids_Null);
			return;
		}
		// process the requests that were sent
		foreach (string fbid in fbids)
		{
			// find the friend
			SocialManager social = SocialManager.Instance;
			if (social == null)
			{
				break;
			}
			// Friends are looked up by the Facebook network id as an invariant string plus the
			// user id.
			Friend friend = social.GetFriendBySnIdAndUserId(((int)ZDKSNID.Facebook).ToStringInvariant(), fbid);
			if (friend == null)
			{
				break;
			}

			GiftRequestSentHandler(kGiftRequest, 1);
		}

		SVGameManager.RequestSaveUserBlob();

		// Try to track gifting requests but ignore all errors
		try
		{
			TrackSendGifts(fbids, kGiftRequest);
		}
		catch (Exception)
		{
		}

		DebugLog("SendRequests success");
		DebugLog("Facebook gift request sent to " + string.Join(",", fbids.ToArray()));
	}

	// Send gift requests to the server
	public void SendRequests(List<string> fbids, Action<bool, List<string>> callback)
	{
		// Request payload without a count; on the receiving side ParseRequest then defaults the
		// count to 1.
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("type", kGiftRequest);
		data.Add("source", kMobileSource);

		SocialManager social = SocialManager.Instance;
		ILocalizerToken nameToken = (social != null && !string.IsNullOrEmpty(social.PlayerName)) ?
			ZLoc.TN(social.PlayerName, "masc") : ZLoc.TN("Dialogs", "FriendsGiftRequest_NoName");

		WellezoMiSocial.SendRequestToFriendsWithSnuids(fbids, ZDKSNID.Facebook,
			ZLoc.T2("Dialogs", "FriendsGiftRequest_FB_Title"),
			ZLoc.T2("Dialogs", "FriendsGiftRequest_FB_Message", "playerName", nameToken),
			data,
			delegate (List<string> fbids_)
			{
				OnSentRequests(fbids_);

				if (callback != null)
				{
					callback(true, fbids_);
				}
			},
			delegate ()
			{
				DebugLog("SendRequests error");

				if (callback != null)
				{
					callback(false, null);
				}
			}
		);
	}

	/// <summary>
	/// Fisher–Yates shuffle in place: each slot from the end back to index 1 is swapped with a
	/// random index at or below it, so lists of 0 or 1 items are left unchanged.
	/// </summary>
	public static void Shuffle(List<Friend> list)
	{
		System.Random rng = new System.Random();

		int n = list.Count;
		while (n > 1)
		{
			n--;
			int k = rng.Next(n + 1);
			Friend value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}

	/* Friend Lists for Sending ***************************************************************************************/

	private void ChooseGiftRecipients()
	{
		// Does nothing until friend data has arrived, so a call made too early leaves the list as
		// it is.
		if (_waitingForFriends)
		{
			return;
		}

		ChooseGiftRecipients_Random();
	}

	private void ChooseGiftRecipients_Random()
	{
		// Cleared first, so any early return below leaves an empty list instead of the previous
		// day's list.
		_giftsToSend = new List<GiftToSend>(0);

		SocialManager social = SocialManager.Instance;
		if (social == null)
		{
			return;
		}

		List<Friend> appUserFriends = new List<Friend>(0);
		foreach (Friend friend in social.AppUserFriends.Values)
		{
			// Friends with no name or only whitespace are left out, matching the filter GetFriend
			// uses when looking recipients up again.
			if (friend.Name == null || friend.Name.Trim() == String.Empty)
			{
				continue;
			}

			appUserFriends.Add(friend);
		}

		List<Friend> nonAppUserFriends = new List<Friend>(0);
		foreach (Friend friend in social.NonAppUserFriends.Values)
		{
			if (friend.Name == null || friend.Name.Trim() == String.Empty)
			{
				continue;
			}

			nonAppUserFriends.Add(friend);
		}

		if (appUserFriends.Count == 0 && nonAppUserFriends.Count == 0)
		{
			return;
		}

		// Shuffling each group separately gives a random pick while keeping app users ahead of
		// non-app users.
		Shuffle(appUserFriends);
		Shuffle(nonAppUserFriends);

		// Only the first 4 shuffled app users are examined; a non-Facebook friend among them is
		// skipped without being replaced, so fewer than 4 may be added.
		int desiredGifts = 4;
		_giftsToSend = new List<GiftToSend>(0);

		// First try sending gifts to users of the app
		for (int i = 0; i < desiredGifts && i < appUserFriends.Count; i++)
		{
			if (appUserFriends[i].SnId != ((int)ZDKSNID.Facebook).ToStringInvariant())
				continue;
			_giftsToSend.Add(new GiftToSend(appUserFriends[i].UserId, false));
		}

		// Then fill the rest with gifts to non-users of the app
		for (int i = 0; i < MaxGiftsToSend && i < nonAppUserFriends.Count && _giftsToSend.Count < MaxGiftsToSend; i++)
		{
			// Fills up to MaxGiftsToSend in total from non-app friends, scanning only the first
			// MaxGiftsToSend of them. Example: a cap of 6 and 4 app picks leave room for 2 non-app
			// friends.
			if (nonAppUserFriends[i].SnId != ((int)ZDKSNID.Facebook).ToStringInvariant())
				continue;
			_giftsToSend.Add(new GiftToSend(nonAppUserFriends[i].UserId, false));
		}

		// The alert is raised only when gifting is unlocked, although the list is built either
		// way.
		if (IsUnlocked) {
			SVAlertManager.AddAlert(kGiftSendAlertId, string.Empty);
		}

		SVGameManager.RequestSaveUserBlob(); // save so we send to consistent list when data restores
	}

	#region Parsing

	/// <summary>
	/// Accepts either a ready dictionary or a JSON string. A string is deserialized and checked
	/// again recursively; anything else gives an empty dictionary.
	/// </summary>
	private static Dictionary<string, object> ParseDictionary(object input)
	{
		Dictionary<string, object> result = input as Dictionary<string, object>;
		if (result != null)
		{
			return result;
		}

		string jsonString = input as string;
		if (jsonString == null)
		{
			return new Dictionary<string, object>();
		}

		object deserialized = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(jsonString);
		return ParseDictionary(deserialized);
	}

	/// <summary>
	/// Null or empty ids count as duplicates, so callers drop requests that have no usable id.
	/// </summary>
	private bool IsDuplicateGift(string requestId, List<Gift> listOfGifts)
	{
		if (String.IsNullOrEmpty(requestId)) {
			return true;
		}

		foreach (Gift gift in listOfGifts)
		{
			if (gift.requestId == requestId)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the first gift in the list from that sender, or null for an empty sender id.
	/// </summary>
	private Gift IsRequestFromUserInList(string fromId, List<Gift> listOfRequests)
	{
		if (string.IsNullOrEmpty(fromId)) {
			return null;
		}

		foreach (Gift request in listOfRequests)
		{
			if (request.fromId == fromId)
			{
				return request;
			}
		}
		return null;
	}

	/// <summary>
	/// Two caps apply in turn: the total accepted today across all friends must be below
	/// MaxGiftsToAccept, then this friend's count must be below MaxGiftsAcceptablePerFriend.
	/// Example: total cap 10 with 10 accepted gives false; per-friend cap 2 with this friend at 2
	/// gives false.
	/// </summary>
	private bool CanAcceptGiftFromFriend(string fromId)
	{
		int totalGiftsAccepted = 0;
		foreach (KeyValuePair<string, int> pair in _numGiftsAcceptedPerFriend)
		{
			totalGiftsAccepted += pair.Value;
		}

		// don't accept any new gifts during this session if we have pressed 'accept all' and reached the cap
		if (totalGiftsAccepted >= MaxGiftsToAccept)
		{
			return false;
		}

		// if we have no friends that've gifted us today, we can accept the gift
		if (!_numGiftsAcceptedPerFriend.ContainsKey(fromId))
		{
			// A sender not yet in the dictionary has accepted nothing today.
			return true;
		}

		// if we've already accepted gifts from this friend, if it's below the limit we can accept this one, too
		if (_numGiftsAcceptedPerFriend[fromId] < MaxGiftsAcceptablePerFriend)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Adds an incoming gift to the accept list when it is new, no gift from that sender is already
	/// pending, and both caps allow it. Every path except an id already in the list queues the id
	/// for server deletion, so gifts over the cap or from a sender with one pending are consumed
	/// and lost.
	/// </summary>
	private void ProcessGift(Gift gift, List<string> requestsToDelete)
	{
		if (IsDuplicateGift(gift.requestId, _giftsToAccept)) {
			return;
		}

		// if i haven't already processed this request...
		if (!_processedRequestIds.Contains(gift.requestId))
		{
			// _processedRequestIds is not saved in the blob, so it only guards against repeats
			// during the current run.
			_processedRequestIds.Add(gift.requestId);

			DebugLog("ProcessGift, processing requestId: " + gift.requestId);

			// if we don't have a gift already waiting on this user...
			if (IsRequestFromUserInList(gift.fromId, _giftsToAccept) == null)
			{
				if (CanAcceptGiftFromFriend(gift.fromId))
				{
					_giftsToAccept.Add(gift);

					SVAlertManager.AddAlert(kGiftSendAlertId, string.Empty);

					// The 3x bonus applies at most once per sender, tracked through
					// receivedFirstTimeFriends. Example: a gift of count 1 becomes 3 and is marked
					// special.
					if (SendGiftsPanel3X.experimentIsActive && CanReceive3xFromFriend(gift.fromId)) 
					{
						// The gift was added to the list above by reference, so tripling here
						// changes the stored entry.
						gift.count *= 3;
						gift.isSpecialFirstTime = true;
						Claim3xReceiptFromFriend(gift.fromId);
					}

					DebugLog("ProcessGift, requestId: " + gift.requestId + " fromId: " + gift.fromId);
				}
				else
				{
					DebugLog("ProcessGift, skipping gift because I'm at daily limit. Use debug menu 'Clear daily gift accept friend caps'!");
				}
			}
		}
		else
		{
			DebugLog("ProcessGift, requestId has already been processed! requestId: " + gift.requestId);
		}

		// queue it to be deleted from the server
		requestsToDelete.Add(gift.requestId);
	}

	/// <summary>
	/// Keeps at most one request per sender: any earlier one from the same sender is removed first,
	/// whatever its age. When the list is full, the new request replaces the oldest only if it is
	/// newer. Example: cap 3 holding times 100, 200, 300; a new 250 replaces 100, while a new 50 is
	/// dropped.
	/// </summary>
	private void ProcessRequest(Gift giftRequest, List<string> requestsToDelete)
	{
		if (IsDuplicateGift(giftRequest.requestId, _giftRequests)) {
			return;
		}

		if (!_processedRequestIds.Contains(giftRequest.requestId))
		{
			_processedRequestIds.Add(giftRequest.requestId);

			DebugLog("ProcessRequest, processing requestId: " + giftRequest.requestId);

			Gift request = IsRequestFromUserInList(giftRequest.fromId, _giftRequests);
			if (request != null)
			{
				_giftRequests.Remove(request);
			}

			// if we're not full, we can add it
			if (_giftRequests.Count < MaxGiftRequests)
			{
				_giftRequests.Add(giftRequest);

				DebugLog("ProcessRequest, requestId: " + giftRequest.requestId + " fromId: " + giftRequest.fromId);
			}
			// if we're full, try swapping the oldest request with this one, if its newer
			else
			{
				// Relies on the earlier removal leaving the list at or over MaxGiftRequests, so an
				// oldest entry exists.
				Gift oldest = GetOldestRequest(_giftRequests);

				if (oldest != null && oldest.timestamp < giftRequest.timestamp)
				{
					_giftRequests.Remove(oldest);
					_giftRequests.Add(giftRequest);

					DebugLog("ProcessRequest (replace), requestId: " + giftRequest.requestId + " fromId: " + giftRequest.fromId);
				}
			}
		}
		else
		{
			DebugLog("ProcessRequest, requestId has already been processed! requestId: " + giftRequest.requestId);
		}

		// Raised for every request that is not a duplicate, including ones already processed or
		// dropped.
		SVAlertManager.AddAlert(kGiftSendAlertId, string.Empty);

		// queue it to be deleted from the server
		requestsToDelete.Add(giftRequest.requestId);
	}

	/// <summary>
	/// One polling pass. It returns when gifting is locked or the device is offline, then expires
	/// old gifts, checks for a day rollover, and fetches pending requests from the social layer.
	/// </summary>
	private void GetAppRequests()
	{
		if (!IsUnlocked)
		{
			return;
		}

		if (!NetStatus.IsOnline())
		{
			return;
		}

		// Expiry and the day rollover run before the fetch, so cap checks for new gifts use
		// today's counts.
		ExpireOldRequests();

		UpdateLastSessionStartTime();

		WellezoMiSocial.GetRequests(
			delegate (List<object> data, Action<string> consume)
			{
				if (data == null)
				{
					return;
				}

				bool foundValidData = false;

				List<string> requestsToDelete = new List<string>(0);

				foreach (object request in data)
				{
					// Requests missing required fields, or failing the source check, come back as
					// null and are skipped without being consumed.
					Gift gift = ParseRequest(request);
					if (gift == null)
					{
						continue;
					}

					// Three gift types go to the accept list and kGiftRequest goes to the request
					// list. Any other type, null included, is logged and left unconsumed on the
					// server.
					switch (gift.type)
					{
						case kGift:
						case kWelcomeGift:
						case kThankYouGift:
							ProcessGift(gift, requestsToDelete);
							foundValidData = true;
							break;
						case kGiftRequest:
							ProcessRequest(gift, requestsToDelete);
							foundValidData = true;
							break;
						default:
							DebugLog("Found bad gift type: '" + gift.type + "' while processing request " + Legacy.Wellezo.Zdk.ZMiniJSON.Json.Serialize(gift));
							continue;
					}
				}

				if (foundValidData)
				{
					// Newest requests first, using SortByTimestamps; the list is saved only when
					// something valid arrived.
					_giftRequests.Sort(SortByTimestamps);

					SVGameManager.RequestSaveUserBlob();
				}

				// Consumes each queued id through the provided callback after local state is
				// saved.
				foreach (string requestId in requestsToDelete)
				{
					consume(requestId);
					DebugLog("consuming, requestId: " + requestId);
				}
			});
	}

	/// <summary>
	/// Orders gifts by timestamp, newest first (a larger timestamp returns -1), with null entries
	/// placed last.
	/// </summary>
	int SortByTimestamps(Gift giftA, Gift giftB)
	{
		if (giftA == null)
		{
			return (giftB != null) ? 1 : 0;
		}

		if (giftB == null)
		{
			return -1;
		}

		if (giftA.timestamp == giftB.timestamp)
		{
			return 0;
		}

		if (giftA.timestamp > giftB.timestamp)
		{
			return -1;
		}

		return 1;
	}

	/// <summary>
	/// Returns the entry with the smallest timestamp, keeping the first one on ties; an empty list
	/// gives null.
	/// </summary>
	private Gift GetOldestRequest(List<Gift> requests)
	{
		Gift result = null;

		foreach (Gift request in requests)
		{
			if (result == null || request.timestamp < result.timestamp)
			{
				result = request;
			}
		}

		return result;
	}

	/// <summary>
	/// Reads a string at a dotted path. "from.id" takes request["from"] as a dictionary, then its
	/// "id". A missing or non-dictionary level, or a non-string leaf, returns false with field
	/// null.
	/// </summary>
	private bool ParseField(object request, string name, out string field)
	{
		IDictionary dict = request as IDictionary;
		string[] subFields = name.Split('.');

		for (int i = 0; dict != null && i < subFields.Length; i++)
		{
			string subField = subFields[i];

			if (i < subFields.Length - 1)
			{
				dict = (dict[subField]) as IDictionary;
			}
			else
			{
				field = dict[subField] as string;
				return (field != null);
			}
		}

		field = null;
		return false;
	}

	/// <summary>
	/// Builds a Gift from one raw request. id, from.id, created_time and data are all required.
	/// Type is read from the JSON inside data and may end up null.
	/// </summary>
	private Gift ParseRequest(object request)
	{
		string idString;
		string fromIdString;
		string timestampString;
		string dataString;

		if (!ParseField(request, "id", out idString) ||
			!ParseField(request, "from.id", out fromIdString) ||
			!ParseField(request, "created_time", out timestampString) ||
			!ParseField(request, "data", out dataString))
		{
			return null;
		}

		string type;
		object data = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(dataString);
		ParseField(data, "type", out type);

		// When the runtime switch is on, only requests whose payload source is exactly "mobile"
		// are accepted.
		if (SVZRuntime.GetOrDefault("GiftingSourceCheckEnabled", false))
		{
			string source;
			if (!ParseField(data, "source", out source) || source != kMobileSource)
			{
				return null;
			}
		}

		string countString;
		ParseField(data, "count", out countString);
		int count;
		// Leaves count at 0 when the text is missing or not a number, which the next step turns
		// into 1.
		int.TryParse(countString, out count);

		if (count <= 0)
			count = 1;

		// created_time is converted from Facebook's time text to the Unix seconds used for sorting
		// and expiry.
		long timestamp = SVTime.FromFacebookTime(timestampString);
		return new Gift(idString, timestamp, fromIdString, type, count);
	}

	/// <summary>
	/// Looks in app friends, then non-app friends, skipping nameless entries as recipient choice
	/// does. If neither has the id, it asks SocialManager to fetch the friend, passing the callback
	/// along.
	/// </summary>
	public Friend GetFriend(string fbid, Action<Friend, bool> callback = null)
	{
		SocialManager social = SocialManager.Instance;
		if (social != null)
		{
			foreach (Friend friend in social.AppUserFriends.Values)
			{
				if (friend.Name == null || friend.Name.Trim() == String.Empty)
				{
					continue;
				}

				if (friend.UserId == fbid)
				{
					return friend;
				}
			}

			foreach (Friend friend in social.NonAppUserFriends.Values)
			{
				if (friend.Name == null || friend.Name.Trim() == String.Empty)
				{
					continue;
				}

				if (friend.UserId == fbid)
				{
					return friend;
				}
			}
		}

		return SocialManager.Instance.FetchMissingFriend(fbid, callback);
	}

	public List<Gift> GetGiftsToAccept(bool updateTimestamps = false)
	{
		return GetRequestsToAccept(_giftsToAccept, updateTimestamps);
	}

	public List<Gift> GetGiftRequests(bool updateTimestamps = false)
	{
		return GetRequestsToAccept(_giftRequests, updateTimestamps);
	}

	/// <summary>
	/// Builds the list the UI shows: it leaves out gifts whose sender cannot be resolved right now,
	/// and attaches the Friend object to each gift kept. It returns empty while friend data is
	/// pending.
	/// </summary>
	private List<Gift> GetRequestsToAccept(List<Gift> requests, bool updateTimestamps)
	{
		List<Gift> result = new List<Gift>(0);

		SocialManager social = SocialManager.Instance;
		if (social == null || _waitingForFriends)
		{
			return result;
		}

		foreach (Gift gift in requests)
		{
			Friend requestingFriend = GetFriend(gift.fromId, null);
			if (requestingFriend == null)
			{
				continue;
			}

			gift.friend = requestingFriend;

			// if we haven't updated this gift's timestamp, do so so that we keep it through its expiration time
			// this is so we can see gifts for a whole day for example, instead them being auto accepted before we can view the gift collection
			if (updateTimestamps && !gift.hasViewed)
			{
				// Only the first view stamps the time, so later views do not push expiry back.
				gift.SetViewed();
			}

			result.Add(gift);
		}

		// Saves when timestamps may have changed, even if no gift was newly marked viewed.
		if (updateTimestamps)
		{
			SVGameManager.RequestSaveUserBlob();
		}

		return result;
	}

	public bool AnyGiftsToAccept()
	{
		return GetGiftsToAccept().Count > 0;
	}

	public bool AnyGiftRequests()
	{
		return GetGiftRequests().Count > 0;
	}

	/// <summary>
	/// Removes the gifts from the pending lists, increments each sender's accepted count for today,
	/// and tracks a per-type tally. It then sends a gift back to senders whose send-back request is
	/// outdated.
	/// </summary>
	public void AcceptGifts(List<Gift> gifts, string trackFamily)
	{
		DeleteRequests(gifts);

		// Track accepted gifts for analytics
		Dictionary<string, int> acceptedGifts = new Dictionary<string, int>();
		List<string> sendGiftBacks = new List<string>(0);
		foreach (Gift gift in gifts)
		{
			// track the number of gifts accepted per friend
			if (!_numGiftsAcceptedPerFriend.ContainsKey(gift.fromId))
			{
				_numGiftsAcceptedPerFriend[gift.fromId] = 0;
			}

			// These counts feed CanAcceptGiftFromFriend's caps until the next day rollover clears
			// them.
			_numGiftsAcceptedPerFriend[gift.fromId]++;

			if (acceptedGifts.ContainsKey(gift.type))
			{
				acceptedGifts[gift.type]++;
			}
			else
			{
				acceptedGifts.Add(gift.type, 1);
			}

			// This is the "Send Back" portion of "Send A Seed, Inspire An Entire Farm!" feature
			if (SocialManager.Instance.IsFriendRequestOutdated(gift.friend.ZID, SocialManager.RequestType.SendSpeedSeed))
			{
				// Reads gift.friend, which is set only when the gift came through
				// GetRequestsToAccept.
				sendGiftBacks.Add(gift.friend.UserId);
			}
		}

		// Tally format is type:count; repeated for each type, e.g. "gift:2;welcome_gift:1;".
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, int> kv in acceptedGifts)
		{
			sb.Append(kv.Key);
			sb.Append(":");
			sb.Append(kv.Value);
			sb.Append(";");
		}

		StatManager.Instance.TrackSocialGifting("gift_accept", trackFamily, sb.ToStringInvariant());

		// A send-back goes through the normal SendGifts path, so it also marks daily recipients
		// and tracks like any other send.
		if (sendGiftBacks.Count > 0)
		{
			SendGifts(sendGiftBacks, OnSendBackSuccess);
		}

		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// On success, shows a toast and adds a tracking entry for the send-back.
	/// </summary>
	private void OnSendBackSuccess(bool isSuccess, List<string> fbIds)
	{
		if (isSuccess)
		{
			ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "MFS_Toaster_SentGiftsBack"));
			TrackSendGifts(fbIds, kFeatureTime, "gift_back_sent");
		}
	}

	/// <summary>
	/// Removes gifts from both pending lists and saves. Passing either list itself clears it whole;
	/// any other list removes its items by reference. A null or empty list does nothing.
	/// </summary>
	public void DeleteRequests(List<Gift> gifts)
	{
		if (gifts == null || gifts.Count == 0)
		{
			return;
		}

		// speed up clear in special cases
		if (gifts == _giftsToAccept)
		{
			_giftsToAccept.Clear();
		}
		else if (gifts == _giftRequests)
		{
			_giftRequests.Clear();
		}
		else
		{
			foreach (Gift gift in gifts)
			{
				_giftsToAccept.Remove(gift);
				_giftRequests.Remove(gift);
			}
		}

		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Asks GetFriend about each pending sender and deletes the entry when the callback reports the
	/// friend could not be fetched.
	/// </summary>
	private void PurgeUnknownRequests()
	{
		foreach (Gift gift in _giftsToAccept)
		{
			// if we have no user for the gift, it is bad data, since we couldn't accept it anyways (the UI has no way to display it)
			GetFriend(gift.fromId, delegate (Friend missingFriend, bool success)
			{
				if (!success)
				{
					DeleteRequests(new List<Gift> { gift });
					DebugLog("PurgeUnknownRequests, deleting gift from: " + gift.fromId);
				}
			});
		}

		foreach (Gift request in _giftRequests)
		{
			// if we have no user for the request, it is bad data, since we couldn't accept it anyways (the UI has no way to display it)
			GetFriend(request.fromId, delegate (Friend missingFriend, bool success)
			{
				if (!success)
				{
					DeleteRequests(new List<Gift> { request });
					DebugLog("PurgeUnknownRequests, deleting request from: " + request.fromId);
				}
			});
		}
	}

	/// <summary>
	/// Only gifts to accept expire; gift requests are kept until replaced, answered or deleted.
	/// </summary>
	private void ExpireOldRequests()
	{
		List<Gift> toRemove = new List<Gift>(0);

		foreach (Gift gift in _giftsToAccept)
		{
			// The expiry setting is read once per gift; unviewed gifts never count as expired.
			if (gift.IsExpired(GiftExpirySeconds))
			{
				toRemove.Add(gift);
				DebugLog("ExpireOldRequests expiring gift requestId: " + gift.requestId + " fromId: " + gift.fromId);
			}
		}

		DeleteRequests(toRemove);
	}

	#endregion
}
