/*
 * Keeps an in-memory cache of the current alliance's market trades, filled by fetching that
 * alliance's market items from the server and indexed both by entity type and by market id.
 * Fetches are started by alliance events, authentication, resuming the app, a timer that starts
 * once the game loads, and newly created items. Each successful refresh reconciles the cache with
 * the response, raises NewTrade for newly seen active trades, then checks that the followed guild
 * matches the current alliance and raises Refreshed. IsRefreshing allows only one fetch at a time.
 */
using Legacy.Wellezo.Zdk;
using MarketV2 = Legacy.Wellezo.Zdk.MarketV2;
using Legacy.Wellezo.Zdk.MarketV2Entity;
using Legacy.Wellezo.Zdk.MarketV2Model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllianceMarketV2Manager : MonoBehaviour {

	/// <summary>
	/// Sized in Awake from the number of enum names, so indexing by (int)type relies on every enum
	/// value being below that count; CacheEntity creates each slot's dictionary the first time it
	/// stores that type.
	/// </summary>
	private Dictionary<string, MarketV2EntityBase>[] _itemsByEntityType; // This array will contain null values! Referenced by index {MarketV2EntityType.TIER_1_TRADE_TYPE,...}.
	/// <summary>
	/// Holds every cached entity across all types; RemoveCachedEntity uses it to find an entity's
	/// type slot, and Refresh uses its keys to spot trades the server stopped returning.
	/// </summary>
	private Dictionary<string, MarketV2EntityBase> _allItems;

	public bool Initialized { get; private set; }
	public bool IsRefreshing { get; private set; }
	public static AllianceMarketV2Manager Instance { get; private set; }
	public static event Action Refreshed;

	private void RaiseRefreshed()
	{
		if (Refreshed != null)
		{
			Refreshed();
		}
	}

	public static event Action<MarketV2EntityType, MarketV2EntityBase> NewTrade;

	private void RaiseNewTrade(MarketV2EntityType type, MarketV2EntityBase entity)
	{
		if (NewTrade != null)
		{
			NewTrade(type, entity);
		}
	}

	/// <summary>
	/// Guild id the server is currently following for us, or null; only the FollowGuild and
	/// UnfollowGuild callbacks change it.
	/// </summary>
	private string _followingGuildId;
	/// <summary>
	/// Set while a follow or unfollow chain from VerifyFollow is in flight, so overlapping calls
	/// return at once.
	/// </summary>
	private bool _isVerifyingFollow;
	/// <summary>
	/// Unix seconds of the last successful refresh; zero means none yet, which RefreshIfStale
	/// treats as stale.
	/// </summary>
	private long _lastRefreshTime;
	/// <summary>
	/// Cleared at the start of each timer period, so NonPrioritizedRefresh fetches only until one
	/// refresh succeeds in that period.
	/// </summary>
	private bool _hasRefreshed;

	// Instantiation

	private void Awake()
	{
		// Whichever instance wakes last becomes Instance.
		Instance = this;
		SVEngineNotifications.Authenticate += SVEngineNotifications_Authenticate;
		AllianceManager.AllianceInitialized += AllianceManager_AllianceInitialized;
		AllianceManager.CurrentAllianceChanged += AllianceManagerOnCurrentAllianceChanged;
		AllianceManager.AllianceJoin += AllianceManager_AllianceJoin;
		AllianceManager.AllianceQuit += AllianceManager_AllianceQuit;
		MarketV2Manager.OnZoomCreatedItem += MarketV2Manager_OnZoomCreatedItem;
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
		var numEntityTypes = Enum.GetNames(typeof(MarketV2EntityType)).Length;
		_itemsByEntityType = new Dictionary<string, MarketV2EntityBase>[numEntityTypes];
		_allItems = new Dictionary<string, MarketV2EntityBase>();
	}

	private void OnDestroy()
	{
		// Only clears the static reference if it still points here, so a newer instance keeps its
		// registration.
		if (Instance == this)
		{
			Instance = null;
		}
		SVEngineNotifications.Authenticate -= SVEngineNotifications_Authenticate;
		AllianceManager.AllianceInitialized -= AllianceManager_AllianceInitialized;
		AllianceManager.CurrentAllianceChanged -= AllianceManagerOnCurrentAllianceChanged;
		AllianceManager.AllianceJoin -= AllianceManager_AllianceJoin;
		AllianceManager.AllianceQuit -= AllianceManager_AllianceQuit;
		MarketV2Manager.OnZoomCreatedItem -= MarketV2Manager_OnZoomCreatedItem;
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
	}
		
	private void OnApplicationPause(bool pause)
	{
		if (pause == false)
		{
			// Refresh itself drops the call when trading is unavailable or a fetch is already
			// running.
			Refresh();
		}
	}

	/// <summary>
	/// The same as manually calling NonPrioritizedRefresh using a timer.
	/// </summary>
	private IEnumerator PeriodicRefreshCoroutine()
	{
		// Settings value retrieved via config value store "FetchAllianceTradesInterval".
		var waitSeconds = SVProtoDatabase.GetSettingOrDefault("FetchAllianceTradesInterval", 5 * 60); // 5 minutes

		// Loops for the component's lifetime. Example with the default 300 seconds: a refresh that
		// succeeds at 120 s sets _hasRefreshed, so the timed call at 300 s does nothing.
		while (true)
		{
			_hasRefreshed = false;
			yield return new WaitForSeconds(waitSeconds);
			NonPrioritizedRefresh();
		}
	}

	// Service

	public static bool IsAllianceTradingAvailable()
	{
		return IsServiceAvailable() && AllianceManager.InAlliance;
	}

	public static bool IsServiceAvailable()
	{
		return NetStatus.IsOnline() &&
		       DapiClientV2.Singleton != null &&
		       DapiClientV2.Singleton.CurrentSessionObject != null &&
		       AllianceManager.InAlliance;
	}

	// Cached Entities

	/// <summary>
	/// !!WARNING!!!
	/// 
	/// DO NOT CALL ManipulatableEntityHelpers.AddManipulatableEntityComponents ON THESE ENTITIES.
	/// 
	/// All of the LoadJson functions will cause duplicate ids and other potentially undesireable
	/// consequences. Use the 'GetCloneEntity' methods on all MarketV2Entity subclasses instead.
	/// These methods will produce legal clone entities that the ManipulatableEntityHelpers can
	/// work with.
	/// </summary>
	public IEnumerable<MarketV2EntityBase> GetEntities(MarketV2EntityType type)
	{
		var dict = _itemsByEntityType[(int)type];
		// Returns null, not an empty sequence, when no entity of this type has been cached; the
		// result is the live values view.
		return dict == null ? null : dict.Values;
	}

	/// <summary>
	/// This method is the same as the one above, only it provides the typecasting so Tier1Trades are cast to Tier1TradeEntity.
	/// 
	/// !!WARNING!!!
	/// 
	/// DO NOT CALL ManipulatableEntityHelpers.AddManipulatableEntityComponents ON THESE ENTITIES.
	/// 
	/// All of the LoadJson functions will cause duplicate ids and other potentially undesireable
	/// consequences. Use the 'GetCloneEntity' methods on all MarketV2Entity subclasses instead.
	/// These methods will produce legal clone entities that the ManipulatableEntityHelpers can
	/// work with.
	/// </summary>
	public IEnumerable<T> GetEntities<T>(MarketV2EntityType type) where T : MarketV2EntityBase
	{
		var entityType = MarketV2EntityBase.GetTypeFromEntityType(type);
		// As an iterator method, this check and its exception run only when enumeration begins,
		// not at the call.
		if (!typeof (T).IsAssignableFrom(entityType))
		{
			throw new ArgumentException("Cannot get type " + typeof (T).Name + " from type " + entityType.Name);
		}

		var dict = _itemsByEntityType[(int)type];
		if (dict == null)
		{
			yield break;
		}

		// Adding or removing cache entries while a caller is enumerating makes the dictionary
		// enumerator throw; enumeration ends at the first entity that is not a T.
		foreach (var entity in dict.Values)
		{
			if (!(entity is T))
			{
				break;
			}
			yield return entity as T;
		}
	}
		
	/// <summary>
	/// !!WARNING!!!
	/// 
	/// DO NOT CALL ManipulatableEntityHelpers.AddManipulatableEntityComponents ON THESE ENTITIES.
	/// 
	/// All of the LoadJson functions will cause duplicate ids and other potentially undesireable
	/// consequences. Use the 'GetCloneEntity' methods on all MarketV2Entity subclasses instead.
	/// These methods will produce legal clone entities that the ManipulatableEntityHelpers can
	/// work with.
	/// </summary>
	public T GetEntity<T>(MarketV2EntityType type, string id) where T : MarketV2EntityBase
	{
		var entityType = MarketV2EntityBase.GetTypeFromEntityType(type);
		if (!typeof (T).IsAssignableFrom(entityType))
		{
			throw new ArgumentException("Cannot get type " + typeof (T).Name + " from type " + entityType.Name);
		}

		var dict = _itemsByEntityType[(int)type];
		// An entity that cannot be cast to T comes back as null.
		return dict == null ? null : dict.GetOrDefault(id, (MarketV2EntityBase)null) as T;
	}

	// Refreshing Cached Entities

	public void Refresh(Action<bool> callback = null)
	{
		// Reports false without fetching; a caller arriving during a running fetch is not attached
		// to it.
		if (!IsAllianceTradingAvailable() || IsRefreshing)
		{
			if (callback != null)
			{
				callback(false);
			}
			return;
		}

		IsRefreshing = true;
		// Captured so a response for an alliance we have since left or switched away from can be
		// recognised and discarded.
		var requestedAllianceId = AllianceManager.CurrentAlliance.Id;
		MarketV2.Fetch.PlayerMarketItems(
			new List<string> { requestedAllianceId },
			results =>
			{
				IsRefreshing = false;

				// Stale response: the caller gets false and a new fetch starts, which the
				// availability check drops if we are no longer in an alliance.
				if (!AllianceManager.InAlliance || AllianceManager.CurrentAlliance.Id != requestedAllianceId)
				{
					if (callback != null)
					{
						callback(false);
					}
					Refresh();
					return;
				}

				// An incomplete response leaves the cache, _hasRefreshed and Initialized
				// untouched.
				if (results == null || results.ResponseContainer == null || results.ResponseContainer.Data == null || results.ResponseContainer.Data.AllItems == null)
				{
					if (callback != null)
					{
						callback(false);
					}
					return;
				}

				// Start with every cached id and strike out each one returned; the rest are
				// evicted. Example: cache {a,b,c} and response {b,c,d} removes a and adds d.
				var itemsToRemove = new HashSet<string>(_allItems.Keys);
				foreach (var model in results.ResponseContainer.Data.AllItems)
				{
					if (model == null)
					{
						continue;
					}

					// Struck before the entity check, so an item whose model gives no entity keeps
					// its previously cached entity.
					itemsToRemove.Remove(model.MarketId);

					var entity = model.GetEntity<MarketV2EntityBase>();
					if (entity == null)
					{
						continue;
					}

					CacheEntity(entity, model);
				}

				foreach (var id in itemsToRemove)
				{
					RemoveCachedEntity(id);
				}

				// The caller's callback runs before follow verification, Initialized and the
				// Refreshed event.
				_hasRefreshed = true;
				_lastRefreshTime = SVTime.CurrentUnix();
				if (callback != null)
				{
					callback(true);
				}

				VerifyFollow();

				Initialized = true;

				RaiseRefreshed();
			});
	}

	public void RefreshIfStale(int staleSeconds, Action<bool> callback = null)
	{
		// Example: last refresh at 1000, now 1060, staleSeconds 60 gives 60 >= 60, so it
		// refetches; otherwise the callback gets true at once with the cached data.
		if (_lastRefreshTime <= 0 || (SVTime.CurrentUnix() - _lastRefreshTime >= staleSeconds))
		{
			Refresh(callback);
		}
		else
		{
			if (callback != null)
			{
				callback(true);
			}
		}
	}

	/// <summary>
	/// Only refreshes if hasn't refreshed before this session.
	/// </summary>
	private void NonPrioritizedRefresh()
	{
		// The timer, authentication and created-item paths come through here, so they skip
		// fetching once a refresh has succeeded since the timer last reset the flag.
		if (!_hasRefreshed)
		{
			Refresh();
		}
	}
	
	private void CacheEntity(MarketV2EntityBase entity, MarketDataModel model)
	{
		if (entity == null || model == null)
		{
			return;
		}

		// The slot is chosen from the model's type, while RemoveCachedEntity uses
		// entity.EntityType.
		var type = model.GetEntityType();

		if (_itemsByEntityType[(int) type] == null) // Lazily instantiate dict to prevent unnecessary allocations
		{
			_itemsByEntityType[(int) type] = new Dictionary<string, MarketV2EntityBase>();
		}

		MarketV2EntityBase cached;
		// A known id is updated in place by a save/load round trip, so callers holding the cached
		// object see new data; the parent item's state is copied separately. Updates never raise
		// NewTrade.
		if (_itemsByEntityType[(int) type].TryGetValue(model.MarketId, out cached) && cached != null)
		{
			cached.LoadJson(entity.SaveJson());
			cached.ParentItem.State = entity.ParentItem.State;
		}
		else
		{
			_itemsByEntityType[(int) type][model.MarketId] = entity;
			_allItems[model.MarketId] = entity;

			// Only a newly seen id in the ACTIVE state raises NewTrade.
			if (model.State.Value == MarketV2ItemState.ACTIVE)
			{
				// Is a new entity
				RaiseNewTrade(type, entity);
			}
		}
	}

	private void RemoveCachedEntity(string id, MarketV2EntityBase entity = null)
	{
		if (id == null)
		{
			return;
		}

		if (entity == null)
		{
			// With no entity given, its type comes from _allItems; a null entry there is simply
			// dropped, since its type slot is unknown.
			if (!_allItems.TryGetValue(id, out entity))
			{
				return;
			}

			if (entity == null)
			{
				_allItems.Remove(id);
				return;
			}
		}

		var type = entity.EntityType;

		if (_itemsByEntityType[(int)type] != null)
		{
			_itemsByEntityType[(int)type].Remove(id);
		}

		_allItems.Remove(id);
	}

	private void ClearTrades()
	{
		// Empties each slot but keeps the dictionaries allocated for reuse.
		for (var i = 0; i < _itemsByEntityType.Length; ++i)
		{
			if (_itemsByEntityType[i] != null)
			{
				_itemsByEntityType[i].Clear();
			}
		}
		_allItems.Clear();
	}

	// Following Implmentation

	private void VerifyFollow()
	{
		if (_isVerifyingFollow)
		{
			return;
		}
		_isVerifyingFollow = true;

		// Cases: following while out of any alliance leads to an unfollow; following another
		// alliance leads to an unfollow and then a follow of the current one; not following while
		// in an alliance leads to a follow. In every other case nothing is needed. Each path
		// clears _isVerifyingFollow when its last callback finishes.
		if (_followingGuildId != null)
		{
			if (!AllianceManager.InAlliance)
			{
				UnfollowGuild(ResetVerifying);
				return;
			}

			if (AllianceManager.CurrentAlliance.Id != _followingGuildId)
			{
				UnfollowGuild(delegate(bool success)
				{
					if (success)
					{
						FollowGuild(ResetVerifying);
					}
					else
					{
						// The old follow stays recorded, so the next VerifyFollow tries again.
						_isVerifyingFollow = false;
					}
				});

				return;
			}
		}
		else if (AllianceManager.InAlliance)
		{
			FollowGuild(ResetVerifying);
			return;
		}

		_isVerifyingFollow = false;
	}

	private void ResetVerifying(bool success)
	{
		_isVerifyingFollow = false;
	}

	private void FollowGuild(Action<bool> callback = null)
	{
		// Refuses while any guild is followed, so switching must unfollow first, as VerifyFollow
		// does.
		if (_followingGuildId != null || !IsAllianceTradingAvailable())
		{
			if (callback != null)
			{
				callback(false);
			}
			return;
		}

		// Captured before the request so the id recorded on success is the one actually followed.
		var newTargetGuildId = AllianceManager.CurrentAlliance.Id;

		MarketV2Manager.FollowPlayer(
			newTargetGuildId,
			delegate(bool success)
			{
				if (success)
				{
					_followingGuildId = newTargetGuildId;
				}
				else
				{
					_followingGuildId = null;
				}

				if (callback != null)
				{
					callback(success);
				}
			});
	}
		
	private void UnfollowGuild(Action<bool> callback = null)
	{
		if (_followingGuildId == null || !IsServiceAvailable())
		{
			if (callback != null)
			{
				callback(false);
			}
			return;
		}

		MarketV2Manager.UnfollowPlayer(
			_followingGuildId,
			delegate(bool success) 
			{
				// On failure _followingGuildId stays set.
				if (success)
				{
					_followingGuildId = null;
				}

				if (callback != null)
				{
					callback(success);
				}
			});
	}

	// Event Handling

	private void SVEngineNotifications_Authenticate(WellezoUsersession session, bool autoFlag)
	{
		NonPrioritizedRefresh();
	}

	private void OnGameDidLoad()
	{
		// Unsubscribes itself so the periodic coroutine is started only once.
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		StartCoroutine(PeriodicRefreshCoroutine());
	}

	private void AllianceManager_AllianceInitialized()
	{
		VerifyFollow();
		Refresh();
	}

	private void AllianceManagerOnCurrentAllianceChanged()
	{
		Initialized = false;
		// The cached trades belong to the previous alliance; Initialized stays false until the new
		// fetch succeeds.
		ClearTrades();
		VerifyFollow();
		Refresh();
	}

	private void AllianceManager_AllianceJoin(string allianceId, bool isOwner)
	{
		Initialized = false;
		VerifyFollow();
		ClearTrades();
		Refresh();
	}

	private void AllianceManager_AllianceQuit(string allianceId)
	{
		Initialized = false;
		VerifyFollow();
		ClearTrades();
		// No fetch after quitting; Refreshed tells listeners the cache is now empty.
		RaiseRefreshed();
	}

	private void MarketV2Manager_OnZoomCreatedItem(MarketV2EntityType type, MarketDataModel model)
	{
		VerifyFollow();
		// A new item owned by the current alliance is cached at once and may raise NewTrade, ahead
		// of the usual non-prioritized refresh.
		if (AllianceManager.InAlliance && model.OwnerId == AllianceManager.CurrentAlliance.Id)
		{
			var entity = model.GetEntity<MarketV2EntityBase>();
			if (entity != null)
			{
				CacheEntity(entity, model);
			}
		}
		NonPrioritizedRefresh();
	}
}
