/*
 * Shows badges above a wholesaler building: a request pick while visiting a neighbor whose help
 * request should be badged, and a ready indicator that follows the building when its timed
 * orderboard has a completable order outside visit mode. Start resolves the orderboard and
 * subscribes to static game events, and OnDestroy removes each of those handlers. Help and
 * visit-mode events drive UpdateBadging, while resource and order events drive
 * CheckSpawnReadyPick. At most one ready indicator exists at a time, held in _readyPick.
 */
using UnityEngine;

[RequireComponent(typeof(WholesalerPhysicalViewModel))]
public class WholesalerPickSpawner : MonoBehaviour {
	public float _pickOffset;
	public string _pickImage = "megaphone_icon.psd";
	private SVGuitarPick _requestPick;
	public SVUIFollowTarget _readyPickPrefab;
	private SVUIFollowTarget _readyPick;
	private WholesalerPhysicalViewModel _wholesalerModel;
	private TimedOrderboard _orderboard;

	// Use this for initialization
	void Start() {
		// Created once and kept for the component's life; UpdateBadging only toggles its
		// visibility.
		_requestPick = SVGuitarPickManager.Instance.SpawnPick(transform, _pickOffset, _pickImage);
		_requestPick.HidePick = true;
		_requestPick.SetStayOnScreen(true);
		_requestPick.ForceHidePick = false;
		_wholesalerModel = GetComponent<WholesalerPhysicalViewModel>();
		if (null != _wholesalerModel) {
			// Null if the lookup finds nothing or returns another board type. CheckSpawnReadyPick
			// retries the lookup, and the OrderboardsLoaded subscription below gives it that
			// chance.
			_orderboard = OrderboardManager.Instance.GetOrderboard(_wholesalerModel._autoOrderboardId) as TimedOrderboard;

			if (_orderboard != null) {
				CheckSpawnReadyPick();
			}
		}

		// These static events hold a reference to this component, so every subscription must be
		// removed in OnDestroy, or the handlers would keep firing on a destroyed object.
		SocialHelpManager.HelpRequestsChanged += SocialHelpManager_HelpRequestsChanged;
		SVGameManager.VisitModeChanged += SVGameManager_VisitModeChanged;
		SVEngineNotifications.ResourceChanged += SVEngineNotifications_ResourceChanged;
		OrderboardManager.OrderboardsLoaded += CheckSpawnReadyPick;
		// Several events share one handler that ignores the orderboard id, so a change on any
		// board rechecks this one.
		TimedOrderboard.OrderDismissedOrCollected += TimedOrderboard_OrderDismissedOrCollected;
		TimedOrderboard.OrdersExpired += TimedOrderboard_OrderDismissedOrCollected;
		TimedOrderboard.OrderSeen += TimedOrderboard_OrderDismissedOrCollected;
		AbstractOrderboard.OrderFilled += TimedOrderboard_OrderFilled;
		AbstractOrderboard.CooldownEnded += TimedOrderboard_OrderDismissedOrCollected;

	}

	void OnDestroy() {
		SocialHelpManager.HelpRequestsChanged -= SocialHelpManager_HelpRequestsChanged;
		SVGameManager.VisitModeChanged -= SVGameManager_VisitModeChanged;
		SVEngineNotifications.ResourceChanged -= SVEngineNotifications_ResourceChanged;
		OrderboardManager.OrderboardsLoaded -= CheckSpawnReadyPick;
		TimedOrderboard.OrderDismissedOrCollected -= TimedOrderboard_OrderDismissedOrCollected;
		TimedOrderboard.OrdersExpired -= TimedOrderboard_OrderDismissedOrCollected;
		TimedOrderboard.OrderSeen -= TimedOrderboard_OrderDismissedOrCollected;
		AbstractOrderboard.OrderFilled -= TimedOrderboard_OrderFilled;
		AbstractOrderboard.CooldownEnded -= TimedOrderboard_OrderDismissedOrCollected;
	}

	private void SocialHelpManager_HelpRequestsChanged (string obj)
	{
		UpdateBadging();
	}

	void SVGameManager_VisitModeChanged(bool visitMode)
	{
		UpdateBadging();
	}

	private void UpdateBadging()
	{
		if (SVGameManager.VisitMode && SocialHelpManager.Instance.IsFeatureAvailable()) {
			bool remotelyComplete = false;
			// When badging is not wanted for this neighbor, both picks are left as they are.
			if (SocialHelpManager.Instance.ShouldShowBadgingForPlayer(NeighborVisitManager.NeighborFriend, out remotelyComplete)) {
				if (remotelyComplete) {
					// The next CheckSpawnReadyPick call removes a pick spawned here, because that
					// method destroys the pick whenever visit mode is on.
					SpawnReadyPick(_readyPickPrefab);
					_requestPick.HidePick = true;
				} else {
					_requestPick.HidePick = false;
					_requestPick.gameObject.SetActive(true);
				}
			}
		}
		else {
			_requestPick.HidePick = true;
		}
	}

	private void SVEngineNotifications_ResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// Only items that appear in one of this board's orders trigger a recheck; updateHud is
		// ignored.
		if (_orderboard != null && _orderboard.HasOrderWithItem(itemName)) {
			CheckSpawnReadyPick();
		}
	}

	private void TimedOrderboard_OrderDismissedOrCollected(string orderboardId) 
	{
		CheckSpawnReadyPick();
	}

	private void TimedOrderboard_OrderFilled(string orderboardId, Order order, int index) 
	{
		CheckSpawnReadyPick();
	}

	void CheckSpawnReadyPick()
	{
		if (_orderboard == null && null != _wholesalerModel) {
			_orderboard = OrderboardManager.Instance.GetOrderboard(_wholesalerModel._autoOrderboardId) as TimedOrderboard;
		}
		// Spawns only while not visiting. Each qualifying event destroys and recreates the
		// indicator rather than reusing it.
		if (_orderboard != null && _orderboard.IsActive && _orderboard.HasCompletableOrder() && !SVGameManager.VisitMode) {
			SpawnReadyPick(_readyPickPrefab);
		} else {
			DestroyReadyPick();
		}
	}

	private SVUIFollowTarget SpawnReadyPick( SVUIFollowTarget prefab ) 
	{
		DestroyReadyPick();

		_readyPick = (SVUIFollowTarget)Instantiate(prefab);
		if (_readyPick != null) {
			_readyPick.Target = gameObject.transform;
			_readyPick.UIOffsetY = _pickOffset;
		}

		return _readyPick;
	}

	private void DestroyReadyPick() 
	{
		if (_readyPick != null) {
			Destroy(_readyPick.gameObject);
			_readyPick = null;
		}
	}
}
