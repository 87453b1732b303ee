/*
 * Drives the in-world orderboard. It initializes from an inspector-set board id once entity chunks
 * have loaded. It then listens to static game events (order filled, cooldown ended, visit mode,
 * waypoint passed, delivery complete, league change) and turns each into property-change
 * notifications for the bound view. Filling an order grants its pending rewards at once and
 * records in a persistent flag whether the order was rushed. _orderAnimIsDelivered is set from
 * pending rewards on load and from the delivery event, and is cleared whenever rewards are
 * granted; Awake's subscriptions are removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class OrderboardPhysicalViewModel : OrderboardViewModel
{
	/// <summary>
	/// True while the delivery vehicle counts as arrived. Set from pending rewards on load and from
	/// HandleDeliveryComplete, and reset to false whenever rewards are granted.
	/// </summary>
	private bool _orderAnimIsDelivered = false;
	/// <summary>
	/// Board id passed to Initialize in OnLoadEntityComplete; this view model has no other source
	/// for its id.
	/// </summary>
	public string _autoOrderboardId;
	public Transform _rewardDooberLocation;
	public float _rewardDooberUIOffset;
	/// <summary>
	/// Seconds between granting rewards and the pending-reward notification in
	/// RewardPendingRewardsWithNotifyDelay.
	/// </summary>
	public float _rewardDelaySeconds= 0;
	public string _rewardTapSoundID;
	/// <summary>
	/// Waypoints that count for sound; HandleWaypointPassed ignores any waypoint not in this list,
	/// and a null list ignores all.
	/// </summary>
	public List<GameObject> _soundActivators;
	private GameObject _lastSoundWaypoint = null;
	/// <summary>
	/// Only a DeliveryComplete event whose target GameObject has exactly this name changes the
	/// delivered state.
	/// </summary>
	private string _vehicleName = "vehicle_speedboat";
	/// <summary>
	/// Inventory flag key shared by HandleOrderFilled, which writes 1 or 0, and HasRushedOrder,
	/// which reads it.
	/// </summary>
	private string _lastOrderRushedFlag = "Orderboard_LastOrderRushed";
	public event System.Action ModelsUpdated;
	private void RaiseModelsUpdated()
	{
		if (ModelsUpdated != null)
		{
			ModelsUpdated();
		}
	}


	/// <summary>
	/// Each string below is the exact name of a public property in this class, so renaming a
	/// property means renaming its string or its binding stops updating.
	/// </summary>
	private string VEHICLE_DELIVERED_PROPERTY = "didVehicleDeliver";
	private string PENDING_REWARD_PROPERTY = "HasPendingReward";
	private string DELIVERY_COOLDOWN_PROPERTY = "IsInDeliveryCooldown";
	private string IsVisitProperty = "IsVisit";
	private string LAST_SOUND_WAYPOINT_PROPERTY = "getLastSoundWaypointName";
	private string SHOULD_ALLOW_INTERACTION_PROPERTY  = "ShouldAllowInteraction";
	private string RUSHED_PROPERTY  = "HasRushedOrder";
	private string SPECIAL_BOAT_PROPERTY = "ShowSpecialBoat";

	public OrderboardPhysicalViewModel()
	{
	}

	public override void Awake()
	{
		AbstractOrderboard.OrderFilled += HandleOrderFilled;
		AbstractOrderboard.CooldownEnded += HandleCooldownEnded;
		SVGameManager.VisitModeChanged += OnVisitModeChanged;
		WaypointPathController.WaypointPassed += HandleWaypointPassed;
		WaypointPathController.DeliveryComplete += HandleDeliveryComplete;
		LeaderboardManager.OnLeaderboardLeagueChanged += HandleLeaderboardLeagueChanged;

		base.Awake();
	}

	public override void OnDestroy()
	{
		AbstractOrderboard.OrderFilled -= HandleOrderFilled;
		AbstractOrderboard.CooldownEnded -= HandleCooldownEnded;
		SVGameManager.VisitModeChanged -= OnVisitModeChanged;
		WaypointPathController.WaypointPassed -= HandleWaypointPassed;
		WaypointPathController.DeliveryComplete -= HandleDeliveryComplete;
		LeaderboardManager.OnLeaderboardLeagueChanged -= HandleLeaderboardLeagueChanged;

		base.OnDestroy();
	}

	public void Start()
	{
		// Initialization waits for entity chunks to load; the handler unsubscribes itself so it
		// runs only once. A board placed after the load initializes at once.
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnLoadEntityComplete;
		if (SVEntityChunkManager.AllEntitiesLoaded)
		{
			OnLoadEntityComplete();
		}
	}

	public void OnLoadEntityComplete()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnLoadEntityComplete;
		// Called with no parent and the inspector id; the base returns early if the id is null or
		// no board exists, leaving orderboard null.
		Initialize( null, _autoOrderboardId );

		List<ItemReward> rewards = OrderboardManager.Instance.GetPendingRewards(OrderboardId);
		// A board that still has ungranted rewards on load is shown as already delivered: two
		// pending rewards gives true, none or null gives false.
		_orderAnimIsDelivered = rewards != null && rewards.Count > 0;

		// Every bound state is pushed once here because initialization runs outside the normal
		// event flow.
		NotifyPropertyChanged(PENDING_REWARD_PROPERTY);
		NotifyPropertyChanged(DELIVERY_COOLDOWN_PROPERTY);
		NotifyPropertyChanged(VEHICLE_DELIVERED_PROPERTY);
		NotifyPropertyChanged(RUSHED_PROPERTY);
		NotifyPropertyChanged(SPECIAL_BOAT_PROPERTY);

		RaiseModelsUpdated();
	}

	private void HandleOrderFilled(string orderboardId, Order order, int index)
	{
		// These events are static and fire for every board, so each handler filters by its own id.
		if (orderboardId == OrderboardId)
		{
			if (order.IsRushed)
			{
				InventoryHelper.SetFlag(_lastOrderRushedFlag, 1);
			}
			else
			{
				InventoryHelper.SetFlag(_lastOrderRushedFlag, 0);
			}
			// Rewards are granted immediately on fill, which also clears _orderAnimIsDelivered.
			RewardPendingRewards();

			NotifyPropertyChanged(PENDING_REWARD_PROPERTY);
			NotifyPropertyChanged(DELIVERY_COOLDOWN_PROPERTY);
			NotifyPropertyChanged(RUSHED_PROPERTY);

			// Re-enables observing so ShouldAllowInteraction is polled during the cooldown that
			// filling starts; that getter turns observing off again once orders can be filled.
			observingEnabled = true;
		}
	}

	private void HandleCooldownEnded(string orderboardId)
	{
		if (orderboardId == OrderboardId)
		{
			NotifyPropertyChanged(DELIVERY_COOLDOWN_PROPERTY);
			NotifyPropertyChanged(SHOULD_ALLOW_INTERACTION_PROPERTY);
		}
	}

	private void OnVisitModeChanged(bool isVisit)
	{
		// Visit mode changes the result of most getters here, so every property is refreshed.
		NotifyAllPropertiesChanged();
	}

	protected override void OnOrdersUpdated(string orderboardId)
	{
		base.OnOrdersUpdated(orderboardId);

		// Fires ModelsUpdated only after the base has rebuilt the order models and announced them.
		RaiseModelsUpdated();
	}

	private void HandleWaypointPassed(GameObject waypoint, int index,GameObject target)
	{
		if ( _soundActivators != null && _soundActivators.Contains(waypoint) )
		{
			// Remembered so getLastSoundWaypointName can report which activator was passed last.
			_lastSoundWaypoint = waypoint;
			NotifyPropertyChanged( LAST_SOUND_WAYPOINT_PROPERTY );
		}
	}

	private void HandleDeliveryComplete(GameObject target, bool isComplete)
	{
		if ( target.name == _vehicleName )
		{
			// isComplete is stored as given, so a false event can reset a delivered vehicle.
			_orderAnimIsDelivered = isComplete;
			NotifyPropertyChanged(VEHICLE_DELIVERED_PROPERTY);
		}
	}
	private void HandleLeaderboardLeagueChanged()
	{
		NotifyPropertyChanged(SPECIAL_BOAT_PROPERTY);
	}

	protected override void ProcessOrderAtIndex(OrderModel model, Order orderToProcess, int index)
	{
		base.ProcessOrderAtIndex(model, orderToProcess, index);

		// After the base fills each model, pending-reward and delivery state are re-announced,
		// once per processed order.
		NotifyPropertyChanged(PENDING_REWARD_PROPERTY);
		NotifyPropertyChanged(VEHICLE_DELIVERED_PROPERTY);
	}

	private Vector3 DooberPosition
	{
		get
		{
			// Falls back to this object's own transform and keeps it in the field, so later reads
			// reuse it.
			if (_rewardDooberLocation == null)
			{
				_rewardDooberLocation = gameObject.transform;
			}
			return _rewardDooberLocation.position;
		}
	}


	public bool didVehicleDeliver
	{
		get
		{
			return _orderAnimIsDelivered;
		}
	}

	public bool HasPendingReward
	{
		get
		{
			List<ItemReward> rewards = OrderboardManager.Instance.GetPendingRewards(OrderboardId);
			// False in visit mode even when rewards are pending, so a visitor gets no reward
			// prompt.
			return ( rewards != null && rewards.Count > 0 && !SVGameManager.VisitMode );
		}
	}

	public bool IsInDeliveryCooldown
	{
		get
		{
			// Cooldown means the board refuses fills; a missing board or visit mode reports no
			// cooldown.
			bool inCooldownAndNotInVisitMode = orderboard != null && !orderboard.CanFillOrders() && !SVGameManager.VisitMode;
			return inCooldownAndNotInVisitMode;
		}
	}

	public bool IsVisit
	{
		get
		{
			return SVGameManager.VisitMode;
		}
	}

	public string getLastSoundWaypointName
	{
		get
		{
			return _lastSoundWaypoint != null ? _lastSoundWaypoint.name : string.Empty;
		}
	}

	//This is only used for determining if the player can press the ship button
	[Observe(ObserveFrequency.Frame)]
	public bool ShouldAllowInteraction
	{
		get
		{
			bool retVal = true;
			bool isInCoolDown = !orderboard.CanFillOrders();
			if (isInCoolDown)
			{
				long cooldownExpirationTime = orderboard.FillCooldownEndTimeSeconds;
				const int FRAME_BUFFER = 1;
				// With FRAME_BUFFER 1, a cooldown ending at 1000 allows interaction from time 999
				// on, one unit early.
				retVal = (SVTime.CurrentUnix() >= cooldownExpirationTime - FRAME_BUFFER);
			}
			else
			{
				// No cooldown: observing is switched off to stop per-frame polling until
				// HandleOrderFilled turns it back on.
				observingEnabled = false;
			}
			return retVal;
		}
	}

	public bool HasRushedOrder
	{
		get
		{
			return InventoryHelper.GetFlag(_lastOrderRushedFlag) == 1;
		}
	}

	public bool ShowSpecialBoat
	{
		get
		{
			// Uses the player's league normally and the visited neighbor's league in visit mode; a
			// neighbor with no league id leaves the result false.
			ProtoRealLeague playerCurrentLeague = null;
			if ( !SVGameManager.VisitMode )
			{
				playerCurrentLeague = LeaderboardManager.GetCurrentLeague() as ProtoRealLeague;
			}
			else
			{
				Friend f = NeighborVisitManager.NeighborFriend;
				if (f != null && !string.IsNullOrEmpty(f.WCLeagueId))
				{
					playerCurrentLeague = SVProtoDatabase.GetDataByTypeAndId<ProtoRealLeague>(f.WCLeagueId);
				}
			}

			if ( playerCurrentLeague != null )
			{
				// Only Diamond and Ruby leagues show the special boat.
				if ( playerCurrentLeague.leagueCategory == LeagueCategory.Diamond || playerCurrentLeague.leagueCategory == LeagueCategory.Ruby)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Grants every pending reward for this board at DooberPosition; shouldNotify false lets the
	/// caller delay the pending-reward notification.
	/// </summary>
	private void RewardPendingRewards(bool shouldNotify)
	{
		// Cleared before granting so the vehicle no longer shows as delivered once its rewards are
		// taken.
		_orderAnimIsDelivered = false;

		OrderboardManager.Instance.GrantPendingRewards(OrderboardId, DooberPosition, _rewardDooberUIOffset, _rewardTapSoundID);

		if (shouldNotify)
		{
			NotifyPropertyChanged(PENDING_REWARD_PROPERTY);
		}
	}

	public void RewardPendingRewards()
	{
		RewardPendingRewards(true);
	}

	public void RewardPendingRewardsWithNotifyDelay()
	{
		StartCoroutine(RewardPendingRewardsCoroutine(_rewardDelaySeconds));
	}

	private IEnumerator RewardPendingRewardsCoroutine(float delay)
	{
		// Grants at once but holds the HasPendingReward notification for delay seconds, so the
		// view keeps its old reward state for that time.
		RewardPendingRewards(false);

		yield return new WaitForSeconds(delay);

		NotifyPropertyChanged(PENDING_REWARD_PROPERTY);
	}

	/// <summary>
	/// Only records the new index; unlike the base it leaves IsSelected flags and
	/// SelectionChangedHandler untouched.
	/// </summary>
	public override void OnOrderSelected(string orderboardId, Order order, int index)
	{
		if (   orderboardId == _orderboardId
			&& index != _selectedOrderIndex
			&& index < _currentOrderModels.Count)
		{
			_selectedOrderIndex = index;
		}
	}
}
