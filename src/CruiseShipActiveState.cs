/*
 * Runs the cruise's active phase. On entry it registers DAO-update and three-second tick handlers
 * and builds a nested machine of substates. Once the DAO is initialized, it starts that machine
 * and checks whether the cruise or the current excursion has ended. The substates move from
 * cooldown through a staggered wait, an alliance market refresh and order creation (topping up to
 * twenty orders) to ready and play, and Reset returns any of them to cooldown. All substates share
 * one ActiveSubstateContext, whose Trigger fires only for the state that currently owns the
 * machine, so callbacks from a state already left do nothing. Ticking substates implement
 * IUpdateable and are polled every three seconds, while cruise and excursion ends are scheduled at
 * server timestamps.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk;
using System;
using Legacy.Wellezo.Zdk.LambdaModel;
using Solid.State;
using Legacy.Wellezo.Zdk.MarketV2Entity;
using Legacy.Wellezo.Zdk.GuildsV2;
using Legacy.Wellezo.Zdk.ZLocalization;
using FB = Facebook.Unity.FB;


public class CruiseShipActiveState : CruiseShipStateBase
{
    /// <summary>
    /// Triggers for the nested machine; SetupMachine wires each one forward to exactly one next
    /// substate, and Reset leads back to CooldownState from every substate.
    /// </summary>
    public enum ActiveStateTrigger
    {
        Reset = 0,
        PrepareExcursion,
        WaitForOrders,
        CreateOrders,
        ReadyToPlay,
        Play,
    }

    /// <summary>
    /// Settings key for how many create-order failures pass between forced market refreshes in
    /// CreateOrdersState.FailureCallback (default 3).
    /// </summary>
    public const string CREATE_ORDERS_FAILURE_THRESHOLD = "CruiseShipCreateOrdersFailureThreshold";

    /// <summary>
    /// Marker kept in _currentExcursionIndex once a callback has been scheduled for the gap before
    /// the next excursion; TryHandleExcursionEnded treats it as "cooldown already handled".
    /// </summary>
    public const int COOLDOWN_SEEN_INDEX = -2;
    /// <summary>
    /// Marker meaning no excursion has been recorded yet, so the first check only schedules
    /// callbacks and does not run EndExcursion.
    /// </summary>
    public const int DEFAULT_INDEX = -1;

    // Context for the entire state machine. Adapted as necessary.
    private class ActiveSubstateContext : CommonContext<ActiveStateTrigger>
    {
        /// <summary>
        /// Manager, Dao and Context are read from the singleton once, when SetupMachine builds this
        /// object on each entry to the active state.
        /// </summary>
        public CruiseShipManager Manager = null;
        public CruiseShipDAO Dao = null;
        public CruiseShipContext Context = null;
        /// <summary>
        /// Set when the next pass through WaitForOrdersState must force a market refresh instead of
        /// refreshing only when stale.
        /// </summary>
        private bool _shouldUrgentRefresh = false;
        /// <summary>
        /// Counts how many times an urgent refresh was requested since the last PlayState entry;
        /// CreateOrdersState compares it with a threshold to accept an incomplete order set.
        /// </summary>
        public int NumTimesForceRefreshed = 0;

        public ActiveSubstateContext()
        {
            Manager = CruiseShipManager.Instance;
            Dao = Manager.MyCruiseShipDAO;
            Context = CruiseShipManager.Instance.GetContext();
        }

        /// <summary>
        /// Only assignments of true increase NumTimesForceRefreshed, so clearing the flag in
        /// WaitForOrdersState does not count as a refresh.
        /// </summary>
        public bool ShouldUrgentRefresh
        {
            get
            {
                return _shouldUrgentRefresh; 
            }
            set
            {
                if (value)
                {
                    NumTimesForceRefreshed++;
                }
                _shouldUrgentRefresh = value;
            }
        }

        public CruiseShip CurrentCruise
        {
            get { return Context != null ? Context.CurrentCruise : null; }
        }

        /// <summary>
        /// The owner check means an asynchronous callback from a substate that has already been
        /// left cannot move the machine.
        /// </summary>
        public void Trigger(ActiveStateTrigger trigger, ISolidState requestingState)
        {
            if (Machine != null && Machine.CurrentState == requestingState)
            {
                Machine.Trigger(trigger);
            }
        }
    }

    /// <summary>
    /// Initial substate; waits, polled every three seconds, until the cruise has an active
    /// excursion or is ready to prepare the next one.
    /// </summary>
    private class CooldownState : CommonStateBase<ActiveSubstateContext>, IUpdateable
    {
        public CooldownState() : base() {}

        protected override void DoEntering()
        {
        }

        protected override void DoExiting()
        {
        }

        private bool CanStartOrders()
        {
            if (_context.CurrentCruise == null)
            {
                return false;
            }

            if (_context.CurrentCruise.IsExcursionActive)
            {
                CruiseShipManager.Log("Excursion is active so let's go ahead and transition!");
                return true;
            }
            else if (_context.CurrentCruise.ShouldPrepForNextExcursion)
            {
                CruiseShipManager.Log("Excursion is ready to prep so let's go ahead and transition!");
                return true;
            }

            return false;
        }

        public void CustomUpdate()
        {
            if (CanStartOrders())
            {
                _context.Trigger(ActiveStateTrigger.PrepareExcursion, this);
            }
        }
    }

    /// <summary>
    /// Delays the order request by a random or minimum wait, so requests are spread out instead of
    /// all being made at the same moment.
    /// </summary>
    private class StaggeredStartState : CommonStateBase<ActiveSubstateContext>, IUpdateable
    {
        private long _transitionTimestamp = 0;

        public StaggeredStartState() : base() {}

        /// <summary>
        /// With an active excursion and no urgent refresh, _transitionTimestamp stays 0, so the
        /// first CustomUpdate passes at once. Otherwise the wait is the minimum stagger (default
        /// 10). If the next excursion is at least that far off, the wait is random within the time
        /// left, e.g. 300 seconds left gives Random.Range(0, 300), from 0 to 299.
        /// </summary>
        protected override void DoEntering()
        {
            _transitionTimestamp = 0;

            if (_context.CurrentCruise == null)
            {
                CruiseShipManager.Error("Cruise ship is null. Transitioning back to active's cooldown state");
                _context.Trigger(ActiveStateTrigger.Reset, this);
                return;
            }
            else if (_context.CurrentCruise.IsExcursionActive && !_context.ShouldUrgentRefresh)
            {
                CruiseShipManager.Log("Not trying to force refresh so no need to add a wait.");
                return;
            }

            long serverTime = NetStatus.ServerTime;

            int minTime = SVProtoDatabase.GetSettingOrDefault("CruiseShipMinimumStaggerSeconds", 10);

            if (!_context.CurrentCruise.IsExcursionActive)
            {
                int time = (int)(_context.CurrentCruise.NextExcursionStartTimestamp - serverTime);

                if (time >= minTime)
                {
                    CruiseShipManager.Log("{0} seconds until next cruise, so choosing a random wait", time);
                    // The integer overload of Random.Range excludes its upper bound, so the wait
                    // always ends before the next excursion starts.
                    minTime = UnityEngine.Random.Range(0, time);
                }
            }

            CruiseShipManager.Log("Setting wait before getting orders to {0}", minTime);

            _transitionTimestamp = serverTime + minTime;

            // Besides the scheduled call, the three-second poll also runs CustomUpdate, and the
            // strict comparison there means the poll can make the transition if the scheduled call
            // lands exactly on the timestamp.
            SchedulerManager.ScheduleWithServerTimestamp(_transitionTimestamp, CustomUpdate);
        }

        protected override void DoExiting()
        {
        }

        public void CustomUpdate()
        {
            if (NetStatus.ServerTime > _transitionTimestamp)
            {
                CruiseShipManager.Log("Wait is complete");
                _context.Trigger(ActiveStateTrigger.WaitForOrders, this);
            }
        }
    }

    /// <summary>
    /// Refreshes the alliance market so the manager's cruise order entities are current before
    /// orders are counted and created.
    /// </summary>
    private class WaitForOrdersState : CommonStateBase<ActiveSubstateContext>
    {
        public WaitForOrdersState() : base() {}

        /// <summary>
        /// Requires the market manager initialized and not refreshing, membership in an alliance,
        /// and a current cruise.
        /// </summary>
        private bool AllianceMarketAvailable
        {
            get
            {
                return AllianceMarketV2Manager.Instance.Initialized && AllianceManager.InAlliance && _context.Context.CurrentCruise != null && !AllianceMarketV2Manager.Instance.IsRefreshing;
            }
        }

        /// <summary>
        /// If the market is unavailable, the state waits for the manager's Refreshed event instead
        /// of refreshing; a forced refresh also clears the urgent flag so the next visit falls back
        /// to refresh-if-stale.
        /// </summary>
        protected override void DoEntering()
        {
            if (AllianceMarketAvailable)
            {
                if (_context.ShouldUrgentRefresh)
                {
                    CruiseShipManager.Log("Refreshing immediately for error");
                    AllianceMarketV2Manager.Instance.Refresh(RefreshCallback);
                    _context.ShouldUrgentRefresh = false;
                }
                else
                {
                    CruiseShipManager.Log("Refreshing only if stale");
                    AllianceMarketV2Manager.Instance.RefreshIfStale(60, RefreshCallback);
                }
            }
            else
            {
                CruiseShipManager.Log("Waiting for alliance market manager to become ready");
                AllianceMarketV2Manager.Refreshed += OnAllianceMarketV2ManagerRefreshed;
            }
        }

        /// <summary>
        /// On success, reloads the order entities and rebuilds the order models before moving on.
        /// On failure, it waits for the next natural market refresh; removing the handler before
        /// adding it keeps it subscribed only once.
        /// </summary>
        protected void RefreshCallback(bool success)
        {
            if (success)
            {
                CruiseShipManager.Instance.GetAllianceMarketOrders();
                _context.Manager.InitializeOrderModels(_context.Manager.CruiseShipMarketEntities);
                CruiseShipManager.Log("Successfully refreshed our orders, transitioning to create state");
                _context.Trigger(ActiveStateTrigger.CreateOrders, this);
            }
            else
            {
                CruiseShipManager.Log("Failed, waiting for the natural order refresh");
                AllianceMarketV2Manager.Refreshed -= OnAllianceMarketV2ManagerRefreshed;
                AllianceMarketV2Manager.Refreshed += OnAllianceMarketV2ManagerRefreshed;
            }
        }

        /// <summary>
        /// Unsubscribes first so each subscription handles a single event, then re-subscribes if
        /// the market still is not usable.
        /// </summary>
        protected void OnAllianceMarketV2ManagerRefreshed()
        {
            AllianceMarketV2Manager.Refreshed -= OnAllianceMarketV2ManagerRefreshed;

            if (AllianceMarketAvailable)
            {
                RefreshCallback(true);
            }
            else
            {
                AllianceMarketV2Manager.Refreshed += OnAllianceMarketV2ManagerRefreshed;
            }
        }

        /// <summary>
        /// Drops the Refreshed subscription so a later market refresh cannot run this state's
        /// callback after it has been left.
        /// </summary>
        protected override void DoExiting()
        {
            AllianceMarketV2Manager.Refreshed -= OnAllianceMarketV2ManagerRefreshed;
        }
    }

    /// <summary>
    /// Tops up the player's cruise orders to twenty, retrying failed network calls through the base
    /// class, which supplies failureCallback and _failureDelayCount.
    /// </summary>
    private class CreateOrdersState : CommonStateRetryNetworkAction<ActiveSubstateContext>
    {
        public CreateOrdersState() : base() {}

        protected override void ExecuteNetworkAction(Action failureCallback)
        {
            if (_context == null || _context.CurrentCruise == null)
            {
                CruiseShipManager.Error("Cruise ship is null. Transitioning back to active's cooldown state");
                _context.Trigger(ActiveStateTrigger.Reset, this);
                return;
            }

            // Missing entities count as an urgent refresh, so Reset leads back through cooldown
            // and the stagger to a forced market refresh.
            if (_context.Manager.CruiseShipMarketEntities == null)
            {
                CruiseShipManager.Error("Somehow cruiseship market entities is null");
                _context.ShouldUrgentRefresh = true;
                _context.Trigger(ActiveStateTrigger.Reset, this);
                return;
            }

            // On a retry, the entities are reloaded first, because an earlier attempt may already
            // have created some orders.
            if (_failureDelayCount > 0)
            {
                CruiseShipManager.Instance.GetAllianceMarketOrders();
                _context.Manager.InitializeOrderModels(_context.Manager.CruiseShipMarketEntities);
            }
            

            // Example: 14 existing order entities give needToCreate = 6; 20 or more go straight to
            // ReadyToPlay.
            int needToCreate = 20 - _context.Manager.CruiseShipMarketEntities.Count;

            if (needToCreate <= 0)
            {
                CruiseShipManager.Log("All orders accounted for, we're ready to play!");
                _context.Trigger(ActiveStateTrigger.ReadyToPlay, this);
                return;
            }

            int forceRefreshThreshold = SVProtoDatabase.GetSettingOrDefault("CruiseShipForceRefreshThreshold", 4);
            int allowableFailureAmountThreshold = SVProtoDatabase.GetSettingOrDefault("CruiseShipAllowableFailureOrderAmountThreshold", 15);

            // Example with defaults 4 and 15: after 5 urgent refreshes, 17 entities give
            // needToCreate 3, which is at most 5, so play starts with the incomplete set instead
            // of refreshing again.
            if (_context.NumTimesForceRefreshed > forceRefreshThreshold && needToCreate <= 20 - allowableFailureAmountThreshold)
            {
                CruiseShipManager.Error("We've refreshed {0} times and only missing {1} which is at least {2} orders, but this is concerning.", _context.NumTimesForceRefreshed, needToCreate, allowableFailureAmountThreshold);
                _context.Trigger(ActiveStateTrigger.ReadyToPlay, this);
                return;
            }


            CruiseShipManager.Log("Attempting to get orders!");
            // The response decides the next step: success checks the count again, the too-many
            // error forces a refresh, and any other error hands over to the base retry.
            _context.Manager.CreateAllianceMarketOrders(needToCreate, delegate (LambdaService.CallbackArgs<GenericDataModel> response)
            {
                if (response.Result == LambdaService.Result.Success)
                {
                    CruiseShipManager.Instance.GetAllianceMarketOrders();
                    _context.Manager.InitializeOrderModels(_context.Manager.CruiseShipMarketEntities);

                    // The server call can report success while the reloaded count is still short;
                    // this path sets the urgent flag (raising NumTimesForceRefreshed) and goes
                    // round again.
                    if (20 > _context.Manager.CruiseShipMarketEntities.Count)
                    {
                        CruiseShipManager.Log("Only have {0} orders, even though we got a success from the call. Reset to get orders again.", _context.Manager.CruiseShipMarketEntities.Count);
                        _context.ShouldUrgentRefresh = true;
                        _context.Trigger(ActiveStateTrigger.Reset, this);
                    }
                    else
                    {
                        CruiseShipManager.Log("All our orders have been created, let's go!");
                        _context.Trigger(ActiveStateTrigger.ReadyToPlay, this);
                    }
                }
                else if (response.ResponseContainer.ErrorData.Code == LambdaErrorCode.CRUISESHIPS_CREATE_ORDERS_TOO_MANY)
                {
                    // Too many orders means the local view of the market is out of date, so the
                    // state forces a refresh instead of retrying the create call.
                    CruiseShipManager.Log("We got too many orders error, need to reset and refresh the market manager again.");
                    _context.ShouldUrgentRefresh = true;
                    _context.Trigger(ActiveStateTrigger.Reset, this);
                }
                else
                {
                    CruiseShipManager.Log("Some other error occured, fail callback.");
                    if (failureCallback != null)
                    {
                        failureCallback();
                    }
                }
            });
        }

        /// <summary>
        /// After the base handling, a forced market refresh runs whenever _failureDelayCount is a
        /// positive multiple of the threshold, e.g. the 3rd and 6th failure with the default of 3.
        /// </summary>
        protected override void FailureCallback()
        {
            base.FailureCallback();

            if (_failureDelayCount > 0 && _failureDelayCount % SVProtoDatabase.GetSettingOrDefault(CREATE_ORDERS_FAILURE_THRESHOLD, 3) == 0)
            {
                AllianceMarketV2Manager.Instance.Refresh(null);
            }
        }
    }

    /// <summary>
    /// Orders are complete, and the state waits here, polled every three seconds, until the
    /// excursion becomes active.
    /// </summary>
    private class ReadyToPlayState : CommonStateBase<ActiveSubstateContext>, IUpdateable
    {
        public ReadyToPlayState() : base() {}

        protected override void DoEntering()
        {
            if (_context.CurrentCruise == null)
            {
                CruiseShipManager.Error("Cruise ship is null. Transitioning back to active's cooldown state");
                _context.Trigger(ActiveStateTrigger.Reset, this);
                return;
            }

            if (_context.CurrentCruise.IsExcursionActive)
            {
                CruiseShipManager.Log("Excursion is already active. Time to actually go to play state.");
                _context.Trigger(ActiveStateTrigger.Play, this);
                return;
            }
        }

        protected override void DoExiting()
        {
        }

        public void CustomUpdate()
        {
            if (_context.CurrentCruise.IsExcursionActive)
            {
                CruiseShipManager.Log("Excursion became active. Time to actually go to play state.");
                _context.Trigger(ActiveStateTrigger.Play, this);
            }
        }
    }

    /// <summary>
    /// On entry, puts visitors and claimed orders into the slots, reloads leaderboards, and clears
    /// the urgent-refresh count used by CreateOrdersState.
    /// </summary>
    private class PlayState : CommonStateBase<ActiveSubstateContext>
    {
        public PlayState() : base() {}

        protected override void DoEntering()
        {
            TryAssignSlots();
            UpdateDAO();
            _context.NumTimesForceRefreshed = 0;
        }

        /// <summary>
        /// Restores every slot's saved order and spawns visitors for them. Each market order
        /// claimed by this player is then placed in the first EMPTY slot unless some slot already
        /// holds its id. The first empty slot found is taken as the candidate and is not compared
        /// with the order id.
        /// </summary>
        private void TryAssignSlots()
        {
            foreach (VisitorSlotModel slot in _context.Context.Slots)
            {
                slot.RestoreOrder();
            }

            VisitorSpawnController.Instance.SpawnAllVisitors(_context.Context.Slots);

            foreach (MarketV2EntityCruiseShipOrder order in AllianceMarketV2Manager.Instance.GetEntities<MarketV2EntityCruiseShipOrder>(MarketV2EntityType.CruiseShipOrder))
            {
                if (order.IsClaimedById(SVGameManager.PlayerIDString))
                {
                    VisitorSlotModel emptySlot = null;
                    bool found = false;

                    for (int slotIndex = 0; slotIndex < _context.Context.Slots.Count; slotIndex++)
                    {
                        VisitorSlotModel slot = _context.Context.Slots[slotIndex];

                        if (emptySlot == null && slot.State == VisitorSlotModel.VisitorSlotState.EMPTY)
                        {
                            emptySlot = slot;
                        }
                        else if (slot.MarketId == order.GetOrderId())
                        {
                            emptySlot = null;
                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        continue;
                    }

                    CruiseShipManager.Log("Found order to restore that isn't in slots " + order.ParentItem.MarketId);

                    if (emptySlot == null)
                    {
                        CruiseShipManager.Error("Could not find free slot for " + order.GetOrderId());
                        // Running out of empty slots stops the loop, so any remaining claimed
                        // orders are not placed.
                        break;
                    }

                    _context.Context.AssignToSlot(emptySlot, order);
                }
            }
        }

        private void UpdateDAO()
        {
            _context.Context.CurrentCruise.InitializeLeaderboards(true);

            _context.Context.CurrentCruise.ForceRefreshLeaderboards(false);
        }

        protected override void DoExiting()
        {
        }
    }

    /// <summary>
    /// Nested machine over the substates above; built on every entry and stopped and cleared on
    /// exit.
    /// </summary>
    private Solid.State.SolidMachine<ActiveStateTrigger> _activeMachine = null;

    /// <summary>
    /// The last timestamps handed to the scheduler (-1 for none); comparing with them keeps the
    /// same timestamp from being scheduled twice.
    /// </summary>
    private long _currentScheduledExcursionEndTimestamp = -1;
    private long _currentScheduledExcursionStartTimestamp = -1;
    private long _currentScheduledCruiseEndTimestamp = -1;

    /// <summary>
    /// The excursion index last handled by TryHandleExcursionEnded, or one of the two marker
    /// constants.
    /// </summary>
    private int _currentExcursionIndex = DEFAULT_INDEX;

    public static event System.Action ExcursionEnded;

    private void RaiseExcursionEnded()
    {
        if (ExcursionEnded != null)
        {
            ExcursionEnded();
        }
    }

    public static event System.Action ExcursionStarted;

    private void RaiseExcursionStarted()
    {
        if (ExcursionStarted != null)
        {
            ExcursionStarted();
        }
    }

    public static event System.Action<ISolidState> ActiveSubStateTransition;

    private void RaiseActiveSubStateTransition(ISolidState newState)
    {
        if (ActiveSubStateTransition != null)
        {
            ActiveSubStateTransition(newState);
        }
    }

    /// <summary>
    /// Both flags report the cruise as active while this state is current.
    /// </summary>
    public override bool IsActiveForMeState
    {
        get { return true; }
    }

    public override bool IsActiveForAllState
    {
        get { return true; }
    }

    /// <summary>
    /// True only while the nested machine is in PlayState.
    /// </summary>
    public bool IsPlayStateInitialized
    {
        get { return _activeMachine != null && _activeMachine.CurrentState is PlayState; }
    }

    /// <summary>
    /// Refers to the outer cruise machine, not _activeMachine.
    /// </summary>
    private bool IsStateMachineInitialized
    {
        get
        {
            if (_machine == null || _machine.CurrentState == null)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Cruise-start stats are sent only on a fresh entry; a restore from storage goes straight to
    /// the shared setup.
    /// </summary>
    protected override void DoEntering()
    {
        base.DoEntering();

        if (_context != null && _context.CurrentCruise != null)
        {
            string theme = _context.CurrentCruise.ThemeId;
            StatManager.Instance.TrackCount("game_actions", "cruise_started_" + theme, AllianceManager.CurrentAlliance.Id, string.Empty, string.Empty, _context.CurrentCruise.Id, _context.CurrentCruise.Goal);
            StatManager.Instance.TrackMilestone("cruise_started_" + theme + "_" + _context.CurrentCruise.Id, _context.CurrentCruise.Goal.ToString());
            StatManager.Instance.TrackMilestone("cruise_started_" + _context.CurrentCruise.Id, AllianceManager.CurrentAlliance.Id);
            StatManager.Instance.TrackMilestone("cruise_started_excursion_" + _context.CurrentCruise.CurrentExcursionIndex + "_" + _context.CurrentCruise.Id, AllianceManager.CurrentAlliance.Id);
        }
        OnCommonEnter();
    }

    protected override void DoEnteringFromStorage()
    {
        base.DoEnteringFromStorage();
        OnCommonEnter();
    }

    /// <summary>
    /// Order matters: handlers first, then the nested machine is built so TryInitialize can start
    /// it, and TryInitialize may defer that start until the DAO is initialized.
    /// </summary>
    private void OnCommonEnter()
    {
        RegisterHandlers();
        SetupMachine();
        TryInitialize();//Dao has now been updated from server, need to check if there are changes.
        _manager.SetupCruiseTheme(_context.CurrentCruise);
    }

    /// <summary>
    /// Stops and discards the nested machine so none of its substates keep reacting after the
    /// cruise leaves the active state.
    /// </summary>
    protected override void DoExiting()
    {
        UnregisterHandlers();

        if (_activeMachine != null)
        {
            _activeMachine.Transitioned -= StateMachineOnTransitioned;
            _activeMachine.Stop();
            _activeMachine = null;
        }

        base.DoExiting();
    }

    private void RegisterHandlers()
    {
        CruiseShipDAO.DAOUpdate += CheckForTransitions;
        SVEngineNotifications.PeriodicUpdate3sec += SVEngineNotifications_PeriodicUpdate3sec;
    }

    /// <summary>
    /// Polls whichever substate is current if it implements IUpdateable; this drives the cooldown,
    /// stagger and ready states.
    /// </summary>
    void SVEngineNotifications_PeriodicUpdate3sec()
    {
        if (_activeMachine != null && _activeMachine.CurrentState != null && _activeMachine.CurrentState is IUpdateable)
        {
            (_activeMachine.CurrentState as IUpdateable).CustomUpdate();
        }
    }

    /// <summary>
    /// Also removes the DAOInitialized handler in case TryInitialize was still waiting for the DAO.
    /// </summary>
    private void UnregisterHandlers()
    {
        CruiseShipDAO.DAOUpdate -= CheckForTransitions;
        SVEngineNotifications.PeriodicUpdate3sec -= SVEngineNotifications_PeriodicUpdate3sec;
        CruiseShipDAO.DAOInitialized -= TryInitialize;
    }

    /// <summary>
    /// Removing the handler first keeps at most one DAOInitialized subscription. Once the DAO is
    /// ready, it starts the nested machine, sets up rewards, reports the completed count, takes the
    /// last viewed excursion index as the handled index, reloads leaderboards and runs the end
    /// checks.
    /// </summary>
    private void TryInitialize()
    {
        CruiseShipDAO.DAOInitialized -= TryInitialize;

        if (_manager.MyCruiseShipDAO == null || !_manager.MyCruiseShipDAO.Initialized)
        {
            CruiseShipDAO.DAOInitialized += TryInitialize;
            return;
        }

        StartMachine();
        CruiseShipManager.Instance.SetupRewards(_context.CurrentCruise);

        AllianceManager.UpdatePlayerCruiseShipOrdersCompleted(_context.CurrentCruise.CompletedCount, (AllianceResultCallback)((CallbackArgs cba)
        => {
            CruiseShipManager.Log(cba.ResponseCode);
            return;
        }));

        _currentExcursionIndex = _context.LastViewedExcursionIndex;
        _context.CurrentCruise.InitializeLeaderboards(true);
        _context.CurrentCruise.ForceRefreshLeaderboards(false);

        CheckForTransitions();
    }

    /// <summary>
    /// Runs on every DAO update and after initialization; it does nothing until the outer machine
    /// has a current state and state changes are allowed.
    /// </summary>
    private void CheckForTransitions()
    {
        if (!IsStateMachineInitialized || !CanDoStateChanges)
        {
            Log("Waiting for initialized? {0} or can state change? {1}", IsStateMachineInitialized, CanDoStateChanges);
            return;
        }

        if (ValidateCurrentCruiseOrTransition())
        {
            TryHandleExcursionEnded();
            TryHandleCruiseEnded();
        }
    }

    /// <summary>
    /// Keeps the local cruise in step with the DAO's server copy. If they are the same cruise it
    /// reloads it; if the cruise is no longer current it ends the cruise; if there is no local
    /// cruise it adopts the server's. It returns true only when the caller may go on to the end
    /// checks.
    /// </summary>
    private bool ValidateCurrentCruiseOrTransition()
    {
        if (!CanDoStateChanges)
        {
            Log("Waiting for DAO or Internet Connection, cannot validate current cruise");
            return false;
        }

        if (_context.CurrentCruise != null)
        {
            if (CruiseShip.AreEqual(_manager.MyCruiseShipDAO.CurrentCruise, _context.CurrentCruise))
            {
                Log("Current cruise is reloading from server cruise.");
                _context.CurrentCruise.Load(_manager.MyCruiseShipDAO.CurrentCruise);
            }
            else
            {
                // When the local cruise has moved to the DAO's last cruise, its final server data
                // is loaded before the cruise is ended.
                if (_manager.MyCruiseShipDAO.LastCruise != null && _manager.MyCruiseShipDAO.LastCruise.Id == _context.CurrentCruise.Id)
                {
                    Log("Current cruise is reloading from server previous cruise.");
                    _context.CurrentCruise.Load(_manager.MyCruiseShipDAO.LastCruise);
                }

                Log("Current cruise is no longer active cruise in dao, so triggering rewards");
                EndCruise();
                return false;
            }
        }
        else
        {
            _context.CurrentCruise = _manager.MyCruiseShipDAO.CurrentCruise;
            Log("Current cruise was not populated so set to server cruise");

            if (_context.CurrentCruise == null)
            {
                Error("Saved cruise ship is null and server cruise ship is also null but we are in active state. Reset state.");
                // With no cruise locally or on the server, the outer machine is reset instead of
                // continuing in this state.
                _machine.Trigger(CruiseShipTrigger.Reset);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The stored timestamp is cleared only when the callback runs at exactly that server time, so
    /// the check that follows can schedule again.
    /// </summary>
    private void HandleCruiseEndSchedulerCallback()
    {
        if (NetStatus.ServerTime == _currentScheduledCruiseEndTimestamp)
        {
            _currentScheduledCruiseEndTimestamp = -1;
        }

        TryHandleCruiseEnded();
    }

    /// <summary>
    /// Ends the cruise once server time reaches its end timestamp; otherwise it schedules a
    /// callback whenever the end timestamp differs from the one already scheduled, e.g. after the
    /// server moves it.
    /// </summary>
    private void TryHandleCruiseEnded()
    {
        if (this == null)
        {
            return;
        }

        if (!CanDoStateChanges)
        {
            return;
        }

        if (NetStatus.ServerTime >= _context.CurrentCruise.EndTimestamp)
        {
            EndCruise();
        }
        else if (_currentScheduledCruiseEndTimestamp != _context.CurrentCruise.EndTimestamp)
        {
            Log("Schedule cruise end {0}", _context.CurrentCruise.EndTimestamp - NetStatus.ServerTime);
            SchedulerManager.ScheduleWithServerTimestamp(_context.CurrentCruise.EndTimestamp, HandleCruiseEndSchedulerCallback);
            _currentScheduledCruiseEndTimestamp = _context.CurrentCruise.EndTimestamp;
        }
    }

    private void HandleExcursionEndSchedulerCallback()
    {
        if (NetStatus.ServerTime == _currentScheduledExcursionEndTimestamp)
        {
            _currentScheduledExcursionEndTimestamp = -1;
        }

        TryHandleExcursionEnded();
    }

    /// <summary>
    /// If an excursion is active and differs from the recorded index, the previous one has ended:
    /// EndExcursion runs, then the new end is scheduled. For example, recorded 2 and active 3
    /// records 3 and schedules excursion 3's end. With no excursion active, a recorded real index
    /// means the excursion just ended; EndExcursion runs, the next start is scheduled and cooldown
    /// is marked seen. Otherwise it only schedules missing callbacks.
    /// </summary>
    private void TryHandleExcursionEnded()
    {
        if (this == null)
        {
            return;
        }

        if (!CanDoStateChanges)
        {
            return;
        }

        if (_context.CurrentCruise.IsExcursionActive)
        {
            // COOLDOWN_SEEN_INDEX never equals a real index, so the first check after a cooldown
            // takes this branch and announces the new excursion.
            if (_currentExcursionIndex != DEFAULT_INDEX && _currentExcursionIndex != _context.CurrentCruise.CurrentExcursionIndex)
            {
                EndExcursion();
                ScheduleExcursionCallback();
            }
            else if (_currentScheduledExcursionEndTimestamp != _context.CurrentCruise.CurrentExcursionEndTimestamp)
            {
                Log("Schedule excursion end {0}", _context.CurrentCruise.CurrentExcursionEndTimestamp - NetStatus.ServerTime);
                ScheduleExcursionCallback();
            }
        }
        else
        {
            if (_currentExcursionIndex != DEFAULT_INDEX && _currentExcursionIndex != COOLDOWN_SEEN_INDEX)
            {
                EndExcursion();
                ScheduleExcursionCallback();

                _context.MarkCooldownSeen();
            }
            else if (_currentScheduledExcursionStartTimestamp != _context.CurrentCruise.NextExcursionStartTimestamp)
            {
                Log("Schedule excursion end {0}", _context.CurrentCruise.NextExcursionStartTimestamp - NetStatus.ServerTime);
                ScheduleExcursionCallback();
            }
        }
    }

    /// <summary>
    /// Lets the manager handle the excursion end, then moves the outer machine to the rewards
    /// state.
    /// </summary>
    private void EndCruise()
    {
        Log("Cruise has ended");
        CruiseShipManager.Instance.HandleExcursionEnded();
        _machine.Trigger(CruiseShipTrigger.Rewards);
    }

    /// <summary>
    /// Announces the change: a new excursion gets a toaster, a milestone and ExcursionStarted. A
    /// cruise still active with no excursion resets the nested machine to cooldown and raises
    /// ExcursionEnded. A finished cruise only resets. Each of these paths then requests a user
    /// save.
    /// </summary>
    private void EndExcursion()
    {
        Log("Excursion has changed state");

        if (_context == null || _context.CurrentCruise == null)
        {
            Error("Context or Current Cruise is null, giving up on excursion end.");
            return;
        }

        CruiseShipManager.Instance.HandleExcursionEnded();

        if (_context.CurrentCruise.IsExcursionActive)
        {
            Log("New Excursion has begun");

            ToasterHelper.ShowOneIconToaster(ZLoc.T("Dialogs", "CruiseShip_Excursion_New_Toaster", null), _context.CurrentCruise.Data.cruiseIcon, string.Empty, 2);

            StatManager.Instance.TrackMilestone("cruise_started_excursion_" + _context.CurrentCruise.CurrentExcursionIndex + "_" + _context.CurrentCruise.Id, AllianceManager.CurrentAlliance.Id);

            RaiseExcursionStarted();
        }
        else if (_context.CurrentCruise.IsActive())
        {
            Log("Waiting for new excursion to begin");

            ToasterHelper.ShowOneIconToaster(ZLoc.T("Dialogs", "CruiseShip_Excursion_End_Toaster", null), _context.CurrentCruise.Data.cruiseIcon, string.Empty, 2);

            _activeMachine.Trigger(ActiveStateTrigger.Reset);
            RaiseExcursionEnded();
        }
        else
        {
            //Cruise is ending, we don't need to do any other stuff for the end of an excursion.
            Log("Cruise ended so no need to do excursion messaging stuff");
            _activeMachine.Trigger(ActiveStateTrigger.Reset);
        }

        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// Schedules the next excursion callback, stores its target in
    /// _currentScheduledExcursionEndTimestamp in both branches, and records the excursion index or
    /// the cooldown marker.
    /// </summary>
    private void ScheduleExcursionCallback()
    {
        if (_context.CurrentCruise.IsExcursionActive)
        {
            SchedulerManager.ScheduleWithServerTimestamp(_context.CurrentCruise.CurrentExcursionEndTimestamp, HandleExcursionEndSchedulerCallback);
            _currentScheduledExcursionEndTimestamp = _context.CurrentCruise.CurrentExcursionEndTimestamp;
            _currentExcursionIndex = _context.CurrentCruise.CurrentExcursionIndex;
        }
        else
        {
            SchedulerManager.ScheduleWithServerTimestamp(_context.CurrentCruise.NextExcursionStartTimestamp, HandleExcursionEndSchedulerCallback);
            _currentScheduledExcursionEndTimestamp = _context.CurrentCruise.NextExcursionStartTimestamp;
            _currentExcursionIndex = COOLDOWN_SEEN_INDEX;
        }

        // Each notification id is removed before it is set again, so each reminder is set only
        // once; the "almost over" one fires 7200 seconds (two hours) before the scheduled
        // timestamp.
        LocalNotificationManager.Instance.RemoveLocalNotification("cruise_ship_excursion_almost_over");
        string notification_almostOverMessage = ZLoc.T("App", "CruiseShip_ExcursionAlmostOver", null);
        LocalNotif localNotif = new LocalNotif("cruise_ship_excursion_almost_over", 2, notification_almostOverMessage, _currentScheduledExcursionEndTimestamp - 7200, "reminder_feature", "cruise_ship_excursion_almost_over");
        LocalNotificationManager.Instance.SetLocalNotification(localNotif);

        LocalNotificationManager.Instance.RemoveLocalNotification("cruise_ship_excursion_started");
        string notification_newMessage = ZLoc.T("App", "CruiseShip_NewExcursion", null);
        LocalNotif localNotif2 = new LocalNotif("cruise_ship_excursion_started", 2, notification_newMessage, _context.CurrentCruise.NextExcursionStartTimestamp, "reminder_feature", "cruise_ship_excursion_started");
        LocalNotificationManager.Instance.SetLocalNotification(localNotif2);
    }

    /// <summary>
    /// Linking context.Machine back to the new machine is what lets substates fire triggers through
    /// ActiveSubstateContext.Trigger.
    /// </summary>
    private void SetupMachine()
    {
        ActiveSubstateContext context = new ActiveSubstateContext();

        _activeMachine = new SolidMachine<ActiveStateTrigger>(context);
        context.Machine = _activeMachine;

        _activeMachine.Transitioned += StateMachineOnTransitioned;

        // CooldownState is the entry point; each substate has one forward trigger plus Reset, so
        // substates can only advance one step at a time in this order.
        _activeMachine.State<CooldownState>().IsInitialState()
            .On(ActiveStateTrigger.Reset).GoesTo<CooldownState>()
            .On(ActiveStateTrigger.PrepareExcursion).GoesTo<StaggeredStartState>();

        _activeMachine.State<StaggeredStartState>()
            .On(ActiveStateTrigger.Reset).GoesTo<CooldownState>()
            .On(ActiveStateTrigger.WaitForOrders).GoesTo<WaitForOrdersState>();

        _activeMachine.State<WaitForOrdersState>()
            .On(ActiveStateTrigger.Reset).GoesTo<CooldownState>()
            .On(ActiveStateTrigger.CreateOrders).GoesTo<CreateOrdersState>();

        _activeMachine.State<CreateOrdersState>()
            .On(ActiveStateTrigger.Reset).GoesTo<CooldownState>()
            .On(ActiveStateTrigger.ReadyToPlay).GoesTo<ReadyToPlayState>();

        _activeMachine.State<ReadyToPlayState>()
            .On(ActiveStateTrigger.Reset).GoesTo<CooldownState>()
            .On(ActiveStateTrigger.Play).GoesTo<PlayState>();

        _activeMachine.State<PlayState>()
            .On(ActiveStateTrigger.Reset).GoesTo<CooldownState>();
    }

    private void StartMachine()
    {
        _activeMachine.Start();
    }

    /// <summary>
    /// Unlike substate triggers, this one has no owner check, so it resets whichever substate is
    /// current.
    /// </summary>
    public void ResetSubMachine()
    {
        _activeMachine.Trigger(ActiveStateTrigger.Reset);
    }

    /// <summary>
    /// Forwards each substate change to ActiveSubStateTransition listeners and logs it.
    /// </summary>
    private void StateMachineOnTransitioned(object sender, TransitionedEventArgs eventArgs)
    {
        SolidMachine<ActiveStateTrigger> machine = sender as SolidMachine<ActiveStateTrigger>;

        if (machine == null)
        {
            return;
        }

        RaiseActiveSubStateTransition(machine.CurrentState);
        CruiseShipManager.Log("Cruise Ship Active State Transition: " + eventArgs.SourceState + " => " + eventArgs.TargetState);
    }

    /// <summary>
    /// Returns the current substate's class name, or an empty string before the nested machine has
    /// a state.
    /// </summary>
    public string GetSubStateName()
    {
        if (_activeMachine == null || _activeMachine.CurrentState == null)
        {
            return string.Empty;
        }

        return _activeMachine.CurrentState.GetType().Name;
    }
}
