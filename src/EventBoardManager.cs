/*
 * Runs a time-scheduled event board as a single Unity component. Awake builds live pool wrappers
 * from the proto pool data. Once loot tables are generated, the pools are sorted by start time and
 * the code picks the active pool, the schedule item inside it, and the next queued pool and item.
 * ActivateCurrentPoolItem is the central state change: it recomputes the schedule index, swaps the
 * current event, arms a one-shot timer, refreshes the new-event local notification, raises
 * NewCurrentPool and requests a user blob save. Update, the timer callback and level-ups re-enter
 * through SetActivePoolItem, while quest events only set a dirty flag that Update checks. State is
 * saved and restored as pool ids, item ids and a schedule index, and static expression functions
 * expose the current event to data-driven conditions.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// Awake registers the component for user blob persistence; GetBlobDataToSave and
/// RestoreFromBlobData are its two persistence members.
/// </summary>
public class EventBoardManager: MonoBehaviour, IUserBlobCallbacks2
{
	//========================================================================================
	public static EventBoardManager         Instance;
	
	/// <summary>
	/// Setting keys read through SVProtoDatabase.GetSetting. The dialog keys name the dialogs that
	/// OpenEventBoardDialog opens by name, and the level key gates IsFeatureActive.
	/// </summary>
	public const String                     EVENT_BOARD_NO_EVENT_DIALOG_ID_SETTING_KEY              = "EventBoardNoEventDialogId";
	public const String                     EVENT_BOARD_BONUS_EVENT_DIALOG_ID_SETTING_KEY           = "EventBoardBonusEventDialogId";
	public const String                     EVENT_BOARD_GOAL_EVENT_DIALOG_ID_SETTING_KEY            = "EventBoardGoalEventDialogId";
	public const String                     EVENT_BOARD_BOOSTED_GOAL_EVENT_DIALOG_ID_SETTING_KEY    = "EventBoardBoostedGoalEventDialogId";
	public const String                     EVENT_BOARD_FTUE_DIALOG_ID_SETTING_KEY                  = "EventBoardFTUEDialogId";
	public const String                     EVENT_BOARD_LEVEL_REQUIRED_SETTING_KEY                  = "EventBoardLevelRequired";
	public const String                     EVENT_BOARD_EVENT_ENDING_NOTIF_TIME_OFFSET_KEY          = "EventBoardEventEndingNotifTimeOffset";
	public const String                     EVENT_ENDING_HUD_REMINDER_DURATION_SETTING              = "EventBoardEventEndingHudReminderDuration";
	
	/// <summary>
	/// RefreshNotifs schedules the new-event notification under NEW_EVENT_NOTIF_KEY and removes it
	/// by NEW_EVENT_NOTIF_UNIQUE_ID. The key and the unique id hold identical text.
	/// </summary>
	public const String                     NEW_EVENT_NOTIF_KEY                                     = "Event_Board_New_Event";
	public const String                     NEW_EVENT_NOTIF_UNIQUE_ID                               = "Event_Board_New_Event";
	public const String                     EVENT_ENDING_NOTIF_KEY                                  = "Event_Board_Event_Ending";
	public const String                     EVENT_ENDING_NOTIF_UNIQUE_ID                            = "Event_Board_Event_Ending";
	
	public const String                     NULL_POOL_ID                                            = "";
	public const String                     NULL_POOL_ITEM_ID                                       = "";
	public const String                     NULL_QUEUED_POOL_ID                                     = "";
	public const String                     NULL_QUEUED_POOL_ITEM_ID                                = "";

	/// <summary>
	/// GetBlobDataToSave writes this key, together with QUEUED_POOL_ID_KEY, CURRENT_POOL_ITEM_KEY,
	/// QUEUED_POOL_ITEM_ID_KEY and SCHEDULE_INDEX_KEY, and RestoreFromBlobData reads them back with
	/// defaults. Renaming any of them makes existing saves restore as empty.
	/// </summary>
	public const String                     CURRENT_POOL_ID_KEY                                     = "CurrentPoolId";
	protected EventBoardEventPool      _currentPool;
	public EventBoardEventPool      CurrentPool
	{
		get { return _currentPool; }
		protected set { _currentPool = value; }
	}
	/// <summary>
	/// Returns String.Empty instead of null when there is no current pool or its proto data is
	/// missing, and logs that case. Callers compare the result against String.Empty, and the blob
	/// always receives a string.
	/// </summary>
	public String                      GetCurrentPoolID()
	{
		if (CurrentPool == null || (CurrentPool != null && CurrentPool.Data == null))
		{
			SVDebugLog.SplunkLog("EventBoardManager.GetCurrentPoolID CurrentPoolID=null && CurrentPoolID.Data=null", String.Empty, String.Empty);
			return String.Empty;
		}
		return CurrentPool.Data.id;
	}
	
	public const String                     QUEUED_POOL_ID_KEY                                      = "QueuedPoolId";
	protected EventBoardEventPool      _queuedPool;
	public EventBoardEventPool      QueuedPool
	{
		get { return _queuedPool; }
		protected set { _queuedPool = value; }
	}
	/// <summary>
	/// Follows the same empty fallback as GetCurrentPoolID. SetActivePoolItem treats an empty
	/// result as the signal to recompute QueuedPool with GetNextPool.
	/// </summary>
	public String                      GetQueuedPoolID()
	{
		if (QueuedPool == null || QueuedPool.Data == null)
		{
			SVDebugLog.SplunkLog("EventBoardManager.GetQueuedPoolID QueuedPoolID=null || QueuedPoolID.Data=null", String.Empty, String.Empty);
			return String.Empty;
		}
		return QueuedPool.Data.id;
	}
				
	public const String                     CURRENT_POOL_ITEM_KEY                                   = "CurrentPoolItemId";
	protected EventBoardEventPoolItem  _currentPoolItem;
	public EventBoardEventPoolItem  CurrentPoolItem
	{
		get { return _currentPoolItem; }
		protected set { _currentPoolItem = value; }
	}
	/// <summary>
	/// An empty result while the current pool is inside its item window makes SetActivePoolItem
	/// re-run ActivateCurrentPoolItem for that pool.
	/// </summary>
	public String                      GetCurrentPoolItemID()
	{
		if (CurrentPoolItem == null)
		{
			SVDebugLog.SplunkLog("EventBoardManager.GetCurrentPoolItemID CurrentPoolItemID=null", String.Empty, String.Empty);
			return String.Empty;
		}
		return CurrentPoolItem.PoolItemId;
	}
	
	public const String                     SCHEDULE_INDEX_KEY                                     = "ScheduleIndex";
	/// <summary>
	/// Index into CurrentPool.PoolSchedule of the running item, written by CalculateScheduleIndex.
	/// It is -1 when the pool or its schedule is missing, and stays 0 when no item window contains
	/// now. It is persisted and restored before the pools are matched.
	/// </summary>
	protected int                      _scheduleIndex;
	public int                      ScheduleIndex
	{
		get { return _scheduleIndex; }
		protected set { _scheduleIndex = value; }
	}
	
	/// <summary>
	/// Runtime event built from the current item's Template. ActivateCurrentPoolItem calls
	/// CleanupEvent before replacing it, so the old event's Cleanup always runs first.
	/// </summary>
	protected EventBoardEvent           _currentEvent;
	public EventBoardEvent          CurrentEvent
	{
		get { return _currentEvent; }
		protected set { _currentEvent = value; }
	}
	
	public const String                     QUEUED_POOL_ITEM_ID_KEY                                = "QueuedPoolItemId";
	protected EventBoardEventPoolItem  _queuedPoolItem;
	public EventBoardEventPoolItem  QueuedPoolItem
	{
		get { return _queuedPoolItem; }
		protected set { _queuedPoolItem = value; }
	}
	public String                      GetQueuedPoolItemID()
	{
		if (QueuedPoolItem == null)
		{
			SVDebugLog.SplunkLog("EventBoardManager.GetQueuedPoolItemID QueuedPoolItemID=null", String.Empty, String.Empty);
			return String.Empty;
		}
		return QueuedPoolItem.PoolItemId;
	}
		
	/// <summary>
	/// Proto pool records keyed by id, loaded in Awake. SetCurrentPool searches these records and
	/// builds a fresh wrapper instead of using the matching entry of Pools.
	/// </summary>
	protected Dictionary<String, ProtoEventBoardEventPool>   
											    _dataPools;
	public Dictionary<String, ProtoEventBoardEventPool>   
											    DataPools
	{
		get { return _dataPools; }
		protected set { _dataPools = value; }
	}
	
	/// <summary>
	/// Built one per DataPools entry in Awake, then sorted by start time in OnLootTablesGenerated.
	/// GetNextPool and the fallback loop in SetActivePoolItem depend on that order.
	/// </summary>
	protected EventBoardEventPool[]		_pools; // not entries in the DataPools array, but rather EventBoardEventPool containers for live info
	public EventBoardEventPool[]	Pools
	{
		get { return _pools; }
		protected set { _pools = value; }
	}
	
	/// <summary>
	/// Event proto records, searched one by one by eventID in GetEventDataById.
	/// </summary>
	protected Dictionary<String, ProtoEventBoardEvent>   
											    _dataEvents;
	public Dictionary<String, ProtoEventBoardEvent>   
											    DataEvents
	{
		get { return _dataEvents; }
		protected set { _dataEvents = value; }
	}
	
	/// <summary>
	/// OnQuestEvent sets this flag when the current event's quest reports. Update consumes it only
	/// once no dialogs are queued, so CheckMilestoneProgress runs after dialogs clear, and only
	/// once for any number of quest events received in between.
	/// </summary>
	protected bool		_isMilestoneProgressDirty;
	
	/// <summary>
	/// True when some pool is current or inside its item window. Inside this class it becomes false
	/// only when RefreshHasWouldBeActive finds Pools null; ActivateCurrentPoolItem presets it true,
	/// and the public setter lets other code change it.
	/// </summary>
	protected bool		_wouldBeActivePool;
	public bool		WouldBeActivePool
	{
		get { return _wouldBeActivePool; }
		set { _wouldBeActivePool = value; }
	}
	
	// flag to signal we are ready to process events
	protected bool		_initialized;
	public bool			Initialized
	{
		get { return _initialized; }
		protected set { _initialized = value; }
	}
	
	/// <summary>
	/// Stored through InventoryHelper as flag value 1 or 0, not in this class's blob dictionary.
	/// ActivateCurrentPoolItem clears both MOTD flags whenever the event template changes.
	/// </summary>
	public static bool	SawCurrentMOTD
	{
		get { return InventoryHelper.GetFlag(SAW_CURRENT_MOTD_FLAG_NAME) == 1; }
		set { InventoryHelper.SetFlag(SAW_CURRENT_MOTD_FLAG_NAME, value ? 1 : 0); }
	}
	public const String 	SAW_CURRENT_MOTD_FLAG_NAME = "Saw_Current_Event_Board_MOTD";
	
	public static bool	SawReminderMOTD
	{
		get { return InventoryHelper.GetFlag(SAW_REMINDER_MOTD_FLAG_NAME) == 1; }
		set { InventoryHelper.SetFlag(SAW_REMINDER_MOTD_FLAG_NAME, value ? 1 : 0); }
	}
	public const String 	SAW_REMINDER_MOTD_FLAG_NAME = "Saw_Current_Event_Board_Reminder_MOTD";
	
	public const float START_NEW_EVENT_PAN_DISTANCE = 0.15f;
	
	//========================================================================================
	protected SchedulerProcess _currentPoolExpirationSchedulerProcess;
	
	//========================================================================================
	public delegate void NewCurrentPoolHandler(EventBoardEventPool currentPool, EventBoardEventPool lastPool);
	/// <summary>
	/// Raised from ActivateCurrentPoolItem only when the pool or item reference changed. Handlers
	/// receive the new pool, which may be null, and the previous pool.
	/// </summary>
	public static event NewCurrentPoolHandler NewCurrentPool;
	public static void RaiseNewCurrentPool (EventBoardEventPool currentPool, EventBoardEventPool lastPool)
	{
		if (NewCurrentPool != null)
		{
			NewCurrentPool(currentPool, lastPool);
		}
	}
	
	//========================================================================================
	public delegate void NewWouldBeActivePoolHandler(EventBoardEventPool newWouldBeActivePool);
	/// <summary>
	/// Raised by RefreshHasWouldBeActive with the current pool, or with the first pool inside its
	/// item window. It does not fire when no such pool exists.
	/// </summary>
	public static event NewWouldBeActivePoolHandler NewWouldBeActivePool;
	public static void RaiseNewWouldBeActivePool (EventBoardEventPool newWouldBeActivePool)
	{
		if (NewWouldBeActivePool != null)
		{
			NewWouldBeActivePool(newWouldBeActivePool);
		}
	}
	
	//========================================================================================
	public EventBoardManager()
	{
		// The exact-type check keeps a subclass instance from claiming the static Instance.
		if (GetType() == typeof(EventBoardManager))
		{
			Instance = this;
		}
	}
	
	//========================================================================================
	public EventBoardEventPool GetPoolById(String poolId)
	{
		// Pools with null Data are skipped, and the method returns null when no id matches.
		for (int i = 0; i < Pools.Length; ++i)
		{
			EventBoardEventPool pool = Pools[i];
			if ((pool.Data != null) && (String.Compare(pool.Data.id, poolId) == 0))
			{
				return pool;
			}
		}
		return null;
	}
	
	/// <summary>
	/// With no argument, returns the first pool in array order whose item start is still ahead,
	/// giving up with null at a null entry. With a pool, returns the entry after the one with the
	/// same id, or null when that pool is last or absent. Example with sorted item starts at
	/// now-100, now+50 and now+300: no argument gives the second pool, and passing the second gives
	/// the third.
	/// </summary>
	public EventBoardEventPool GetNextPool(EventBoardEventPool pool = null)
	{
		if (pool == null)
		{
			for (int i = 0; i < Pools.Length; ++i)
			{
				if (Pools[i] == null)
				{
					SVDebugLog.SplunkLog("EventBoardManager.GetNextPool Pools[i=" + i + "]=null", String.Empty, String.Empty);
					return null;
				}
				// A non-positive start timestamp is logged as an error, but the pool is still
				// considered.
				if (Pools[i].PoolItemStartTimestamp <= 0)
				{
					SVDebugLog.SplunkLogError("EventBoardManager.GetNextPool returnPoolId=" + Pools[i].Data.id + 
					                          " PoolItemStartTimestamp=" + Pools[i].PoolItemStartTimestamp, String.Empty, String.Empty);
				}
				// The int cast truncates toward zero. A start 0.4 s in the past gives 0 and
				// therefore still counts as not started.
				int hasStarted = (int)SVTime.SecondsUntil(Pools[i].PoolItemStartTimestamp); // negative = in past
				if (hasStarted >= 0 /*hasn't started*/)
				{
					return Pools[i];
				}
			}
			return null;
		}
		
		// Whatever pool follows the matching id is returned with no time check.
		bool foundPool = false;
		foreach(EventBoardEventPool p in Pools)
		{
			if (p.PoolItemStartTimestamp <= 0)
			{
				SVDebugLog.SplunkLogError("EventBoardManager.GetNextPool returnPoolId=" + p.Data.id + 
				                          " PoolItemStartTimestamp=" + p.PoolItemStartTimestamp, String.Empty, String.Empty);
			}
			if (foundPool == true)
			{
				return p;
			}
			if (String.Compare(p.Data.id, pool.Data.id) == 0)
			{
				foundPool = true;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Answers whether any pool would be active right now, for the WouldEventBoardPoolBeActive
	/// expression. A current pool always counts, even if its window has passed.
	/// </summary>
	public void RefreshHasWouldBeActive()
	{
		if (Pools == null)
		{
			SVDebugLog.SplunkLog("EventBoardManager.RefreshHasWouldBeActive Pools=null", String.Empty, String.Empty);
			WouldBeActivePool = false;
			return;
		}
		if (CurrentPool != null)
		{
			WouldBeActivePool = true;
			RaiseNewWouldBeActivePool (CurrentPool);
		}
		else
		{
			// Checks the item window (PoolItemStart/StopTimestamp), not the pool window. The first
			// match in array order wins.
			foreach (EventBoardEventPool pool in Pools)
			{
				int hasStarted = (int)SVTime.SecondsUntil(pool.PoolItemStartTimestamp); // negative = in past
				int hasEnded = (int)SVTime.SecondsUntil(pool.PoolItemStopTimestamp); // negative = in past
				if ((hasStarted <= 0/*started*/) && (hasEnded > 0/*hasn't ended*/))
				{
					WouldBeActivePool = true;
					RaiseNewWouldBeActivePool (pool);
					break;
				}
			}
		}
	}
	
	//========================================================================================
	public void Awake()
	{
		// Pools is sized from DataPools.Values.Count and filled in dictionary enumeration order;
		// sorting waits for OnLootTablesGenerated. The early return for null DataPools also skips
		// blob registration and every event subscription below.
		DataPools = SVProtoDatabase.GetDataByType<ProtoEventBoardEventPool>();
		DataEvents = SVProtoDatabase.GetDataByType<ProtoEventBoardEvent>();
		if (DataPools == null)
		{
			SVDebugLog.SplunkLog("EventBoardManager.Awake DataPools=null", String.Empty, String.Empty);
			return;
		}
		Pools = new EventBoardEventPool[DataPools.Values.Count];
		
		int count = 0;
		foreach(ProtoEventBoardEventPool pool in DataPools.Values)
		{
			Pools[count] = new EventBoardEventPool(pool);
			++count;
		}
		
		// OnDestroy removes these subscriptions; the static events would otherwise keep calling
		// the destroyed component.
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		LootTableManager.LootTablesGenerated += OnLootTablesGenerated;
		SVEngineNotifications.QuestEvent += OnQuestEvent;
		SVLevelManager.LevelUp += OnLevelUp;
	}
	
	private void OnDestroy()
	{
		LootTableManager.LootTablesGenerated -= OnLootTablesGenerated;
		SVEngineNotifications.QuestEvent -= OnQuestEvent;
		SVLevelManager.LevelUp -= OnLevelUp;
		Instance = null;
	}
	
	public void Update()
	{
		// Milestone checks wait until no dialog is queued, and the flag is cleared even when there
		// is no current event, so stale progress is dropped.
		if (_isMilestoneProgressDirty && !DialogManager.Instance.AnyQueuedDialogs())
		{
			if(CurrentEvent != null)
			{
				CurrentEvent.CheckMilestoneProgress();
			}
			_isMilestoneProgressDirty = false;
		}
		
		// check pool timestamp every frame if out of bounds then reset, otherwise track
		if (CurrentPool != null)
		{
			// The current pool is rechecked against its evaluated pool start and its item stop.
			// Before the start, or after the item has ended, full selection runs again. Example:
			// an item stop 2 s ago gives hasEnded -2, so reselection happens this frame.
			int hasStarted = (int)SVTime.SecondsUntil(CurrentPool.PoolStartTimestampEvaluated); // negative = in past
			int hasEnded = (int)SVTime.SecondsUntil(CurrentPool.PoolItemStopTimestamp); // negative = in past
			if (hasStarted > 0/*hasn't started*/ || hasEnded < 0/*already ended*/)
			{
				SetActivePoolItem();
				RefreshHasWouldBeActive();
			}
		}
		else if (QueuedPool != null)
		{
			// With no current pool, a queued pool whose evaluated start has arrived is promoted
			// through SetActivePoolItem.
			int hasStarted = (int)SVTime.SecondsUntil(QueuedPool.PoolStartTimestampEvaluated); // negative = in past
			if (hasStarted <= 0/*has started*/)
			{
				SetActivePoolItem();
				RefreshHasWouldBeActive();
			}
		}
	}
	
	/// <summary>
	/// Cleanup runs before the reference is dropped, so the event can release whatever it holds.
	/// </summary>
	public void CleanupEvent()
	{
		if (CurrentEvent != null)
		{
			CurrentEvent.Cleanup();
			CurrentEvent = null;
		}
	}
	
	/// <summary>
	/// Walks the schedule from the evaluated pool start, adding each item's duration, and picks the
	/// first item whose window, from its start up to start plus duration, contains now. Example:
	/// start now-150 with durations 100 and 100 gives windows -150..-50 and -50..50, so the index
	/// is 1 and the item stop is now+50.
	/// </summary>
	public void CalculateScheduleIndex(EventBoardEventPool pool)
	{
		if (pool == null || pool.PoolSchedule == null)
		{
			ScheduleIndex = -1;
			return;
		}
		long poolItemStartTimestamp = pool.PoolStartTimestampEvaluated;
		int i = 0;
		// When no window contains now, ScheduleIndex stays 0 and the item timestamps keep their
		// earlier values.
		ScheduleIndex = 0;
		foreach (EventBoardEventPoolItem item in pool.PoolSchedule)
		{
			if ((int)SVTime.SecondsUntil(poolItemStartTimestamp) <= 0  && 
				(int)SVTime.SecondsUntil(poolItemStartTimestamp + item.Data.duration) > 0)
			{
				ScheduleIndex = i;
				// Writes the item window onto CurrentPool, not onto the argument. Every caller in
				// this class passes CurrentPool, so they are the same object.
				CurrentPool.PoolItemStartTimestamp = poolItemStartTimestamp;
				CurrentPool.PoolItemStopTimestamp = poolItemStartTimestamp + item.Data.duration;
				break;
			}
			poolItemStartTimestamp += item.Data.duration;
			++i;
		}
	}
	
	/// <summary>
	/// Makes newPool current, or clears everything for null. It selects the item, queues the next
	/// pool and item, replaces the event, arms the timer, refreshes the notification and MOTD
	/// flags, raises NewCurrentPool on change and requests a save. It is called from
	/// SetActivePoolItem and SetCurrentPool.
	/// </summary>
	public void ActivateCurrentPoolItem(EventBoardEventPool newPool)
	{
		// The previous pool, item and event are captured so later steps can tell what changed and
		// whether the template differs.
		EventBoardEventPoolItem oldPoolItem = CurrentPoolItem;
		EventBoardEventPool oldPool = CurrentPool;
		EventBoardEvent lastEvent = CurrentEvent;
		bool needsReset = true;
		WouldBeActivePool = true; // presumption

		// Counts as the same pool when both are null, or both exist with equal proto ids; a null
		// and a non-null pool count as different.
		bool isSamePool = false;
		if (CurrentPool == null && newPool == null)
		{
			isSamePool = true;
		}
		if (CurrentPool != null && newPool != null)
		{
			isSamePool = String.Compare(newPool.Data.id, GetCurrentPoolID()) == 0;
		}
		
		try
		{
			// For the same pool only the item inside it is recomputed. The timer is killed only if
			// the item changed, so refreshing within one item keeps its pending expiry.
			if (isSamePool)
			{
				CalculateScheduleIndex(CurrentPool);
				if (CurrentPool == null)
				{
					CurrentPoolItem = null;
				}
				else
				{
					if (ScheduleIndex >= 0)
					{
						if (ScheduleIndex >= CurrentPool.PoolSchedule.Count)
						{
							SVDebugLog.SplunkLogError("EventBoardManager.ActivateCurrentPoolItem isSamePool=true Pool=" + CurrentPool.Data.id + 
							                     " ScheduleIndex=" + ScheduleIndex + " >= PoolScheduleCount=" + CurrentPool.PoolSchedule.Count, String.Empty, String.Empty);
							CurrentPoolItem = null;
						}
						else
						{
							CurrentPoolItem = CurrentPool.PoolSchedule[ScheduleIndex];
						}
					}
					else
					{
						SVDebugLog.SplunkLogError("EventBoardManager.ActivateCurrentPoolItem isSamePool=true Pool=" + CurrentPool.Data.id + 
						                     " ScheduleIndex=" + ScheduleIndex + " < 0 -- how? pool exists -- pool schedule must not, so no eligible events?", String.Empty, String.Empty);
						CurrentPoolItem = null;
					}
					if (oldPoolItem != CurrentPoolItem && _currentPoolExpirationSchedulerProcess != null)
					{
						_currentPoolExpirationSchedulerProcess.Kill();
						_currentPoolExpirationSchedulerProcess = null;
					}
				}
			}
			else
			{
				// For a different pool the timer is always killed, because it was armed for the
				// old pool's times.
				if (_currentPoolExpirationSchedulerProcess != null)
				{
					_currentPoolExpirationSchedulerProcess.Kill();
					_currentPoolExpirationSchedulerProcess = null;
				}
				// A new pool matching the queued pool is promoted. Because both names now refer to
				// one object, the item window checked next is the one CalculateScheduleIndex may
				// have just written; the queued item is kept only if that window holds now. Queued
				// state is then cleared and recomputed below.
				if (QueuedPool != null && newPool != null && String.Compare(newPool.Data.id, GetQueuedPoolID()) == 0)
				{
					CurrentPool = QueuedPool;
					CalculateScheduleIndex(CurrentPool);
					if (QueuedPoolItem != null && (int)SVTime.SecondsUntil(QueuedPool.PoolItemStartTimestamp) <= 0 && (int)SVTime.SecondsUntil(QueuedPool.PoolItemStopTimestamp) > 0)
					{
						CurrentPoolItem = QueuedPoolItem;
					}
					else if (ScheduleIndex >= 0)
					{
						if (ScheduleIndex >= CurrentPool.PoolSchedule.Count)
						{
							SVDebugLog.SplunkLogError("EventBoardManager.ActivateCurrentPoolItem isSamePool=false QueuedPool Pool=" + CurrentPool.Data.id + 
							                     " ScheduleIndex=" + ScheduleIndex + " >= PoolScheduleCount=" + CurrentPool.PoolSchedule.Count, String.Empty, String.Empty);
							CurrentPoolItem = null;
						}
						else
						{
							CurrentPoolItem = CurrentPool.PoolSchedule[ScheduleIndex];
						}
					}
					else
					{
						SVDebugLog.SplunkLogError("EventBoardManager.ActivateCurrentPoolItem isSamePool=false QueuedPool Pool=" + CurrentPool.Data.id + 
						                     " ScheduleIndex=" + ScheduleIndex + " < 0 -- how? pool exists -- pool schedule must not, so no eligible events?", String.Empty, String.Empty);
						CurrentPoolItem = null;
					}
					QueuedPool = null;
					QueuedPoolItem = null;
				}
				else
				{
					// Any other pool, including null, simply becomes current.
					CurrentPool = newPool;
					if (CurrentPool != null)
					{
						CalculateScheduleIndex(CurrentPool);
						if (ScheduleIndex >= 0)
						{
							if (ScheduleIndex >= CurrentPool.PoolSchedule.Count)
							{
								SVDebugLog.SplunkLogError("EventBoardManager.ActivateCurrentPoolItem isSamePool=false Pool=" + CurrentPool.Data.id + 
								                     " ScheduleIndex=" + ScheduleIndex + " >= PoolScheduleCount=" + CurrentPool.PoolSchedule.Count, String.Empty, String.Empty);
								CurrentPoolItem = null;
							}
							else
							{
								CurrentPoolItem = CurrentPool.PoolSchedule[ScheduleIndex];
							}
						}
						else
						{
							SVDebugLog.SplunkLogError("EventBoardManager.ActivateCurrentPoolItem isSamePool=false Pool=" + CurrentPool.Data.id + 
							                     " ScheduleIndex=" + ScheduleIndex + " < 0 -- how? pool exists -- pool schedule must not, so no eligible events?", String.Empty, String.Empty);
							CurrentPoolItem = null;
						}
					}
					else
					{
						CurrentPoolItem = null;
					}
				}
			}
		}
		catch (Exception)
		{
		}
		
		// The queued pool is the one after the current pool in sorted order; with no current pool,
		// it is the first pool that has not started.
		QueuedPool = GetNextPool(CurrentPool);
		if (QueuedPool != null && IsFeatureActive())
		{
			int currentPoolScheduleCount = (CurrentPool != null && CurrentPool.PoolSchedule != null) ? CurrentPool.PoolSchedule.Count : 0;
			try
			{
				// When the current item is last in its schedule, or the schedule has one item or
				// none, the first item of the queued pool is queued; otherwise the next item of
				// the current pool. Example: with 3 items, index 1 takes
				// CurrentPool.GetNextPoolItem(1), and index 2 takes QueuedPool.PoolSchedule[0].
				QueuedPoolItem = (ScheduleIndex == (currentPoolScheduleCount - 1) || currentPoolScheduleCount <= 1) ? QueuedPool.PoolSchedule[0] : CurrentPool.GetNextPoolItem(ScheduleIndex);
			}
			catch (Exception)
			{
			}
		}
		
		if (QueuedPool == null)
		{
			SVDebugLog.SplunkLogError("EventBoardManager.ActivateCurrentPoolItem newPool=" + (newPool != null ? newPool.Data.id : "null") + 
			                          " QueuedPool=null -- time warped past last pool?", String.Empty, String.Empty);
		}
		
		// The old event is cleaned up before the new one is built, even when the template is the
		// same.
		CleanupEvent();
		
		// A false result from AssignQuest means no quest fits. The event is then marked
		// Unqualified below and still activated, and OnLevelUp retries it through
		// UpdateEligibility.
		CurrentEvent = CurrentPoolItem == null ? null : new EventBoardEvent(GetEventDataById(CurrentPoolItem.Template));
		if (CurrentEvent != null)
		{
			needsReset = CurrentEvent.AssignQuest();
		}
		
		EventBoardEvent nextEvent = new EventBoardEvent();
		if (QueuedPool != null && QueuedPoolItem == null)
		{
			nextEvent = QueuedPoolItem == null ? null : new EventBoardEvent(GetEventDataById(QueuedPoolItem.Template));
			if (nextEvent != null)
			{
				nextEvent.AssignQuest();
			}
		}
		
		if (CurrentEvent != null)
		{
			if (!needsReset)
			{
				CurrentEvent.Unqualified = true;
				SVDebugLog.SplunkLogError("EventBoardManager.ActivateCurrentPoolItem CurrentEvent=" + CurrentEvent.Data.id + " no valid quests", String.Empty, String.Empty);
			}
			CurrentEvent.Activate();
		}
		else
		{
			// With no usable event, the pool and item are cleared as well, so nothing is left
			// current.
			CurrentPool = null;
			CurrentPoolItem = null;
			CurrentEvent = null;
		}
		// A timer is armed only when none survived the steps above. The seconds remaining are
		// converted to milliseconds: 90.5 s gives 90500. With no current pool, the timer targets
		// the queued item's start instead of the current item's stop.
		if (_currentPoolExpirationSchedulerProcess == null)
		{
			if (CurrentPool != null)
			{
				Scheduler scheduler = SchedulerManager.Instance.Scheduler();
				float remainder = SVTime.SecondsUntil(CurrentPool.PoolItemStopTimestamp);
				_currentPoolExpirationSchedulerProcess = scheduler.CancellableOneTimeCallbackRelative((long)(remainder * 1000.0f), OnCurrentPoolExpired);
			}		
			else if (QueuedPool != null)
			{
				Scheduler scheduler = SchedulerManager.Instance.Scheduler();
				float remainder = SVTime.SecondsUntil(QueuedPool.PoolItemStartTimestamp);
				_currentPoolExpirationSchedulerProcess = scheduler.CancellableOneTimeCallbackRelative((long)(remainder * 1000.0f), OnCurrentPoolExpired);
			}
		}
		RefreshNotifs();
		
		// allow the MOTD to show again if necessary
		if (CurrentEvent != null)
		{
			// MOTD flags reset only when the template differs from the previous item's, so an item
			// change that keeps the template leaves them as they were.
			if((lastEvent != null) && (String.Compare(CurrentPoolItem.Template, oldPoolItem.Template) == 0))
			{
				// same template so don't reset
			}
			else
			{
				SawCurrentMOTD = false;
				SawReminderMOTD = false;
				WouldBeActivePool = true;
			}
		}	
			
		{
			// References are compared, so re-activating the same pool and item objects raises
			// nothing.
			if ((oldPool != CurrentPool) || (oldPoolItem != CurrentPoolItem))
			{
				RaiseNewCurrentPool(CurrentPool, oldPool); // tell the event scorecard that stuff has changed and it needs to decide on swapping events
			}
		}
		
		// The would-be-active state is refreshed after any clearing above, then a save is
		// requested so the new ids persist.
		RefreshHasWouldBeActive();
		SVGameManager.RequestSaveUserBlob();
	}
	
	/// <summary>
	/// Schedules the new-event local notification at the queued pool's item start, tagged with the
	/// type stat of a temporary event built from the queued item's template. The notification is
	/// removed when there is no queued pool or no queued item.
	/// </summary>
	public void RefreshNotifs()
	{
		EventBoardEvent nextEvent = new EventBoardEvent();
		if (QueuedPool != null)
		{
			nextEvent = QueuedPoolItem == null ? null : new EventBoardEvent(GetEventDataById(QueuedPoolItem.Template));
			if (nextEvent != null)
			{
				nextEvent.AssignQuest();
			}
		}
		if (nextEvent != null && QueuedPool != null)
		{
			String msg = ZLoc.T("App", "Event_Board_New_Event");
			LocalNotif newEventNotif = new LocalNotif(NEW_EVENT_NOTIF_KEY, 1,
				msg, QueuedPool.PoolItemStartTimestamp, "event_feature", "starting", nextEvent.GetEventTypeStat(), null, null);
			LocalNotificationManager.Instance.SetLocalNotification(newEventNotif);
		}
		else
		{
			LocalNotificationManager.Instance.RemoveLocalNotification(NEW_EVENT_NOTIF_UNIQUE_ID);
		}
	}
	
	/// <summary>
	/// Retries quest assignment only for an event marked Unqualified. On success it sets
	/// NowQualified and restarts the event through Cleanup and then Activate.
	/// </summary>
	public void UpdateEligibility()
	{
		if (CurrentEvent != null && CurrentEvent.Unqualified)
		{
			bool isQualified = CurrentEvent.AssignQuest();
			if (isQualified)
			{
				CurrentEvent.NowQualified = true;
				CurrentEvent.Cleanup();
				CurrentEvent.Activate();
			}
		}
	}
	
	/// <summary>
	/// Builds a new wrapper from the proto data instead of taking the matching entry of Pools, so
	/// the activated pool is a different object. An unknown id activates null.
	/// </summary>
	public void SetCurrentPool(String poolId) // DEBUG
	{
		EventBoardEventPool pt = null;
		foreach (ProtoEventBoardEventPool t in DataPools.Values)
		{
			if (t.id == poolId)
			{
				pt = new EventBoardEventPool(t);
				break;
			}
		}
		
		ActivateCurrentPoolItem(pt);
	}
	
	/// <summary>
	/// Chooses what should be current, tried in this order. A current pool still inside its item
	/// window only gets repairs. A current pool past its item but still inside its pool window is
	/// reactivated. A queued pool inside its window is promoted. Otherwise the first pool in sorted
	/// order whose pool window holds now is activated, or null if none does.
	/// </summary>
	public void SetActivePoolItem()
	{
		// Below the unlock level, everything is cleared through ActivateCurrentPoolItem(null).
		if (IsFeatureActive() == false)
		{
			ActivateCurrentPoolItem(null);
			return;
		}
		if (Pools == null)
		{
			SVDebugLog.SplunkLog("EventBoardManager.SetActivePoolItem Pools=null", String.Empty, String.Empty);
			return;
		}
		
		if ((CurrentPool != null) &&
			string.Compare(CURRENT_POOL_ID_KEY, String.Empty) != 0 &&
			(int)SVTime.SecondsUntil(CurrentPool.PoolItemStartTimestamp) <= 0 && 
			(int)SVTime.SecondsUntil(CurrentPool.PoolItemStopTimestamp) > 0)
		{
			if (string.Compare(GetCurrentPoolItemID(), String.Empty) == 0) // new time, new pool, no current poolitem - regressed state, fix it by assigning the new event 
			{
				ActivateCurrentPoolItem(IsFeatureActive() ? CurrentPool: null);
			}
			if (string.Compare(GetQueuedPoolID(), String.Empty) == 0)
			{
				QueuedPool = GetNextPool(CurrentPool);
			}
			// Uses the same queued-item rule as ActivateCurrentPoolItem: the first item of the
			// queued pool after the last current item, otherwise the next current item.
			if (QueuedPoolItem == null)
			{
				if (QueuedPool != null)
				{
					int currentPoolScheduleCount = (CurrentPool != null && CurrentPool.PoolSchedule != null) ? CurrentPool.PoolSchedule.Count : 0;
					QueuedPoolItem = (ScheduleIndex == (currentPoolScheduleCount - 1) || currentPoolScheduleCount <= 1) ? QueuedPool.PoolSchedule[0] : CurrentPool.GetNextPoolItem(ScheduleIndex);
				}
				else
				{
					SVDebugLog.SplunkLogError("EventBoardManager.SetActivePoolItem QueuedPool=null", String.Empty, String.Empty);
				}
			}
			RefreshHasWouldBeActive();
			RefreshNotifs();
			if (CurrentEvent != null)
			{
				// The session boost is offered on each pass through this branch, so Update, timer
				// and level-up calls all give it a chance.
				CurrentEvent.TryActivateSessionBoost();
			}
		}
		else if ((CurrentPool != null) &&
				 string.Compare(CURRENT_POOL_ID_KEY, String.Empty) != 0 &&
				 (int)SVTime.SecondsUntil(CurrentPool.PoolStartTimestampEvaluated) < 0 &&
				 (int)SVTime.SecondsUntil(CurrentPool.PoolStopTimestampEvaluated) > 0)
		{
			// Reached when the item window has passed but the pool window still holds now.
			// Reactivating the same pool makes ActivateCurrentPoolItem pick the item that now
			// contains the time.
			ActivateCurrentPoolItem(CurrentPool);
		}
		else if ((QueuedPool != null) &&
				 string.Compare(QUEUED_POOL_ID_KEY, String.Empty) != 0 &&
				 (int)SVTime.SecondsUntil(QueuedPool.PoolStartTimestampEvaluated) < 0 &&
				 (int)SVTime.SecondsUntil(QueuedPool.PoolStopTimestampEvaluated) > 0)
		{
			// ActivateCurrentPoolItem recognizes the queued pool by id and may keep the queued
			// item.
			ActivateCurrentPoolItem(QueuedPool);
		}
		// Potentially, nothing is active so set the pool to null. I check for all of the pools first because when switching between the last pool and
		//  the new current pool, falling back on something that isn't null creates a problem.
		else
		{
			// The pool window, not the item window, decides here, and the first match in sorted
			// order wins. The start test is <= 0 while the branches above use < 0, so a pool
			// starting this very second is still picked here.
			foreach (EventBoardEventPool pool in Pools)
			{
				if ((int)SVTime.SecondsUntil(pool.PoolStartTimestampEvaluated) <= 0 &&
					(int)SVTime.SecondsUntil(pool.PoolStopTimestampEvaluated) > 0)
				{
					ActivateCurrentPoolItem(IsFeatureActive() ? pool : null);
					return;
				}
			}
			
			// No pool window contains now, so everything is cleared.
			ActivateCurrentPoolItem(null);
		}
	}
	
	/// <summary>
	/// Opens at most one dialog and returns it. It returns null when that dialog is already open,
	/// the event data is missing, or the type matches no case. The FTUE dialog takes priority, then
	/// the no-event dialog, then the dialog for the current event type.
	/// </summary>
	public GameObject OpenEventBoardDialog()
	{
		GameObject dialogGameObject = null;
		if (FTUEManager.IsFTUEActive())
		{
			if (!SVUIManager.Instance.IsDialogByNameOpened((String)SVProtoDatabase.GetSetting(EVENT_BOARD_FTUE_DIALOG_ID_SETTING_KEY)))
			{
				dialogGameObject = SVUIManager.Instance.OpenDialogByName((String)SVProtoDatabase.GetSetting(EVENT_BOARD_FTUE_DIALOG_ID_SETTING_KEY));
			}
			return dialogGameObject;
		}
		if (CurrentEvent == null)
		{
			if (!SVUIManager.Instance.IsDialogByNameOpened((String)SVProtoDatabase.GetSetting(EVENT_BOARD_NO_EVENT_DIALOG_ID_SETTING_KEY)))
			{
				dialogGameObject = SVUIManager.Instance.OpenDialogByName((String)SVProtoDatabase.GetSetting(EVENT_BOARD_NO_EVENT_DIALOG_ID_SETTING_KEY));
			}
			return dialogGameObject;
		}
		if (CurrentEvent.Data == null)
		{
			SVDebugLog.SplunkLog("EventBoardManager.OpenEventBoardDialog CurrentEvent.Data=null", String.Empty, String.Empty);
			return null;
		}
		switch(CurrentEvent.Data.type)
		{
		case EventBoardType.BONUS:
			if (!SVUIManager.Instance.IsDialogByNameOpened((String)SVProtoDatabase.GetSetting(EVENT_BOARD_BONUS_EVENT_DIALOG_ID_SETTING_KEY)))
			{
				dialogGameObject = SVUIManager.Instance.OpenDialogByName((String)SVProtoDatabase.GetSetting(EVENT_BOARD_BONUS_EVENT_DIALOG_ID_SETTING_KEY));
			}
			break;
		case EventBoardType.GOAL:
			if (!SVUIManager.Instance.IsDialogByNameOpened((String)SVProtoDatabase.GetSetting(EVENT_BOARD_GOAL_EVENT_DIALOG_ID_SETTING_KEY)))
			{
				dialogGameObject = SVUIManager.Instance.OpenDialogByName((String)SVProtoDatabase.GetSetting(EVENT_BOARD_GOAL_EVENT_DIALOG_ID_SETTING_KEY));
			}
			break;
		case EventBoardType.BOOSTED_GOAL:
			if (!SVUIManager.Instance.IsDialogByNameOpened((String)SVProtoDatabase.GetSetting(EVENT_BOARD_BOOSTED_GOAL_EVENT_DIALOG_ID_SETTING_KEY)))
			{
				dialogGameObject = SVUIManager.Instance.OpenDialogByName((String)SVProtoDatabase.GetSetting(EVENT_BOARD_BOOSTED_GOAL_EVENT_DIALOG_ID_SETTING_KEY));
			}
			break;
		}

		return dialogGameObject;
	}
	
	
	//-- Static ----
	//========================================================================================
	public static object IsEventBoardEventActive(ProtoExpressionEvalContext evalContext, object[] args)
	{
		// In the editor, or without an instance, returns false before the arguments are checked.
		if (evalContext.IsEditor || Instance == null)
		{
			return false;
		}

		ProtoExpression.CheckArgCount("IsEventBoardEventActive", args, "eventType");
		String eventTypeStr = (String) args[0];
		
		// Enum.Parse is case-sensitive here and throws on a name that EventBoardType does not
		// define.
		EventBoardType eventType = (EventBoardType) Enum.Parse(typeof(EventBoardType), eventTypeStr);
		
		if (Instance.CurrentEvent == null)
		{
			return false;
		}
		if (Instance.CurrentEvent.Data == null)
		{
			SVDebugLog.SplunkLog("EventBoardManager.IsEventBoardEventActive Instance.CurrentEvent.Data=null", String.Empty, String.Empty);
			return false;
		}
		return Instance.CurrentEvent.Data.type == eventType;
	}
	
	//========================================================================================
	public static object GetEndTime(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (evalContext.IsEditor || Instance == null)
		{
			return -1;
		}
		// Returns the current item's stop timestamp, not the pool's, or -1 when there is no
		// current pool.
		return Instance.CurrentPool != null ? Instance.CurrentPool.PoolItemStopTimestamp : -1;
	}
	
	//========================================================================================
	public static object WouldEventBoardPoolBeActive(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (evalContext.IsEditor || Instance == null)
		{
			return false;
		}
		return Instance.WouldBeActivePool; // this could have changed for a different reason
	}
	
	public static object HasSeenCurrentEventBoardMOTD(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (evalContext.IsEditor || Instance == null)
		{
			return false;
		}
		
		ProtoExpression.CheckArgCount("HasSeenCurrentEventBoardMOTD", args);
		
		// With no current event, true is returned, so nothing counts as unseen.
		if (Instance.CurrentEvent == null)
		{
			return true;
		}
		return SawCurrentMOTD;
		
	}
	
	//========================================================================================
	public bool IsFeatureActive()
	{
		// Example with the setting at 12: level 11 gives false, and level 12 gives true.
		int requiredLevel = GetUnlockLevel();
		return SVLevelManager.Instance.Level >= requiredLevel;
	}
	
	public int GetUnlockLevel()
	{
		// The unboxing cast requires the setting to be stored as a boxed int; any other boxed type
		// throws.
		return (int) SVProtoDatabase.GetSetting(EVENT_BOARD_LEVEL_REQUIRED_SETTING_KEY);
	}
	
	//========================================================================================
	private ProtoEventBoardEvent GetEventDataById(String id)
	{
		// Any exception during the scan, such as DataEvents being null, ends in null, just like a
		// missing id.
		try
		{
			foreach (ProtoEventBoardEvent data in DataEvents.Values)
			{
				if (String.Compare(data.eventID, id) == 0)
				{
					return data;
				}
			}
			return null;
		}
		catch (System.Exception)
		{
			// bad data or empty event id slot, just eat exception and continue
			return null;
		}
	}
	
	private void OnCurrentPoolExpired(SchedulerProcess schedulerProcess)
	{
		// When the timer fires, full selection runs again, which moves on to the next item or
		// promotes the queued pool.
		SetActivePoolItem();
	}
	
	/// <summary>
	/// Builds the missing schedules, sorts Pools and selects the active item. Initialized is set
	/// only afterwards, so it means the first selection has run. Each time the event is raised, the
	/// pools are sorted and selected again.
	/// </summary>
	private void OnLootTablesGenerated()
	{
		// cache what's valid
		foreach(EventBoardEventPool pool in Pools)
		{
			if (pool.PoolSchedule == null)
			{
				pool.SortPoolItemSchedule();
			}
			if (pool.PoolItemStartTimestamp <= 0)
			{
				SVDebugLog.SplunkLogError("EventBoardManager.OnLootTablesGenerated poolId=" + pool.Data.id + " PoolItemStartTimestamp=" + pool.PoolItemStartTimestamp, String.Empty, String.Empty);
			}
		}
		// Sorting must come before SetActivePoolItem, because GetNextPool and the fallback loop
		// take pools in array order.
		Array.Sort(Pools, new EventBoardEventPoolStartTimeSorter());
		SetActivePoolItem();
		
		// NOTE: after processing all these events we are ready to go
		Initialized = true;
	}
	
	private void OnQuestEvent(String questId, SVQuestEventType eventType)
	{
		// NOTES: This should come in right away
		//        We need to track progress action for engine and update milestone progress
		//        We need to watch for level up to be able to get through milestones quickly for quest gating progress/completed handling
		if (CurrentEvent != null && CurrentEvent.Data != null && CurrentEvent.Quest != null && CurrentEvent.Quest.id != null && questId == CurrentEvent.Quest.id)
		{
			// Only the current event's quest is counted. PROGRESS events are recorded as a stat,
			// and every matching event type marks milestones dirty for Update.
			if (eventType == SVQuestEventType.PROGRESS)
			{
				StatManager.Instance.TrackCount("game_actions", "event_board", CurrentEvent.GetEventTypeStat(), "action", "progress", 1);
			}
			_isMilestoneProgressDirty = true;
		}
	}
	
	private void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
		// The unqualified event is retried first, and full selection runs only when nothing is
		// current, which also covers the level that unlocks the feature.
		UpdateEligibility();
		if (CurrentPool == null || CurrentPoolItem == null)
		{
			SetActivePoolItem();
		}
	}
	
	public BlobSaveDictionary GetBlobDataToSave()
	{
		// Ids are stored as strings, empty when unset, together with the schedule index. The pool
		// and the event add their own entries to the same dictionary, so their keys share one
		// namespace with these.
		BlobSaveDictionary dict = new BlobSaveDictionary();
		
		dict.Add(CURRENT_POOL_ID_KEY, GetCurrentPoolID());
		dict.Add(QUEUED_POOL_ID_KEY, GetQueuedPoolID());
		if (CurrentPool != null)
		{
			CurrentPool.AddBlobDataToSave(dict);
		}
		
		dict.Add(CURRENT_POOL_ITEM_KEY, GetCurrentPoolItemID());
		dict.Add(QUEUED_POOL_ITEM_ID_KEY, GetQueuedPoolItemID());
		dict.Add(SCHEDULE_INDEX_KEY, ScheduleIndex);
		
		if (CurrentEvent != null)
		{
			CurrentEvent.AddBlobDataToSave(dict);
		}
		
		return dict;
	}
	
	/// <summary>
	/// Restores in a fixed order: schedule index, pools by id, the current item from the saved
	/// index, the queued item by id, and last the event's own state. It neither calls
	/// ActivateCurrentPoolItem nor arms the timer; SetActivePoolItem, called from Update and
	/// OnLootTablesGenerated, brings the state back in line with the clock.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> blobData)
	{
		String currentPoolID = blobData.GetOrDefault(CURRENT_POOL_ID_KEY, String.Empty);
		String queuedPoolID = blobData.GetOrDefault(QUEUED_POOL_ID_KEY, String.Empty);
		String currentPoolItemID = blobData.GetOrDefault(CURRENT_POOL_ITEM_KEY, String.Empty);
		String queuedPoolItemID = blobData.GetOrDefault(QUEUED_POOL_ITEM_ID_KEY, String.Empty);
		
		ScheduleIndex = blobData.GetOrDefault(SCHEDULE_INDEX_KEY, 0);
		
		if (Pools == null)
		{
			SVDebugLog.SplunkLog("EventBoardManager.RestoreFromBlobData Pools=null", String.Empty, String.Empty);
			RefreshHasWouldBeActive();
			return;
		}
		
		for (int i = 0; i < Pools.Length; ++i)
		{
			if (String.Compare(Pools[i].Data.id, currentPoolID) == 0)
			{
				CurrentPool = Pools[i];
				// The pool matching the saved current id also restores its own blob entries from
				// the same dictionary.
				CurrentPool.RestoreFromBlobData(blobData);
			}
			if (Pools[i].Data.id == queuedPoolID)
			{
				QueuedPool = Pools[i];
			}
		}
		
		// The saved item id is only checked for being non-empty. The item itself is taken from the
		// saved ScheduleIndex, not looked up by id.
		if (String.Compare(currentPoolItemID, String.Empty) != 0)
		{
			if (CurrentPool == null)
			{
				SVDebugLog.SplunkLogError("EventBoardManager.RestoreFromBlobData currentPoolItemID=" + currentPoolItemID + 
				                          " != '' but not found in data! (lapsed, data cleanup?)", String.Empty, String.Empty);
				CurrentPoolItem = null;
				CurrentEvent = null;
			}
			else if (CurrentPool.PoolSchedule == null)
			{
				SVDebugLog.SplunkLogError("EventBoardManager.RestoreFromBlobData currentPoolItemID=" + currentPoolItemID + 
				                          " != '' and found in data but PoolSchedule=null", String.Empty, String.Empty);
				CurrentPool = null;
				CurrentPoolItem = null;
				CurrentEvent = null;
			}
			else
			{
				if (ScheduleIndex >= 0)
				{
					if (ScheduleIndex >= CurrentPool.PoolSchedule.Count)
					{
						SVDebugLog.SplunkLogError("EventBoardManager.RestoreFromBlobData  Pool=" + CurrentPool.Data.id + 
						                          " ScheduleIndex=" + ScheduleIndex + " >= PoolScheduleCount=" + CurrentPool.PoolSchedule.Count, String.Empty, String.Empty);
						CurrentPoolItem = null;
						CurrentEvent = null;
					}
					else
					{
						CurrentPoolItem = CurrentPool.PoolSchedule[ScheduleIndex];
						CurrentEvent = new EventBoardEvent(GetEventDataById(CurrentPoolItem.Template));
					}
				}
				else
				{
					SVDebugLog.SplunkLogError("EventBoardManager.RestoreFromBlobData Pool=" + CurrentPool.Data.id + 
					                     " ScheduleIndex=" + ScheduleIndex + " < 0 -- how? pool exists -- pool schedule must not, so no eligible events?", String.Empty, String.Empty);
					CurrentPoolItem = null;
					CurrentEvent = null;
				}
			}
		}
		else
		{
			CurrentPoolItem = null;
			CurrentEvent = null;
		}

		// The queued item is restored only when both the queued pool id and the queued item id
		// were saved, and it is looked up by id in the queued pool.
		if (String.Compare(queuedPoolID, String.Empty) != 0 && String.Compare(queuedPoolItemID, String.Empty) != 0)
		{
			if (QueuedPool == null)
			{
				SVDebugLog.SplunkLogError("EventBoardManager.RestoreFromBlobData queuedPoolID=" + queuedPoolID + 
				                          " != '' but not found in data! (lapsed, data cleanup?)", String.Empty, String.Empty);
				QueuedPoolItem = null;
			}
			else
			{
				QueuedPoolItem = QueuedPool.GetItemById(queuedPoolItemID);
			}
		}
		else
		{
			QueuedPoolItem = null;
		}
		
		if (CurrentEvent != null)
		{
			// The event's state is restored only after the event has been rebuilt from the item's
			// template above.
			CurrentEvent.RestoreFromBlobData(blobData);
		}
		
		// Runs last so that WouldBeActivePool reflects the restored pools.
		RefreshHasWouldBeActive();
	}
}
