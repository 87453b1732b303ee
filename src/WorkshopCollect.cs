/*
 * Binds one placed workshop object to the CraftingManager job queue identified by _workshopId, and
 * exposes its crafting state to bound UI through QueryCurrentState. Awake registers the component
 * for user-blob saving and subscribes to crafting and placement events. RestoreFromBlobData can
 * supply a saved id, and Start then calls Setup either with that id or with a freshly generated
 * unique one. Setup wires a FastFinish component whose pick shows progress, rush costs and ready
 * rewards. From then on, Update polls the state every frame, and crafting events refresh the pick
 * and the cached job times. Static members keep a registry of live instances for lookups, counts
 * and bulk cancellation, and OnDestroy undoes every subscription made in Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;

public class WorkshopCollect : ViewModelBase, IUserBlobCallbacks2, IArtScheduleCallbacks
{
	/// <summary>
	/// Raised only from FinishCraftJob, just before the rewards are spawned; handlers get the job,
	/// not the workshop.
	/// </summary>
	public static event CraftingFinishedHandler CraftingFinished;
	public delegate void CraftingFinishedHandler(CraftingJob job);

	public static void RaiseCraftingFinished(CraftingJob job)
	{
		// The null check skips the call when nothing is subscribed, because invoking a null
		// delegate would throw.
		if (CraftingFinished != null)
		{
			CraftingFinished(job);
		}
	}
	
	/// <summary>
	/// Raised every time GetFastFinishParams is read, so reading that property has this side
	/// effect.
	/// </summary>
	public static event CraftingViewFastFinishHandler CraftingViewFastFinish;
	public delegate void CraftingViewFastFinishHandler(string workshopId, string rewardName, int remainingSeconds);

	public static void RaiseCraftingViewFastFinish(string workshopId, string rewardName, int remainingSeconds)
	{
		if (CraftingViewFastFinish != null)
		{
			CraftingViewFastFinish(workshopId, rewardName, remainingSeconds);
		}
	}

	/// <summary>
	/// When non-empty, StartPick shows this icon on the ready pick instead of the reward item's
	/// icon.
	/// </summary>
	public string CraftingIconOverride;
	/// <summary>
	/// When set, Start uses this instead of the proto instance name as the base for a new unique
	/// id; it has no effect once an id has been restored.
	/// </summary>
	public string OverrideLocationId;
	/// <summary>
	/// Key for every CraftingManager query on this workshop; it is saved under "id".
	/// </summary>
	private string _workshopId;
	/// <summary>
	/// Found or added in Setup, so it stays null until Start has run.
	/// </summary>
	private FastFinish _fastFinish;
	/// <summary>
	/// Cached together with _currentJobEndTime by UpdateCachedTimes and handed to FastFinish
	/// through GetTimes; the two are not live values.
	/// </summary>
	private int _currentJobDuration;
	private long _currentJobEndTime;
	/// <summary>
	/// Saved as "htee"; when false, the HoldToEdit component is removed both on restore and on
	/// art-schedule activation.
	/// </summary>
	private bool _holdToEditEnabled = true; 
	/// <summary>
	/// Saved as "gbu" and set to true only by PerformWorkshopUnlock; it decides which branch
	/// UpdateCurrentState takes for gameboard buildings.
	/// </summary>
	private bool _gameBoardUnlocked;
	private ProtoWorkshop _protoData;
	/// <summary>
	/// Level read from a saved "level" entry; OnEntitiesLoaded applies it once and then resets it
	/// to 0.
	/// </summary>
	private int _overrideLevel;
	/// <summary>
	/// Flipped on every blocked collection, so once the cooldown has expired the out-of-storage
	/// warning shows on every other tap. It is per instance, while the timestamp it works with is
	/// shared by all instances.
	/// </summary>
	private bool alternateShowOutOfStorage = true;

	/// <summary>
	/// Lazily cached from the SVDataScript on the same object, which must be present.
	/// </summary>
	public ProtoWorkshop ProtoData
	{
		get
		{
			if (_protoData == null)
			{
				_protoData = (ProtoWorkshop)GetComponent<SVDataScript>().Data;
			}
			return _protoData;
		}
	}

	/// <summary>
	/// Raised from OnDestroy with the instance that is going away.
	/// </summary>
	public static event System.Action<WorkshopCollect> WorkshopCollectDestroyed;

	public delegate void WorkshopUnlockedCallback();

	public void RaiseWorkshopCollectDestroyed()
	{
		if (WorkshopCollectDestroyed != null)
		{
			WorkshopCollectDestroyed(this);
		}
	}

	/// <summary>
	/// Only the id and the two flags are written here; the upgrade level lives in WorkshopManager.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		return new BlobSaveDictionary
		{
			{ "id", _workshopId },
			{ "htee", _holdToEditEnabled },
			{ "gbu", _gameBoardUnlocked }
		};
	}

	/// <summary>
	/// Missing keys fall back to no id, hold-to-edit enabled and gameboard locked. When this runs
	/// before Start, the restored id makes Start reuse it instead of generating a new one.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		// The key check leaves any earlier _overrideLevel untouched when the entry is absent.
		if (dict.ContainsKey("level"))
		{
			_overrideLevel = dict.GetOrDefault("level", 0);
		}
		_workshopId = dict.GetOrDefault("id", (string)null);
		_holdToEditEnabled = dict.GetOrDefault("htee", true);
		_gameBoardUnlocked = dict.GetOrDefault("gbu", false);

		if (!_holdToEditEnabled)
		{
			DestroyHoldToEdit();
		}
	}

	private void DestroyHoldToEdit()
	{
		HoldToEdit component = GetComponent<HoldToEdit>();
		if (component != null)
		{
			GameObject.Destroy(component);
		}
	}

	/// <summary>
	/// Filled in Setup and emptied in OnDestroy; the static lookups below iterate it. Being a set,
	/// it stays free of duplicates when Setup is called again.
	/// </summary>
	private static HashSet<WorkshopCollect> _workshopInstances = new HashSet<WorkshopCollect>();

	/// <summary>
	/// Every subscription made here is removed again in OnDestroy. OnEntitiesLoaded and
	/// OnPlacementDone also remove themselves after firing, and removing a handler that is already
	/// gone does nothing.
	/// </summary>
	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		SVEngineNotifications.PlacementDone += OnPlacementDone;
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
		CraftingManager.CraftingJobAdded += OnCraftingJobAdded;
		CraftingManager.CraftingJobStarted += OnCraftingJobStarted;
		CraftingManager.CraftingJobReadyToCollect += OnCraftingJobReadyToCollect;
		CraftingManager.CraftingJobCollected += OnCraftingJobCollected;
		CraftingManager.OnCraftingFastFinish += OnCraftingFastFinish;
	}
		
	protected override void OnDestroy()
	{	
		RaiseWorkshopCollectDestroyed();
		_workshopInstances.Remove(this);
		SVEngineNotifications.PlacementDone -= OnPlacementDone;
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		CraftingManager.CraftingJobAdded -= OnCraftingJobAdded;
		CraftingManager.CraftingJobStarted -= OnCraftingJobStarted;
		CraftingManager.CraftingJobReadyToCollect -= OnCraftingJobReadyToCollect;
		CraftingManager.CraftingJobCollected -= OnCraftingJobCollected;
		CraftingManager.OnCraftingFastFinish -= OnCraftingFastFinish;
		base.OnDestroy();
	}

	[Unbindable]
	public void Update()
	{
		// Polling every frame keeps QueryCurrentState current even when no crafting event fires,
		// for example when a job's timer runs out.
		UpdateCurrentState();
	}
		
	/// <summary>
	/// Runs once. With a saved level of 3 outside visit mode, WorkshopManager's level becomes 3 and
	/// _overrideLevel is cleared so it is not applied again.
	/// </summary>
	private void OnEntitiesLoaded()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		if (!SVGameManager.VisitMode && _overrideLevel > 0)
		{
			_level = _overrideLevel;
			_overrideLevel = 0;
		}
	}

	private void Start()
	{
		SVDataScript data = GetComponent<SVDataScript>();
		
		// A new id is generated only when no id was restored. Otherwise the restored id is used,
		// and so is an empty id when the object has no SVDataScript.
		if (data != null && string.IsNullOrEmpty(_workshopId))
		{
			String instanceName = data.ProtoInstanceName;
			
			if (!string.IsNullOrEmpty(OverrideLocationId))
			{
				instanceName = OverrideLocationId;
			}

			// For example, with OverrideLocationId "Forge", the id becomes whatever GetUniqueId
			// returns for "Forge".
			instanceName = CraftingManager.Instance.GetUniqueId(instanceName);
			Setup(instanceName);
		}
		else
		{
			Setup(_workshopId);
		}

		this.Initialize(null);
		// Fills the cached times before the first frame, so FastFinish has values to read right
		// away.
		UpdateCachedTimes();
	}

	/// <summary>
	/// Given to FastFinish as its idle check. None, Working and Locked count as idle; any other
	/// state, such as AllDone, does not.
	/// </summary>
	private void IsIdle(out bool isIdle)
	{
		WorkshopCollectState state = QueryCurrentState;
		isIdle = ( state == WorkshopCollectState.None || 
		           state == WorkshopCollectState.Working ||
		           state == WorkshopCollectState.Locked );
	}
	 
	/// <summary>
	/// Returns the cached values, which change only when UpdateCachedTimes runs.
	/// </summary>
	private void GetTimes(out int duration, out long endTime)
	{
		duration = _currentJobDuration;
		endTime = _currentJobEndTime;
	}

	public long GetTimestampForAllDone()
	{
		return CraftingManager.Instance.GetTimestampUntilAllDone (_workshopId);
	}

	private void UpdateCachedTimes()
	{
		// With no manager or no id, both times are zeroed so FastFinish reads no active job.
		if (CraftingManager.Instance == null || string.IsNullOrEmpty(_workshopId))
		{
			_currentJobDuration = 0;
			_currentJobEndTime = 0;
		}
		else 
		{
			_currentJobDuration = CraftingManager.Instance.GetWorkingJobDurationSeconds(_workshopId);
			_currentJobEndTime = CraftingManager.Instance.GetWorkingJobFinishSeconds(_workshopId);
		}
	}

	/// <summary>
	/// Given to FastFinish as its StartPick callback. The pick shows the first done job's reward
	/// and queues the icons of the other done jobs; nothing changes when there is no done job or
	/// the item is unknown.
	/// </summary>
	private void StartPick()
	{
		if (CraftingManager.Instance == null)
		{
			return;
		}

		ItemManager itemManager = ItemManager.Instance;
		if (itemManager == null)
		{
			return;
		}

		string itemName = CraftingManager.Instance.GetFirstDoneJobReward(this._workshopId);
		if (itemName != null)
		{
			ProtoInventoryItem item = itemManager.GetItem(itemName);
			if (item != null)
			{
				string rewardIcon = !string.IsNullOrEmpty(this.CraftingIconOverride) ? this.CraftingIconOverride : item.Icon;
				_fastFinish.SetupPick(transform, rewardIcon, getQueueIcons());
				_fastFinish.SetupReadyPick(rewardIcon);
			}
		}
	}

    public void Setup(string id)
    {
        // The id is assigned first because SetUniqueID and every callback wired below read it.
        _workshopId = id;
        _fastFinish = gameObject.GetComponent<FastFinish>();

        if (_fastFinish == null)
        {
            _fastFinish = gameObject.AddComponent<FastFinish>();
        }
		
		if (SVGameManager.VisitMode)
		{
			// In visit mode the pick is hidden, although the callbacks are still wired.
			_fastFinish.HideGuitarPick = true;
		}
		
        if (_fastFinish != null)
        {
			// Sets a fixed starting icon and routes taps on the pick to HandleTap.
			_fastFinish.SetupPick(transform, "KettleBellCraftable_02_Icon", HandleTap);
            _fastFinish.SetUniqueID(_workshopId, string.Empty);
            _fastFinish.OnFastFinish = OnPayToRush;
            _fastFinish.IsIdle = IsIdle;
            _fastFinish.GetTime = GetTimes;
			_fastFinish.StartPick = StartPick;
        }

        _workshopInstances.Add(this);
        
        // When the proto's destroy expression is true, the whole object is destroyed, and
        // OnDestroy then removes it from the registry again.
        if (this.ProtoData.gameboardDestroyExpression.EvaluateOrDefault(false))
        {
        	GameObject.Destroy(gameObject);
        }
    }
    
    #region State Queries

    WorkshopCollectState _state;
	public const string CURRENT_STATE_PROPERTY_NAME = "QueryCurrentState";
	public WorkshopCollectState QueryCurrentState { get { return _state; } }

	protected const string OUT_OF_STORAGE_TAP_TOASTER_COOLDOWN_SETTINGS_KEY = "CraftingStorageToasterCooldown";
	protected const string MAX_DONE_JOBS_SETTINGS_KEY = "CraftingMaxDoobers";

	/// <summary>
	/// Shared by all instances, so the out-of-storage cooldown is global; 0 means the warning has
	/// never been shown.
	/// </summary>
	protected static long _showedOutOfStorageTapTimestamp = 0;

	public void UpdateCurrentState()
	{
		// Locks a gameboard building that is not unlocked and whose unlock expression is false. If
		// that expression is true but the building has not been unlocked, neither branch runs and
		// the state stays as it was.
		if (ProtoData.isGameboardBuilding && 
		    !_gameBoardUnlocked && 
		    !ProtoData.gameboardUnlockExpression.EvaluateOrDefault(true) &&
		    _state != WorkshopCollectState.Locked)
		{
			_state = WorkshopCollectState.Locked;
			NotifyPropertyChanged(CURRENT_STATE_PROPERTY_NAME);			
		}
		else if (!ProtoData.isGameboardBuilding ||
		    (ProtoData.isGameboardBuilding && _gameBoardUnlocked))
		{
			// Cached times are refreshed only when the manager reports a different state, not on
			// every frame.
			WorkshopCollectState newState = CraftingManager.Instance.GetState(_workshopId);		
			if (newState != _state)
			{
				_state = newState;
				NotifyPropertyChanged(CURRENT_STATE_PROPERTY_NAME);
				UpdateCachedTimes();
			}
		}
	}

	/// <summary>
	/// The replacements stay empty when the working job's item is unknown. The body key depends on
	/// whether elbow grease is unlocked.
	/// </summary>
	public FastFinishParams GetFastFinishParams
	{
		get
		{
			FastFinishParams fastFinishParams = new FastFinishParams();

			ItemManager itemManager = ItemManager.Instance;
			Dictionary<string, object> bodyReplacements = new Dictionary<string, object>();
			string itemName = CraftingManager.Instance.GetWorkingJobReward(this._workshopId);
			if (itemManager != null && itemName != null)
			{
				ProtoInventoryItem item = itemManager.GetItem(itemName);
				if (item != null)
				{
					bodyReplacements["count"] = 1;
					bodyReplacements["itemName"] = item.GetItemName();
					bodyReplacements["silentItem"] = item.GetItemName();
				}
			}
			// Clamped at zero: a job that finished 5 seconds ago gives SecondsUntil of -5, which
			// becomes 0.
			int remainingSeconds = Mathf.Max(0, (int)SVTime.SecondsUntil(CraftingManager.Instance.GetWorkingJobFinishSeconds(_workshopId)));
			RaiseCraftingViewFastFinish(_workshopId, CraftingManager.Instance.GetWorkingJobReward(_workshopId), remainingSeconds);

			bool useElbowGrease = GameExpression.isElbowGreaseUnlocked ();
			string key = useElbowGrease ? "FastFinish_SpeedSeed" : "FastFinish_ReadyCount";
			fastFinishParams.BodyTextLocKey = key;
			fastFinishParams.BodyTextReplacements = bodyReplacements;
			fastFinishParams.ItemDescription = itemName;
			return fastFinishParams;
		}
	}

	public string GetFastFinishCustomPrefab
	{
		get
		{
			string customPrefab = null;

			// Returns null, meaning no custom prefab, unless elbow grease is unlocked.
			if (GameExpression.isElbowGreaseUnlocked ())
			{
				customPrefab = "UI-Prefabs-F2M/ElbowGrease/PickWindowElbowGrease";
			}

			return customPrefab;
		}
	}

	public WorkshopUnlockedCallback getCallback
	{
		get
		{
			return WorkshopUnlockCallback; 
		}
	}

	/// <summary>
	/// If the inventory covers gameboardUnlockCosts, they are deducted and the unlock happens at
	/// once. Otherwise an out-of-resource dialog offers to buy the shortfall with hard currency,
	/// and the cancel delegate does nothing.
	/// </summary>
	void WorkshopUnlockCallback()
	{
		var requiredItems = ProtoData.gameboardUnlockCosts;
		var inventory = InventoryHelper.Currency;

		if (InventoryHelper.CheckItems(requiredItems, inventory))
		{
			InventoryHelper.DeductRequirements(requiredItems, inventory, "workshop_gameboard_unlock");

			// Economy tracking for the direct payment runs only while GameOfChanceManager has an
			// instance; the deduction and the unlock happen either way.
			if (GameOfChanceManager.Instance != null)
			{
				foreach (var requiredItem in requiredItems)
				{
					StatManager.Instance.TrackEconomy (-requiredItem.Value, requiredItem.Key, "outflow", "workshop_gameboard_unlock", this._workshopId);
				}
			}
			PerformWorkshopUnlock();
		}
		else
		{
			// The dialog describes only the first cost entry, so the cost list needs at least one
			// entry.
			string soloRequirementName = requiredItems[0].Key;
			var requiredItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(soloRequirementName);
			int buyThroughAmount = InventoryHelper.GetRemainingItemsCost(requiredItems, inventory);

			string titleText = OutOfResourceDialog.GetTitleText(requiredItem.GetItemNameToken(2));
			var remainingItems = InventoryHelper.GetRemainingItems(requiredItems, inventory);

			OutOfResourceDialog.Open(titleText, requiredItem.GetItemDescription(), requiredItem.icon, 
				remainingItems[requiredItem.id].ToStringInvariant(),
				ZLoc.T("App", "BuyEm"), 
				buyThroughAmount.ToStringInvariant(),
				delegate
				{
					string hardCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
					InventoryHelper.ConfirmCurrencyDeduction(hardCurrency, buyThroughAmount, inventory, "workshop_gameboard_unlock", 
						() =>
						{
							// The balance is checked again when the purchase is confirmed; if it
							// is short, a need-more-premium notification is raised and nothing is
							// deducted.
							if (inventory.GetCount(hardCurrency) < buyThroughAmount)
							{
								SVEngineNotifications.RaiseNeedMorePremiumCurrency ("workshop_gameboard_unlock", this.ProtoData.id, buyThroughAmount);
							}
							else
							{
								InventoryHelper.DeductRequirements(requiredItems, inventory, "workshop_gameboard_unlock");
								StatManager.Instance.TrackEconomy(-buyThroughAmount, "key", "outflow", "buythrough_resources", "workshop_gameboard_unlock", this.ProtoData.id, requiredItem.id);
								PerformWorkshopUnlock();
							}
						});
				},
				delegate { });
		}

	}

	/// <summary>
	/// Requests a save so "gbu" is stored; the next UpdateCurrentState then takes its state from
	/// the manager instead of Locked.
	/// </summary>
	void PerformWorkshopUnlock()
	{
		_gameBoardUnlocked = true;
		SVGameManager.RequestSaveUserBlob();
	}


	void OnPayToRush(int remainingSeconds, int totalSeconds, int finishCost)
	{
		// A finish cost of 0 means paying one unit of "elbowgrease"; otherwise the rush is paid in
		// hard currency at FastFinish's current cost.
		string idealFinishCurrency = (finishCost == 0)?("elbowgrease"):(GameProtoDatabase.GetHardCostCurrencyName());
		int idealFinishCost = (finishCost == 0)?(1):(_fastFinish.GetFastFinishCost());
		
		Vector3 screenPosition = transform.position;
		if (_fastFinish != null && _fastFinish.Pick != null && _fastFinish.Pick.Icon != null)
		{
			screenPosition = _fastFinish.Pick.Icon.transform.position;
		}
		
		// If the manager refuses the finish, the method returns early and no particle plays.
		if (CraftingManager.Instance != null && !CraftingManager.Instance.PerformFastFinish(_workshopId, screenPosition, idealFinishCost, idealFinishCurrency))
		{
			return;
		}
		
		SpawnParticle(idealFinishCurrency == "elbowgrease");
	}

	/// <summary>
	/// The callback runs on every path: when there is no manager, on confirm and on cancel. On
	/// confirm it runs before the finish is performed.
	/// </summary>
	public void PopGenericFastFinishDialog(System.Action callback)
	{
		if (CraftingManager.Instance == null)
		{
			if (callback != null) callback();
			return;
		}

		ItemManager itemManager = ItemManager.Instance;
		int accelerationCost = 0;
		ILocalizerToken itemName = null;
		string workingJobReward = CraftingManager.Instance.GetWorkingJobReward(this._workshopId);
		if (itemManager != null && workingJobReward != null)
		{
			ProtoInventoryItem workingJobItem = itemManager.GetItem(workingJobReward);
			if (workingJobItem != null)
			{
				itemName = workingJobItem.GetItemNameToken();
				accelerationCost = workingJobItem.creationAccelerationCashCost;
			}
		}

		string currency = GameProtoDatabase.GetHardCostCurrencyName();
		// The working item's creationAccelerationCashCost is set up in FastFinish, and
		// GetFastFinishCost then gives the amount shown in the dialog and charged by the manager.
		_fastFinish.Setup(currency, accelerationCost);
		int numCrowns = _fastFinish.GetFastFinishCost();
		ILocalizerToken currencyName = ZLoc.TK("App", "Crown", String.Empty, numCrowns);
		string body = ZLoc.T2("Dialogs", "FinishNow_Body", new object[]{ "itemName", itemName, "amount", numCrowns, "currency", currencyName });

		SVGenericDialog.Open(String.Empty, 
			body, 
			ZLoc.T("Dialogs", "FinishNow_Button"),
			() =>
			{
				if (callback != null) callback();

				if (_fastFinish == null)
				{
					return;
				}
			
				_fastFinish.PerformFastFinish();

				Vector3 screenPosition = transform.position;
				if (_fastFinish != null && _fastFinish.Pick != null && _fastFinish.Pick.Icon != null)
				{
					screenPosition = _fastFinish.Pick.Icon.transform.position;
				}
			
				CraftingManager.Instance.PerformFastFinish(_workshopId, screenPosition, numCrowns, currency);
			},
			() =>
			{
				if (callback != null) callback();
			});                
	}

	private bool CancelAll()
	{
		return CraftingManager.Instance.CancelAll(_workshopId);
	}

	/// <summary>
	/// Collects the first job when it is done; otherwise opens the crafting dialog for this
	/// workshop.
	/// </summary>
	public void HandleTap()
	{
		if (CraftingManager.Instance == null)
		{
			return;
		}
	
		CraftingJob job = CraftingManager.Instance.GetFirstJobByName(this._workshopId);
		if (job != null && job.State == CraftingJobState.Done)
		{
			FinishCraftJob(job);
		}
		else
		{
			CraftingDialog dialog = SVUIManager.Instance.OpenCustomDialog<CraftingDialog>();
			dialog.Initialize (this);
		}
	}

	/// <summary>
	/// Collects a done job when there is room for it, and otherwise shows whichever of the storage
	/// warning, the full text or the crafting dialog applies.
	/// </summary>
	public void FinishCraftJob(CraftingJob job, bool showDialog = true, bool isElbowGrease = false, Vector3? overridePosition = null)
	{
		// Jobs from another workshop are logged and ignored.
		if (job.WorkshopName != _workshopId)
		{
			// Something happened and the job was not actually for this workshop.
			SVDebugLog.SplunkLog("WorkshopCollect.FinishCraftJob doing nothing.  jobWorkshopName=" + job.WorkshopName + " != workshopId=" + _workshopId, string.Empty, string.Empty);
			
			return;
		}
		
		bool firstTime = _showedOutOfStorageTapTimestamp == 0;
		// For example, with a 60 second cooldown and the warning last shown 100 seconds ago,
		// SecondsUntil gives -100, which is below -60, so the cooldown has expired.
		bool toasterCooldownExpired = SVTime.SecondsUntil(_showedOutOfStorageTapTimestamp) < -GetStorageToasterCooldown();
		bool showOutOfStorage = (firstTime || (toasterCooldownExpired && alternateShowOutOfStorage));		
    	if (job.CanDooberReward(showOutOfStorage))
    	{
			// The event fires and the rewards spawn before the manager marks the job finished.
			RaiseCraftingFinished(job);
			
    		SpawnDoobers(job, overridePosition);
			SpawnParticle(isElbowGrease);
	        CraftingManager.Instance.Finish(_workshopId, job);
    	}
    	else
    	{
			List<CraftingJob> doneJobs = CraftingManager.Instance.GetJobsByNameAndStates(_workshopId, new CraftingJobState[] {CraftingJobState.Done});
			// Once done jobs reach the max-doobers setting, the building-full text is shown.
			bool isMaxDoneJobs = doneJobs.Count >= GetMaxDoneJobs();
			if (isMaxDoneJobs)
			{
				SpawnFullFlyOffText();
			}
			if (showOutOfStorage)
			{
				_showedOutOfStorageTapTimestamp = SVTime.CurrentUnix();
			}			
    		// The dialog opens only when no warning or full text was shown and the caller allows
    		// dialogs. OnCraftingJobAdded passes false, so automatic collection never opens UI.
    		if ((!showOutOfStorage && !isMaxDoneJobs && showDialog))
    		{
    			// If we don't have room to store, and we didn't show the "Out of Storage" warning, 
    			// immediately show the crafting tray UI
    			CraftingDialog dialog = SVUIManager.Instance.OpenCustomDialog<CraftingDialog>();
				dialog.Initialize (this);
    		}
			alternateShowOutOfStorage = !alternateShowOutOfStorage;
    	}
	}

	public List<CraftingJob> GetCurrentJobs()
	{
		return CraftingManager.Instance.GetJobsByName (_workshopId);
	}

	public List<CraftingJob> GetCurrentFinishedJobs()
	{
		return CraftingManager.Instance.GetJobsByNameAndStates(_workshopId, new CraftingJobState[] {CraftingJobState.Done});
	}

	/// <summary>
	/// The pick icon's position wins over overridePosition, and Vector3.zero is used when neither
	/// exists.
	/// </summary>
	private void SpawnDoobers(CraftingJob job, Vector3? overridePosition)
	{
		Vector3 loc = transform.position;
		Vector3 screenPosition = overridePosition.HasValue ? overridePosition.Value : Vector3.zero;
		if (_fastFinish != null && _fastFinish.Pick != null && _fastFinish.Pick.Icon != null)
		{
			screenPosition = _fastFinish.Pick.Icon.transform.position;
		}

		job.DooberReward(loc, screenPosition, "CraftFinish:"+_workshopId);
	}

	/// <summary>
	/// Plays nothing if either manager is missing; otherwise it picks the elbow-grease or the
	/// normal collect effect.
	/// </summary>
	private void SpawnParticle(bool isElbowGrease = false)
	{
		WorkshopManager wm = WorkshopManager.Instance;
		if (wm == null)
		{
			return;
		}
		SVParticleEffectManager pe = SVParticleEffectManager.Instance;
		if (pe == null)
		{
			return;
		}
		if (!isElbowGrease)
		{
		pe.Play(transform, wm.CollectParticleEffectPrefab, Vector3.zero);
		}
		else
		{
			pe.Play(transform, wm.ElbowGreaseParticleEffectPrefab, Vector3.zero);
		}
	}

	/// <summary>
	/// Needs either a pick icon or an override position; unlike SpawnDoobers, the override wins
	/// here. Only peeked rewards whose name matches job.RewardName produce text.
	/// </summary>
	public void SpawnDooberFlyOffText(CraftingJob job, Vector3? overridePosition = null)
	{
		if (_fastFinish == null || _fastFinish.Pick == null || _fastFinish.Pick.Icon == null)
		{
			if (!overridePosition.HasValue)
			{
				return;
			}
		}

		Vector3 screenPosition = Vector3.zero;
		if (overridePosition.HasValue)
		{
			screenPosition = overridePosition.Value;
		}
		else
		{
			screenPosition = _fastFinish.Pick.Icon != null ? _fastFinish.Pick.Icon.transform.position : _fastFinish.Pick.transform.position;
		}

		Dictionary<string, int> rewardToCount;
		job.dooberBatch.PeekDoobers(false, null, out rewardToCount);
		foreach (KeyValuePair<string, int> kvp in rewardToCount)
		{
			if (kvp.Key != job.RewardName)
			{
				continue;
			}
			string text = ZLoc.T2("App", "doober_positive", new object[]{ "count", kvp.Value, "thing", ZLoc.TK("Item", kvp.Key + "_name", String.Empty, kvp.Value)});
			SVFlyOffTextManager.Instance.SpawnText(text, screenPosition, 2.5f, 0, _fastFinish.Pick != null ? _fastFinish.Pick.transform.parent : null);
		}
	}

	/// <summary>
	/// Uses the same position rules as SpawnDooberFlyOffText and shows the building-full text,
	/// attached under the pick's parent when there is a pick.
	/// </summary>
	public void SpawnFullFlyOffText(Vector3? overridePosition = null)
	{		
		if (_fastFinish == null || _fastFinish.Pick == null || _fastFinish.Pick.Icon == null)
		{
			if (!overridePosition.HasValue)
			{
				return;
			}
		}
		
		Vector3 screenPosition = Vector3.zero;		
		if (overridePosition.HasValue)
		{
			screenPosition = overridePosition.Value;
		}
		else
		{
			screenPosition = _fastFinish.Pick.Icon != null ? _fastFinish.Pick.Icon.transform.position : _fastFinish.Pick.transform.position;
		}
		
		string text = ZLoc.T2("App", "crafting_building_full");
		// This local named transform hides the component's own transform inside the method.
		Transform transform = _fastFinish != null && _fastFinish.Pick != null ? _fastFinish.Pick.transform.parent : null;
		SVFlyOffTextManager.Instance.SpawnText(text, screenPosition, 2.5f, 0, transform);
	}

	/// <summary>
	/// Same as SpawnFullFlyOffText but with the slot-full text.
	/// </summary>
	public void SpawnSlotsFullFlyOffText(Vector3? overridePosition = null)
	{		
		if (_fastFinish == null || _fastFinish.Pick == null || _fastFinish.Pick.Icon == null)
		{
			if (!overridePosition.HasValue)
			{
				return;
			}
		}
		
		Vector3 screenPosition = Vector3.zero;		
		if (overridePosition.HasValue)
		{
			screenPosition = overridePosition.Value;
		}
		else
		{
			screenPosition = _fastFinish.Pick.Icon != null ? _fastFinish.Pick.Icon.transform.position : _fastFinish.Pick.transform.position;
		}
		
		string text = ZLoc.T2("App", "crafting_building_slot_full");
		Transform transform = _fastFinish != null && _fastFinish.Pick != null ? _fastFinish.Pick.transform.parent : null;
		SVFlyOffTextManager.Instance.SpawnText(text, screenPosition, 2.5f, 0, transform);
	}

	public string GetId()
	{
		return _workshopId;
	}

	//Workshop upgrade - START
	private int _level
	{
		// The level is stored in WorkshopManager by proto id, so workshops sharing a proto id
		// share one level.
		get
		{
			return WorkshopManager.Instance.GetUpgradeLevel(ProtoData.id);
		}
		set
		{
			WorkshopManager.Instance.SetUpgradeLevel(ProtoData.id, value);
		}
	}

	public int GetLevel()
	{
		return _level;
	}

	/// <summary>
	/// Falls back to a limit of 1 when there is no data for the current level.
	/// </summary>
	public int GetLimit ()
	{
		var levelData = LevelData(GetLevel());
		if (levelData == null)
		{
			return 1;
		}
		
		return levelData.limit;
	}
	
	/// <summary>
	/// Looks up level data by the workshop's group name, a comma and the level; group "Forge" at
	/// level 2 gives "Forge,2". Returns null when the manager or the workshop is missing.
	/// </summary>
	public ProtoWorkshopLevel LevelData(int level)
	{
		WorkshopManager manager = WorkshopManager.Instance;
		if (manager == null)
		{
			return null;
		}
		
		ProtoWorkshop workshop = manager.GetWorkshop(_workshopId);
		if (workshop == null)
		{
			return null;
		}
		
		ProtoWorkshopLevel retval = SVProtoDatabase.GetDataByTypeAndId<ProtoWorkshopLevel>(workshop.groupName + ","+ level);
		
		return retval;
	}

	/// <summary>
	/// Costs of the next level; null when there is no data for it, which makes CanPurchaseUpgrade
	/// false and PerformUpgrade do nothing.
	/// </summary>
	public KeyValuePair<string, int>[] LevelUpRequirements
	{
		get
		{
			var levelData = LevelData(GetLevel() + 1);
			if (levelData == null)
			{
				return null;
			}
			
			return levelData.upgradeCosts;
		}
	}
	
	public bool CanPurchaseUpgrade
	{
		get
		{
			var requirements = LevelUpRequirements;
			if(requirements == null)
			{
				return false;
			}	
			
			return InventoryHelper.CheckItems(requirements, InventoryHelper.Currency);
		}
	}

	/// <summary>
	/// Expects a next level to exist. The hard-currency entry of the costs, or 0 if there is none,
	/// decides whether a confirmation comes first; from level 2 on, that confirmation gets true as
	/// its last argument.
	/// </summary>
	public void PurchaseUpgrade()
	{
		string currency = GameProtoDatabase.GetHardCostCurrencyName();
		var requirements = LevelUpRequirements;

		int cost = 0;
		foreach (KeyValuePair<string, int> kvp in requirements)
		{
			if (kvp.Key == currency)
			{
				cost = kvp.Value;
				break;
			}
		}
		
		if (InventoryHelper.Currency.NeedConfirm(currency, cost))
		{
			InventoryHelper.ConfirmCurrencyDeduction(currency, cost, InventoryHelper.Currency, "Workshop_Upgrade", PerformUpgrade, null, GetLevel() >= 2);
		}
		else
		{
			PerformUpgrade();
		}
	}

	/// <summary>
	/// Idle, working and done jobs together count against the max-doobers setting. With a max of 5,
	/// 2 working jobs and 3 done jobs reach 5, so there is no slot.
	/// </summary>
	public bool GetHasAvailableDooberSlot()
	{
		// inventory isn't full if we have jobs still being crafted or have not collected yet
		var jobs = CraftingManager.Instance.GetJobsByNameAndStates(GetId(), new CraftingJobState[] {CraftingJobState.Idle, CraftingJobState.Working});
		var jobsAvail = CraftingManager.Instance.GetJobsByNameAndStates(GetId(), new CraftingJobState[] {CraftingJobState.Done});
		if(jobsAvail != null && (jobsAvail.Count + jobs.Count) >= GetMaxDoneJobs())
		{
			return false;
		}

		return true;
	}

	public bool GetHasAvailableQueueSlot()
	{
		// The queue holds the level plus freeSlots jobs, so level 2 with 1 free slot allows 3.
		// _protoData is read directly and is filled only after ProtoData has been read once, which
		// Setup does.
		var jobs = CraftingManager.Instance.GetJobsByNameAndStates(GetId(), new CraftingJobState[] {CraftingJobState.Idle, CraftingJobState.Working});
		if (jobs != null)
		{
			var queueLength = GetLevel();
			if (jobs.Count >= queueLength + this._protoData.freeSlots)
			{
				return false;
			}
		}

		return GetHasAvailableDooberSlot();
	}

	/// <summary>
	/// Returns -1 when the queue is full; otherwise the number of queued jobs, which is the index
	/// the next job takes.
	/// </summary>
	public int GetNextAvailableQueueSlotIndex ()
	{
		var jobs = CraftingManager.Instance.GetJobsByNameAndStates(GetId(), new CraftingJobState[] {CraftingJobState.Idle, CraftingJobState.Working});
		if (jobs != null)
		{
			var queueLength = GetLevel();
			if (jobs.Count >= queueLength + this._protoData.freeSlots)
			{
				return -1;
			}
		}

		return jobs.Count; // return index of first idle job
	}

	/// <summary>
	/// Returns -1 when no job is queued or working.
	/// </summary>
	public int GetLastUsedQueueSlotIndex ()
	{
		var jobs = CraftingManager.Instance.GetJobsByNameAndStates(GetId(), new CraftingJobState[] {CraftingJobState.Idle, CraftingJobState.Working});
		return jobs.Count - 1;
	}

	public int GetMaxDoneJobs()
	{
		return (int)SVProtoDatabase.GetSetting(MAX_DONE_JOBS_SETTINGS_KEY);
	}

	public int GetStorageToasterCooldown()
	{
		return (int)SVProtoDatabase.GetSetting(OUT_OF_STORAGE_TAP_TOASTER_COOLDOWN_SETTINGS_KEY);
	}

	/// <summary>
	/// The deduction note names the target level, because _level + 1 is read before the increment.
	/// Only hard and soft currency entries are tracked, tagged with the new level.
	/// </summary>
	public void PerformUpgrade()
	{
		var requirements = LevelUpRequirements;
		if (requirements == null)
		{
			return;
		}

		InventoryHelper.DeductRequirements(requirements, InventoryHelper.Currency, "WorkshopUpgrade- "+this._workshopId, (int)0, " To level- "+(_level+1).ToStringInvariant());
		_level++;

		foreach (KeyValuePair<string, int> kvp in requirements)
		{
			if(kvp.Key == GameProtoDatabase.GetHardCostCurrencyName() ||
			   kvp.Key == GameProtoDatabase.GetSoftCostCurrencyName())
			{
				StatManager.Instance.TrackEconomy (-kvp.Value, kvp.Key, "outflow", "workshop_upgrade", this._workshopId, _level.ToStringInvariant());
			}
		}
		CraftingManager.RaiseWorkshopUpgraded(this);
	}

	/// <summary>
	/// Reacts to any placed object with the same id, including this one, and raises the level to
	/// the proto's startingLevel when it is lower. A level of 1 with a startingLevel of 2 becomes
	/// 2. It unsubscribes after the first successful placement of any object.
	/// </summary>
	void OnPlacementDone(GameObject item, bool isSuccess)
	{
		if (isSuccess)
		{
			SVDataScript data = item.GetComponent<SVDataScript>();
			WorkshopCollect otherCollect = item.GetComponent<WorkshopCollect>();
			if (data != null && otherCollect != null && GetId() == otherCollect.GetId())
			{
				ProtoWorkshop proto = SVProtoDatabase.GetDataByTypeAndId<ProtoWorkshop>(data.ProtoInstanceName);
				if (proto != null && proto.startingLevel > _level)
				{
					_level = proto.startingLevel;
				}
			}
			SVEngineNotifications.PlacementDone -= OnPlacementDone;
		}
	}

	public static WorkshopCollect GetInstanceById(string id)
	{
		return GetInstanceByIdHashSet(new HashSet<string>{id});
	}
	
	/// <summary>
	/// A workshop matches by exact id, base id or group name. The match with the lowest fast-finish
	/// cost is returned, with None and AllDone counting as 0. On a tie the first match seen in the
	/// set wins.
	/// </summary>
	public static WorkshopCollect GetInstanceByIdHashSet(HashSet<string> ids)
	{
		CraftingManager crafty = CraftingManager.Instance;
		if (crafty == null)
		{
			return null;
		}
		WorkshopManager wsManager = WorkshopManager.Instance;
		if (wsManager == null)
		{
			return null;
		}
		
		int lowestFastFinishCost = 0;
		WorkshopCollect instance = null;

		foreach (WorkshopCollect wc in _workshopInstances)
		{
			if (wc == null)
			{
				continue;
			}

			ProtoWorkshop workshop = wsManager.GetWorkshop(wc.GetId());
			if (workshop == null)
			{
				continue;
			}

			if (ids.Contains(wc._workshopId) || ids.Contains(CraftingManager.GetBaseId(wc._workshopId)) || ids.Contains(workshop.groupName))
			{
				WorkshopCollectState state = wc.QueryCurrentState;
				int fastFinishCost = (state == WorkshopCollectState.None || state == WorkshopCollectState.AllDone) ? 0 : wc._fastFinish.GetFastFinishCost();
				if (fastFinishCost < lowestFastFinishCost || instance == null)
				{
					lowestFastFinishCost = fastFinishCost;
					instance = wc;
				}
			}
		}

		return instance;
	}

	/// <summary>
	/// Counts registered workshops that have a free queue slot and whose proto's unlock level is at
	/// or below the player's level.
	/// </summary>
	public static int GetOpenWorkshops()
	{
		int foundCount = 0;
		CraftingManager crafty = CraftingManager.Instance;
		WorkshopManager wsManager = WorkshopManager.Instance;
		SVLevelManager levelManager = SVLevelManager.Instance;
		if (crafty == null || wsManager == null || levelManager == null)
		{
			return 0;
		}
		
		foreach(WorkshopCollect wc in _workshopInstances)
		{
			if (wc.GetHasAvailableQueueSlot())
			{
				ProtoWorkshop proto = SVProtoDatabase.GetDataByTypeAndId<ProtoWorkshop>(wc._workshopId);
				if (proto != null && proto.levelUnlock <= levelManager.Level)
				{
					foundCount ++;
				}
			}
		}
		
		return foundCount;
	}

	/// <summary>
	/// Turns off hold-to-edit in the saved flag as well, so it stays off after a reload.
	/// </summary>
	public void ArtScheduleActivate(ArtSchedule artSchedule, params object[] objects)
	{
		_holdToEditEnabled=false;
		DestroyHoldToEdit();
		SVEntitiesManager.Instance.MoveEntity(gameObject);
	}

	/// <summary>
	/// Pays soft currency of RewardCount times sellPrice for each job in any state, so 3 units at a
	/// sellPrice of 10 pay 30, and then cancels them all.
	/// </summary>
	public void ArtScheduleCleanup()
	{
		List<CraftingJob> jobs = CraftingManager.Instance.GetJobsByName(_workshopId);
		if (jobs != null)
		{
			foreach (CraftingJob job in jobs)
			{
				ProtoInventoryItem rewardItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(job.RewardName);
				if (rewardItem != null)
				{
					int amountToAdd = job.RewardCount * rewardItem.sellPrice;
					InventoryHelper.Currency.Add(GameProtoDatabase.GetSoftCostCurrencyName(), amountToAdd, "Temp Workshop Payout", false);
				}
			}
		}
		CancelAll();
	}

	/// <summary>
	/// With shouldCancel false it only reports the affected items; the counts are summed per item
	/// across all workshops.
	/// </summary>
	public static Dictionary<ProtoInventoryItem, int> CancelAllWorkshopsWithExpiredItems(bool shouldCancel)
	{
		Dictionary<ProtoInventoryItem, int> protoItemsAndCounts = new Dictionary<ProtoInventoryItem, int>();
		CraftingManager crafty = CraftingManager.Instance;
		if (crafty == null)
		{
			return protoItemsAndCounts;
		}
		
		foreach(WorkshopCollect wc in _workshopInstances)
		{
			WorkshopCollectState state = crafty.GetState(wc._workshopId);
			if (state != WorkshopCollectState.None)
			{
				List<CraftingJob> jobs = crafty.GetJobsByName(wc._workshopId);
				List<CraftingJob> toCancel = null;
				for (int i = 0; i < jobs.Count; i++)
				{
					CraftingJob job = jobs[i];
					ProtoInventoryItem rewardItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(job.RewardName);
					// Jobs with a missing reward proto are also cancelled, but not counted.
					if (rewardItem == null || rewardItem.eventCleanupExpression.EvaluateOrDefault(false))
					{
						if (shouldCancel)
						{
							if (toCancel == null)
							{
								toCancel = new List<CraftingJob>();
							}
							toCancel.Add(job);
						}						
						if (rewardItem == null)
						{
							continue;
						}
						if (protoItemsAndCounts.ContainsKey(rewardItem))
						{
							protoItemsAndCounts[rewardItem] += job.RewardCount;
						}
						else
						{
							protoItemsAndCounts.Add(rewardItem, job.RewardCount);
						}
					}
				}
				// Cancels run only after this workshop's job list has been scanned.
				if (toCancel != null)
				{
					for (int i = 0; i < toCancel.Count; i++)
					{
						crafty.Cancel(toCancel[i]);
					}
				}
			}
		}
		
		return protoItemsAndCounts;
	}

	/// <summary>
	/// Returns the icons of the done jobs after the first, in reverse order: done jobs A, B and C
	/// give C's icon then B's. Returns null with fewer than two done jobs.
	/// </summary>
	public string[] getQueueIcons()
	{
		ItemManager itemManager = ItemManager.Instance;
		List<CraftingJob> jobs = CraftingManager.Instance.GetJobsByNameAndStates(this._workshopId, new CraftingJobState[] {CraftingJobState.Done});
		string[] retVal = null;
		if(jobs != null && jobs.Count > 1)
		{
			retVal = new string[jobs.Count - 1];
			int i = 0;
			foreach (CraftingJob job in jobs)
			{
				if(i != 0)
				{
					ProtoInventoryItem workingJobItem = itemManager.GetItem(job.RewardName);
					int retValIndex = i - 1;
					retVal[retValIndex] = workingJobItem.Icon;
				}
				i++;
			}
		}
		if(retVal != null && retVal.Length > 0)
		{
			Array.Reverse(retVal);
		}
		return retVal;
	}

	public void RefreshPick()
	{
		if (_fastFinish != null)
		{
			_fastFinish.RefreshPick();
		}
	}

	/// <summary>
	/// Every instance refreshes on any job, but only the owning workshop auto-collects a done first
	/// job, and never while FTUE is active.
	/// </summary>
	public void OnCraftingJobAdded(CraftingJob job)
	{
		if (job.WorkshopName == _workshopId)
		{
			if (!FTUEManager.IsFTUEActive())
			{
				CraftingJob firstJob = CraftingManager.Instance.GetFirstJobByName(_workshopId);
				if (firstJob != null && firstJob.State == CraftingJobState.Done)
				{
					FinishCraftJob(firstJob, false);
				}
			}
		}
		UpdateCurrentState();
		RefreshPick();
		UpdateCachedTimes();
	}

	/// <summary>
	/// Like the handlers below, this refreshes for jobs of any workshop.
	/// </summary>
	public void OnCraftingJobStarted(CraftingJob job)
	{
		UpdateCurrentState();
		RefreshPick();
		UpdateCachedTimes();
	}

	public void OnCraftingJobReadyToCollect(CraftingJob job)
	{
		UpdateCurrentState();
		RefreshPick();
		UpdateCachedTimes();
	}

	public void OnCraftingJobCollected(CraftingJob job)
	{
		UpdateCurrentState();
		RefreshPick();
		UpdateCachedTimes();
	}

	/// <summary>
	/// Only the cached times change here; the state follows on the next Update.
	/// </summary>
	public void OnCraftingFastFinish(int amount, string currency, string craftingStatsToken, string buildingId, string craftedItem, int craftedAmount, int secondsRemaining)
	{
		UpdateCachedTimes();
	}
	#endregion

//Workshop upgrade - END
}
