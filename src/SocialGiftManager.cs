using System;
using System.Collections.Generic;
using MarketV2 = Legacy.Wellezo.Zdk.MarketV2;
using Legacy.Wellezo.Zdk.MarketV2Entity;
using Legacy.Wellezo.Zdk.MarketV2Model;
using UnityEngine;

/// <summary>
/// Gifts and gift requests between players, carried as social entities on the market: it fetches
/// those addressed to the player (at the start and every 9 seconds), sorts them by where they
/// show (inbox, sunshine tab, event), expires them, and remembers which were viewed and accepted
/// (kept in the player's blob). A gift sent is listed on the market for its recipient.
/// </summary>
public class SocialGiftManager : MonoBehaviour, IUserBlobCallbacks2
{
	public enum DestinationType
	{
		INBOX,
		SUNSHINE,
		EVENT
	}

	public enum RequestType
	{
		Gift,
		SendGift,
		RequestGift,
		SendInviteReward
	}

	private const string kFeatureTimeKey = "gifting";
	private const string kSunshineTag = "sunshine";
	private const string kExpirySetting = "GiftingExpirySeconds";
	private const long kDefaultExpirySeconds = 7 * 24 * 60 * 60;
	private const int kRequestEntityType = 1;
	private const string kAcceptedKey = "accepted";
	private const string kViewedKey = "viewed";

	public static SocialGiftManager Instance { get; private set; }

	public static event Action AllCachesRefreshed;

	private readonly List<MarketV2EntitySocial> _entities = new List<MarketV2EntitySocial>();
	private readonly HashSet<string> _accepted = new HashSet<string>();
	private readonly HashSet<string> _viewed = new HashSet<string>();

	public bool IsInitialized { get; private set; }

	public static long FeatureTime
	{
		get { return SVTime.CurrentUnixWithFeatureOffset(kFeatureTimeKey); }
	}

	/// <summary>While social gifting runs, gifts go through it instead of Facebook requests.</summary>
	public static bool ShouldReplaceFacebookGifting
	{
		get { return Instance != null && Instance.IsSocialGiftManagerActive(); }
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
		SVGameNotifications.PeriodicUpdate9Sec += RefreshSocialCaches;
		RefreshSocialCaches();
	}

	private void OnDestroy()
	{
		SVGameNotifications.PeriodicUpdate9Sec -= RefreshSocialCaches;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public bool IsSocialGiftManagerActive()
	{
		return IsInitialized;
	}

	/// <summary>Fetches the market items addressed to the player and rebuilds the gift lists.</summary>
	public void RefreshSocialCaches()
	{
		string me = SVGameManager.PlayerIDString;
		MarketV2.Fetch.PlayerMarketItems(new List<string> { me }, results =>
		{
			if (results != null && results.ResponseContainer != null && results.ResponseContainer.Data != null && results.ResponseContainer.Data.AllItems != null)
			{
				_entities.Clear();
				foreach (var model in results.ResponseContainer.Data.AllItems)
				{
					MarketV2EntitySocial entity = (model == null) ? null : model.GetEntity<MarketV2EntityBase>() as MarketV2EntitySocial;
					if (entity != null && entity.TargetPlayerId == me && !_accepted.Contains(model.MarketId))
					{
						_entities.Add(entity);
					}
				}
			}
			IsInitialized = true;
			if (AllCachesRefreshed != null)
			{
				AllCachesRefreshed();
			}
		});
	}

	/// <summary>Gifts (or, with requests, gift requests) that show at the destination and are still live.</summary>
	public IEnumerable<MarketV2EntitySocial> GetEntitiesForDestination(DestinationType destination, bool requests)
	{
		List<MarketV2EntitySocial> result = new List<MarketV2EntitySocial>();
		foreach (MarketV2EntitySocial entity in _entities)
		{
			bool isRequest = entity.EntityType.HasValue && entity.EntityType.Value == kRequestEntityType;
			if (isRequest == requests && GetDestinationForEntity(entity) == destination && EntityPassesGiftLimits(entity))
			{
				result.Add(entity);
			}
		}
		return result;
	}

	public int GetEntityCountForDestination(DestinationType destination, bool requests)
	{
		return new List<MarketV2EntitySocial>(GetEntitiesForDestination(destination, requests)).Count;
	}

	/// <summary>
	/// The current themed event's gift item shows with the event, a sunshine-tagged gift in the
	/// sunshine tab, everything else in the inbox.
	/// </summary>
	public DestinationType GetDestinationForEntity(MarketV2EntitySocial entity)
	{
		string eventGiftItemId = ThemedContentManager.GetSocialGiftItemId();
		if (eventGiftItemId != null && entity.ItemId == eventGiftItemId)
		{
			return DestinationType.EVENT;
		}
		if (entity.HasTag(kSunshineTag))
		{
			return DestinationType.SUNSHINE;
		}
		return DestinationType.INBOX;
	}

	/// <summary>A gift needs an item to have a place to show.</summary>
	public bool EntityHasValidDestination(MarketV2EntitySocial entity)
	{
		return !string.IsNullOrEmpty(entity.ItemId);
	}

	public bool EntityPassesGiftLimits(MarketV2EntitySocial entity)
	{
		return !IsEntityExpiredForReceiver(entity) && (entity.ParentItem == null || !_accepted.Contains(entity.ParentItem.MarketId));
	}

	public long GetEntityExpirationForReceiver(MarketV2EntitySocial entity)
	{
		return entity.CreationTime + SVProtoDatabase.GetSettingOrDefault(kExpirySetting, kDefaultExpirySeconds);
	}

	public bool IsEntityExpiredForReceiver(MarketV2EntitySocial entity)
	{
		return FeatureTime >= GetEntityExpirationForReceiver(entity);
	}

	public void MarkMarketItemViewed(MarketV2EntitySocial entity)
	{
		if (entity.ParentItem != null && _viewed.Add(entity.ParentItem.MarketId))
		{
			SVGameManager.RequestSaveUserBlob();
		}
	}

	public void MarkEntityAccepted(MarketV2EntitySocial entity)
	{
		if (entity.ParentItem != null)
		{
			_accepted.Add(entity.ParentItem.MarketId);
		}
		_entities.Remove(entity);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>The player's own item is taken off the lists at once.</summary>
	public void OwnerForceCloseRemotely(MarketV2EntitySocial entity, Action<MarketV2EntitySocial> callback)
	{
		_entities.Remove(entity);
		if (callback != null)
		{
			callback(entity);
		}
	}

	/// <summary>
	/// Lists the gift (or request) on the market for the player: an item owned by the sender
	/// whose entity names the recipient, tagged "dest_" with the recipient's id (and "sunshine"
	/// for the sunshine tab). The callback hears whether the market took it.
	/// </summary>
	public void SendSocialEntityToPlayerId(string playerId, string itemId, int amount, RequestType requestType, DestinationType destination, Action<bool> callback = null, bool isEvergreen = false, List<string> tags = null)
	{
		List<string> entityTags = new List<string> { "dest_" + playerId };
		if (destination == DestinationType.SUNSHINE)
		{
			entityTags.Add(kSunshineTag);
		}
		if (tags != null)
		{
			entityTags.AddRange(tags);
		}
		string me = SVGameManager.PlayerIDString;
		MarketV2EntitySocial entity = requestType == RequestType.SendInviteReward
			? new MarketV2EntityInviteReward(me, playerId, itemId, amount, entityTags)
			: new MarketV2EntitySocial(me, playerId, itemId, amount, entityTags, requestType == RequestType.RequestGift ? kRequestEntityType : 0);
		MarketDataModel item = new MarketDataModel { OwnerId = me, StartTime = FeatureTime };
		item.SetEntity(entity);
		MarketV2.Item.Create(item, results =>
		{
			if (callback != null)
			{
				callback(results.Result == ErrorCode.SUCCESS);
			}
		});
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveList accepted = new BlobSaveList();
		foreach (string id in _accepted)
		{
			accepted.Add(id);
		}
		BlobSaveList viewed = new BlobSaveList();
		foreach (string id in _viewed)
		{
			viewed.Add(id);
		}
		return new BlobSaveDictionary()
		{
			{ kAcceptedKey, accepted },
			{ kViewedKey, viewed },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_accepted.Clear();
		_viewed.Clear();
		List<string> accepted = membersAndValues.GetList<string>(kAcceptedKey);
		if (accepted != null)
		{
			_accepted.UnionWith(accepted);
		}
		List<string> viewed = membersAndValues.GetList<string>(kViewedKey);
		if (viewed != null)
		{
			_viewed.UnionWith(viewed);
		}
	}
}
