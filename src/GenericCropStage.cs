/*
 * Drives one crop plot through idle, seeded, growing and grown states, using a start time and a
 * wait time that boosts can shorten. Awake reads the crop proto from SVDataScript and subscribes
 * to boost and visit events. The user blob may then restore saved timer fields and rebuild the
 * crop visual. Start assigns an id and computes the first state, and Update recomputes the state
 * every frame once a start time is set. Planting goes through SetProtoCrop and StartCrop, rushing
 * goes through FastFinish and FinishStage, and collecting goes through Complete, which checks
 * storage, spawns loot and resets the plot. Static events broadcast each milestone to listeners
 * for every plot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

[RequireComponent (typeof (SVDataScript))]
public class GenericCropStage : ViewModelBase, IToolInteractDelegate, IUserBlobCallbacks2, IArtScheduleCallbacks
{
	// boolean to set on the inspector.
	// we are deprecating to use the lootTable of the default item.
	public bool useSpeedSeed = true;
	
	/// <summary>
	/// When true, Awake sets _startTime to 1 instead of 0. With any real wait time, the current
	/// Unix time is already past 1 + wait, so canCollect is true and the plot reads as Grown at
	/// once.
	/// </summary>
	public bool startReady = false;
	/// <summary>
	/// Checked together with Visit. It forces the pick hidden on Start and keeps the visit-mode
	/// pick from showing in Update.
	/// </summary>
	public bool visitDisabled = false;
	
	// some gameobjects
	public GameObject speedSeedVFX;
	
	// should hide the guitar pick in farm mode if true.
	public bool hideGuitarPick = true;
	/// <summary>
	/// Only used in the Wait branch of Update, where either this flag or hideGuitarPick hides the
	/// pick outside visit mode.
	/// </summary>
	public bool hideGuitarPickProgress = false;
	/// <summary>
	/// The inspector value is replaced by the binder's WorkingStages whenever SetProtoCrop finds a
	/// CropStateSwitchBinder on the visual.
	/// </summary>
	public int NumWorkingStages = 1;
    public bool highlightOnTap = false;
    public delegate void ObjectToolTappedHandler(ProtoCrop interactData);
    public delegate void ObjectToolCompleteTappedHandler(ProtoCrop interactData);
    public delegate void ObjectWaitStartedHandler(GenericCropStage stage, string itemId);
    public delegate void ObjectCollectedHandler(GenericCropStage stage, string itemId);
    public delegate void ObjectWaitViewFastFinishHandler(string itemId, int remainingSeconds);
    public delegate void ObjectWaitFastFinishHandler(string currency, int amount, string itemId, int remainingSeconds);
    public delegate void ObjectWaitCompleteHandler(ProtoCrop harvestableComponent);
    public delegate void CollectHandler(string itemId, Dictionary<string, int> lootItems);

    /// <summary>
    /// Static, so a handler added here hears taps from every plot. ObjectToolTapped only invokes it
    /// when at least one handler is attached.
    /// </summary>
    public static event ObjectToolTappedHandler ObjectToolTap;
    public static void ObjectToolTapped(ProtoCrop interactData)
    {
        if (ObjectToolTap != null)
            ObjectToolTap(interactData);
    }

    /// <summary>
    /// ActualClass.ObjectToolCompleteTapped
    /// This is triggered when player tapped the resource to collect its loot,
    /// you can also check the technical limitation when all your inventory is full before the player actualy tap the collect event.
    /// </summary>
    public static event ObjectToolCompleteTappedHandler ObjectToolCompleteTap;
    public static void ObjectToolCompleteTapped(ProtoCrop interactData)
    {
        if (ObjectToolCompleteTap != null)
            ObjectToolCompleteTap(interactData);
    }

    public static event ObjectWaitStartedHandler ObjectWaitStarted;
    /// <summary>
    /// Per-instance counterpart of the static ObjectWaitStarted. RaiseObjectWaitStarted fires the
    /// static event first and then this one.
    /// </summary>
    public event ObjectWaitStartedHandler MyObjectWaitStarted;
    /// <summary>
    /// ActualClass.RaiseObjectWaitStarted
    /// This is triggered when the player have chosen the seed and start the resource.
    /// </summary>
    /// <param name="stage">Stage.</param>
    /// <param name="itemId">Item identifier.</param>
    public void RaiseObjectWaitStarted(GenericCropStage stage, string itemId)
    {
        if (ObjectWaitStarted != null)
            ObjectWaitStarted(stage, itemId);
        if (MyObjectWaitStarted != null)
            MyObjectWaitStarted(stage, itemId);
    }

    /// <summary>
    /// ActualClass.ObjectCollected
    /// This is triggered when the player have collected the item, you may want to mark it as analytics
    /// events
    /// </summary>
    public static event ObjectCollectedHandler ObjectCollected;
    public static void RaiseObjectCollected(
        GenericCropStage stage,
        string itemId)
    {
        if (ObjectCollected != null)
            ObjectCollected(stage, itemId);
    }

    /// <summary>
    /// ActualClass.ObjectWaitViewFastFinish
    /// This is triggered when the player try to view the fast finish pick window.
    /// </summary>
    public static event ObjectWaitViewFastFinishHandler ObjectWaitViewFastFinish;
    public static void RaiseObjectWaitViewFastFinish(
        string itemId,
        int remainingSeconds)
    {
        if (ObjectWaitViewFastFinish != null)
            ObjectWaitViewFastFinish(itemId, remainingSeconds);
    }

    /// <summary>
    /// ActualClass.OnObjectWaitFastFinish
    /// This is triggered when the player click on the fast finish button to pay gems or speed seeds to finish.
    /// Most likely will be followed by ActualClass.ObjectCollected
    /// </summary>
    public static event ObjectWaitFastFinishHandler OnObjectWaitFastFinish;
    public static void RaiseObjectWaitFastFinish(
        string currency,
        int amount,
        string itemId,
        int remainingSeconds)
    {
        if (OnObjectWaitFastFinish != null)
            OnObjectWaitFastFinish(currency, amount, itemId, remainingSeconds);
    }

    /// <summary>
    /// ActualClass.ObjectWaitComplete
    /// This is triggered when the rips down to idle and sparklies. You may want to use this to count as your
    /// Resource Core Action count. Most likely will be followed by ActualClass.ObjectCollected
    /// </summary>
    public static event ObjectWaitCompleteHandler ObjectWaitComplete;
    public static void RaiseObjectWaitComplete(ProtoCrop harvestableComponent)
    {
        if (ObjectWaitComplete != null)
          ObjectWaitComplete(harvestableComponent);
    }

    /// <summary>
    /// ActualClass.Collect
    /// This is triggered when player tap and increased a quantity of Items in UserGameData
    /// doobers) logs will be handled accordingly.
    /// </summary>
    public static event CollectHandler Collect;
    /// <summary>
    /// Per-plot counterpart of Collect. RaiseCollect invokes the static event before this one,
    /// passing the same loot dictionary, which is null for treasure chests.
    /// </summary>
    public event CollectHandler MyCollect;
    public void RaiseCollect(
        string itemId,
        Dictionary<string, int> lootItems)
    {
        if (Collect != null)
            Collect(itemId, lootItems);
        if (MyCollect != null)
            MyCollect(itemId, lootItems);
    }

    /// <summary>
    /// Blob key and notification id for this plot. It is restored from the blob when present;
    /// otherwise Start asks CraftingManager for a new one.
    /// </summary>
    string uniqueId;

    /// <summary>
    /// Unix time from SVTime.CurrentUnix when the crop was started, with 0 meaning not started. The
    /// end of the wait is _startTime + GetWaitTime(), in the same units.
    /// </summary>
    long _startTime = 0;
    /// <summary>
    /// Once set, GetWaitTime returns 0, so canCollect turns true and the plot becomes Grown on the
    /// next state update. FinishStage and CompleteMill set it; Complete clears it.
    /// </summary>
    private bool _millCompleted = false;

    /// <summary>
    /// Makes canCollect true whatever the clock says. It is set by a paid or speed-seed rush, by
    /// RUX and by CompleteMill, and cleared again in Complete.
    /// </summary>
    private bool _fastFinished = false;

    /// <summary>
    /// True only before a start time is set. FastFinish also reads it through the IsIdle delegate.
    /// </summary>
    private bool Interact { get { return _startTime == 0; } }
    /// <summary>
    /// Covers all three working-stage states that UpdateCurrentState can choose while the timer
    /// runs.
    /// </summary>
    private bool Wait { get { return CurrentState == GenericCropState.Seeded || CurrentState == GenericCropState.Growing_01 || CurrentState == GenericCropState.Growing_02; } }
    private bool Tap { get { return CurrentState == GenericCropState.Grown; } }
	/// <summary>
	/// Saved under "htee". When restored as false, or when an art schedule activates, the
	/// HoldToEdit component is destroyed.
	/// </summary>
	private bool _holdToEditEnabled = true;

    public bool Visit { get { return SVGameManager.VisitMode;  } }

    private ProtoCrop _protoHarvestable;

    string _friendPicURL;

    /// <summary>
    /// Collectable when the clock has reached the end of the wait, or when a rush flagged it.
    /// Example: _startTime 1000 and wait 600 give true from 1600 on.
    /// </summary>
    public bool canCollect()
    {
        return SVTime.CurrentUnix() >= _startTime + this.GetWaitTime() || _fastFinished;
    }

    /// <summary>
    /// Returns an empty string rather than null when no crop is planted, so it can be saved and
    /// compared directly.
    /// </summary>
    public string GetCropId()
    {
        if ( _protoHarvestable != null )
        {
            return _protoHarvestable.id;
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns 0 when the mill has completed or no crop proto is set. Otherwise it computes the
    /// boosted time on first use and floors it at 0, so the -1 sentinel set by StartCrop or a blob
    /// restore is never returned.
    /// </summary>
    public int GetWaitTime()
    {
        if ( _millCompleted || _protoHarvestable == null )
            return 0;

        if ( !_waitTimeBoostCalculated )
            calculateWaitTimeBoost();

        return Mathf.Max( 0, _waitTimeBoost );
    }

    GameObject _helpCard = null;

    private Collider _collider;

    private float _nextFriendUpdateTime;

    /// <summary>
    /// Holds the boosted wait time in effect for the current crop. -1 means not yet computed;
    /// calculateWaitTimeBoost only replaces it with a smaller value.
    /// </summary>
    private int _waitTimeBoost = 0;
    /// <summary>
    /// Cleared by Complete, so the next crop's first GetWaitTime call recomputes the boost.
    /// </summary>
    private bool _waitTimeBoostCalculated = false;

    #region GuitarPick

    /// <summary>
    /// Found or added on the same GameObject by SetupFastFinishPick. Update, Start's Wait branch
    /// and Complete use it without a null check, so SetupFastFinishPick must run before those paths
    /// are reached.
    /// </summary>
    FastFinish fastFinishComponent;
    /// <summary>
    /// Refreshed each frame while waiting. OnPayToRush reports this cached value, not its
    /// finishCost argument, when gems were spent.
    /// </summary>
    private int _fastFinishCompletionCost = 0;

    #endregion GuitarPick

    #region StateMachine

    private SVDataScript _dataScript;
    private GameObject _flyOffTextPrefab = null;
    public const string CURRENT_STATE_PROPERTY_NAME = "CurrentState";
    /// <summary>
    /// Changed only through UpdateCurrentState, which raises a property change, or by Complete,
    /// which writes Idle directly.
    /// </summary>
    private GenericCropState _currentState = GenericCropState.Idle;
    public GenericCropState CurrentState { get { return _currentState; } }
    public const string CURRENT_WORKING_STAGE_PROPERTY_NAME = "CurrentWorkingStage";

    // Used for the body prefab - change this function to change the states condition
    private void UpdateCurrentState()
    {
        // Idle is kept only when collection is not yet allowed and no positive start time is set.
        GenericCropState pendingState = GenericCropState.Idle;
        if (canCollect())
        {
            pendingState = GenericCropState.Grown;
        }
        else if (_startTime > 0)
        {
            int workingStageIndex = 0;
            if (NumWorkingStages > 1)
            {
                // growComplete is meant as the elapsed share of the wait: 1 minus the time left
                // over the whole wait.
                float growComplete = 1.0f - (SVTime.SecondsUntil(_startTime + (GetWaitTime())) / GetWaitTime());
                // Example with NumWorkingStages 3: growComplete 0.75 gives 2.25, truncated to
                // index 2. A value of 1.0 gives 3, which the clamp pulls back to 2.
                workingStageIndex = (int)(growComplete * NumWorkingStages);
                workingStageIndex = Mathf.Clamp(workingStageIndex, 0, NumWorkingStages - 1);
            }

            // Only indexes 0 to 2 have their own states. With more than three working stages, any
            // index from 3 up shows as Seeded.
            switch (workingStageIndex)
            {
                case 0:
                    pendingState = GenericCropState.Seeded;
                    break;
                case 1:
                    pendingState = GenericCropState.Growing_01;
                    break;
                case 2:
                    pendingState = GenericCropState.Growing_02;
                    break;
                default:
                    pendingState = GenericCropState.Seeded;
                    break;
            }
        }

        // Listeners bound to CURRENT_STATE_PROPERTY_NAME are notified only on an actual change,
        // not on every frame's recomputation.
        if (pendingState != this._currentState)
        {
            this._currentState = pendingState;
            this.NotifyPropertyChanged(CURRENT_STATE_PROPERTY_NAME);
        }
    }
    #endregion StateMachine

    #region cropvisual
    private GameObject cropVisual;
    /// <summary>
    /// Static and shared by every plot. Start adds this object's EventComponent and OnDestroy
    /// removes it, so FireBakeEvents reaches all live plots.
    /// </summary>
    public static List<EventComponent> _cropBakes = new List<EventComponent>();
    #endregion cropVisual

    #region InGameMethods

/// <summary>
/// Awake this instance.
/// people who need access to this component early (like NeighborVisitManager)
/// need it sooner than start does
/// </summary>
    public void Awake()
    {
        // Registers before the SVDataScript check, so the blob can restore this plot even if the
        // early return below is taken.
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
        this._startTime = this.startReady ? 1 : 0;
        _dataScript = this.gameObject.GetComponent<SVDataScript> ();
        if (_dataScript == null)
            return;

        // The crop set here comes from the placed object's proto name. SetProtoCrop and a blob
        // restore can replace it later.
        _protoHarvestable = SVProtoDatabase.GetDataByTypeAndId<ProtoCrop>(_dataScript.ProtoInstanceName);

        // visit mode changes
        SVGameManager.VisitModeChanging += OnVisitModeChanging;
        
        _collider = this.GetComponent<Collider>();

        // Both boost events recompute the wait time. Because calculateWaitTimeBoost only ever
        // lowers the value, an expiring boost never lengthens a running timer.
        BoostManager.OnBoostActivated += OnBoostActivated;
        BoostManager.OnBoostExpired += OnBoostExpired;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        //MECHANIC-1583 Add multistage gen crop DO NOT BACKPORT
        if (string.IsNullOrEmpty(this.uniqueId))
        {
            CraftingManager craftingManager = CraftingManager.Instance;
            if (craftingManager != null)
            {
                // Runs only when no id was restored from the blob. The new id is saved at once so
                // it stays stable across sessions.
                uniqueId = craftingManager.GetUniqueId("multistage");
                SVGameManager.RequestSaveUserBlob();
            }
        }

		// cache event componenet (a bit hacky but GenericCrop is the a TrackComponent that refuses to lazy score Bakes
		_cropBakes.Add(this.gameObject.GetComponent<EventComponent>());
		
        // Loaded for SpawnFlyOffText, which returns early while this is null.
        _flyOffTextPrefab = SVAssetManager.Load<GameObject>("UIPrefabs/FlyOffText");
        ProtoCrop protoHarvestable = _protoHarvestable;
        if (protoHarvestable == null)
            return;

        // In a visited farm where this plot is visit-disabled, the pick is forced hidden. Update's
        // last branch then keeps it hidden.
        if (this.visitDisabled && this.Visit)
            hideGuitarPick = true;

        UpdateCurrentState();
        // Raised even when UpdateCurrentState found no change, so bindings get the initial state.
        this.NotifyPropertyChanged(CURRENT_STATE_PROPERTY_NAME);

        // A plot that has not started drops any pending ready notification. A waiting plot re-adds
        // one with its current end time.
        if (Interact) ResetLocalNotification(false);
        if (Wait)
        {
            ResetLocalNotification(true);
            this.fastFinishComponent.CustomUpdate();
            _fastFinishCompletionCost = this.fastFinishComponent.GetFastFinishCost();
        }

        Initialize();
    }

    /// <summary>
    /// Swaps the crop. shouldStart false rebuilds the visual for a restored plot without touching
    /// its saved start time; true also starts the timer and updates the state.
    /// </summary>
    public void SetProtoCrop(ProtoCrop crop, bool shouldStart = true)
    {
        _protoHarvestable = crop;
        //this will delete and spawn a new crop stage.
        GameObject newCropVisual = SVAssetManager.Load<GameObject>(_protoHarvestable.prefab);

        if (this.cropVisual != null)
            GameObject.Destroy(this.cropVisual);

        // The old visual is destroyed before the new one is made. It is parented to this plot, one
        // unit up, with no rotation.
        cropVisual = (GameObject)GameObject.Instantiate(newCropVisual,Vector3.zero, Quaternion.identity);
        cropVisual.transform.parent = this.gameObject.transform;
        cropVisual.transform.localPosition= new Vector3(0, 1, 0);
        cropVisual.transform.localRotation = Quaternion.identity;
        cropVisual.SetActive(true);

        CropStateSwitchBinder cropStateManager = cropVisual.GetComponent<CropStateSwitchBinder>();

        if (cropStateManager != null)
        {
            cropStateManager.BindCropStage(this);
            // The binder's stage count drives how UpdateCurrentState splits the wait into states.
            NumWorkingStages = cropStateManager.WorkingStages;
        }

        if (shouldStart)
        {
            StartCrop();
            UpdateCurrentState();
        }
    }

    protected override void OnDestroy()
    {
        SVGameManager.VisitModeChanging -= OnVisitModeChanging;

        _cropBakes.Remove(this.gameObject.GetComponent<EventComponent>());
        // Destroyed Unity objects compare equal to null, so this also prunes entries left by other
        // plots that went away.
        _cropBakes.RemoveAll(e => e == null);

        BoostManager.BoostTendAll -= OnBoostTendAll;
        BoostManager.OnBoostActivated -= OnBoostActivated;
        BoostManager.OnBoostExpired -= OnBoostExpired;

        ClearHelpCard();
    }

    /// <summary>
    /// Sends the event to the EventComponent of every live plot in the shared list, not just this
    /// one.
    /// </summary>
    public void FireBakeEvents(FVAnimationEvent ev)
    {
        foreach (EventComponent e in _cropBakes)
            e.FireEvent(ev);
    }

    /// <summary>
    /// On entering visit mode an active neighbor help card is hidden. It is not destroyed, so it
    /// can be shown again later.
    /// </summary>
    private void OnVisitModeChanging(bool visit)
    {
        if ((visit) && (_helpCard != null))
        {
            if (_helpCard.gameObject.activeSelf)
                _helpCard.gameObject.SetActive(false);
        }
    }
    #endregion InGameMethods

    #region UserBlob

    /// <summary>
    /// Uses the id the user blob system stores this plot under.
    /// </summary>
    public string GetId()
    {
        return uniqueId;
    }

    [Unbindable]
    public BlobSaveDictionary GetBlobDataToSave()
    {
        // Saves the effective wait time, which is 0 once the mill has completed, so a restored
        // plot keeps the shorter boosted time in effect when it was saved.
        return new BlobSaveDictionary
        {
            { "uniqueId", uniqueId },

            { "cropId", _protoHarvestable != null ? _protoHarvestable.id : string.Empty },
            { "startTime", _startTime },
            { "neighbor", _neighborId },
            { "htee", _holdToEditEnabled },
            { "completed", _millCompleted },
            { "fastFinished", _fastFinished },
            { "waitTime", GetWaitTime() },
        };
    }

    [Unbindable]
    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        // Keys missing from the blob fall back to the current values, or to the defaults given
        // below.
        uniqueId = membersAndValues.GetOrDefault("uniqueId", uniqueId);
        _startTime = membersAndValues.GetOrDefault("startTime", _startTime);
        _neighborId = membersAndValues.GetOrDefault("neighbor", _neighborId);
        _holdToEditEnabled = membersAndValues.GetOrDefault("htee", true);
        _millCompleted = membersAndValues.GetOrDefault("completed", false);
        _fastFinished = membersAndValues.GetOrDefault("fastFinished", false);
        // -1 leaves the wait uncomputed; the first GetWaitTime then computes it from the proto and
        // current boosts. A stored value stays unless a boost now gives something shorter.
        _waitTimeBoost = membersAndValues.GetOrDefault("waitTime", -1);

        // An empty cropId means nothing was planted, so the visual is not rebuilt and the proto
        // from Awake stays.
        string cropId = membersAndValues.GetOrDefault("cropId", string.Empty);
        if ( !string.IsNullOrEmpty( cropId ) )
        {
            ProtoCrop prototype = SVProtoDatabase.GetDataByTypeAndId<ProtoCrop>( cropId );
            //this special case is for fallow.
            if (prototype != null && CurrentState == GenericCropState.Idle)
            {
                // false keeps the restored start time and flags instead of restarting the crop.
                // The pick is then set up so Update and Start can use fastFinishComponent.
                SetProtoCrop( prototype, false );
                this.SetupFastFinishPick();
            }
        }
		
		// A plot whose art schedule already ran loses its HoldToEdit again after every load.
		if (!_holdToEditEnabled)
		{
			DestroyHoldToEdit();	
		}
    }

	private void DestroyHoldToEdit()
	{
		HoldToEdit hold = this.GetComponent<HoldToEdit>();

		if (hold != null)
			Destroy(hold);
	}
    #endregion UserBlob

    #region IToolInteractDelegate

    public string StatsClass
    {
        get
        {
            return "crop";
        }
    }
    public string InteractSound
    {
        get
        {
            if (_protoHarvestable == null)
                return string.Empty;
            return _protoHarvestable.onTapToolInteractSound;
        }
    }

    public string StartSound
    {
        get
        {
            if (_protoHarvestable == null)
                return string.Empty;
            return _protoHarvestable.onTapToolCompleteSound;
        }
    }

    /// <summary>
    /// Builds a fresh single-entry map from the proto's cost type to its cost amount on every read.
    /// It reads _protoHarvestable without a null check.
    /// </summary>
    public Dictionary<string, int> RequiredInteractItems
    {
        get
        {
            return new Dictionary<string, int> { {_protoHarvestable.costType, _protoHarvestable.costAmount} };
        }
    }

    /// <summary>
    /// Plants the current crop again when a tend-all boost targets this crop's cost item and the
    /// plot is not started.
    /// </summary>
    private void OnBoostTendAll(string boostId, string itemId)
    {
        if (itemId == _protoHarvestable.costType)
        {
			if (this.Interact)
			{
              StartCrop();
			}
        }
    }

    private void OnBoostExpired(Boost boost)
    {
        calculateWaitTimeBoost();
    }

    private void OnBoostActivated(Boost boost)
    {
        calculateWaitTimeBoost();
    }

	/// <summary>
	/// Does nothing without a proto, and then leaves the calculated flag unset, so GetWaitTime
	/// keeps trying. Example: proto 600 with a boost to 300 gives 300; when the boost expires
	/// ApplyBoost gives 600, which is not smaller, so 300 stays.
	/// </summary>
	private void calculateWaitTimeBoost()
	{
		if (this._protoHarvestable != null)
		{
			int trialWaitTime = BoostManager.ApplyBoost(this._protoHarvestable.waitTime, BoostModifierType.GrowTime, this._protoHarvestable.lootItem);

			//make sure BoostManager never returns a time longer than what the proto is set to so we don't break timers in flight.
			if (_waitTimeBoost < 0 || trialWaitTime < _waitTimeBoost)
			{
				this._waitTimeBoost = trialWaitTime;
			}
            this._waitTimeBoostCalculated = true;
		}
	}

    [Unbindable]
    public bool OnInteract(string tool)
    {
        // Harvest is called from crow drop
        if (tool == "harvest_drag_tool" && CurrentState == GenericCropState.Grown)
        {
            // Returns the negation of Complete: false after a successful collect, true when the
            // storage check blocked it.
            return !Complete();
        }

        // if it's a crop proto, swap protos!
        ProtoCrop cropProto = SVProtoDatabase.GetDataByTypeAndId<ProtoCrop>(tool);

        // A tool id that names a crop proto plants that crop, but only on an idle plot. One seed
        // is taken from the silo and SetProtoCrop starts the timer.
        if (cropProto != null && CurrentState == GenericCropState.Idle)
        {
            FarmStorageManager.Instance.RemoveFromSilo(cropProto.lootItem, 1, "SeedFromSilo");
            this.SetProtoCrop(cropProto);

            return false;
        }

        return false;
    }
    #endregion IToolInteractDelegate

    /// <summary>
    /// Starts the timer for the current proto. It raises the tap-complete and wait-started events,
    /// records the start, resets and recomputes the boosted wait, saves, builds the pick and
    /// schedules the ready notification.
    /// </summary>
    public void StartCrop()
    {
		ProtoCrop protoHarvestable = _protoHarvestable;
		if (protoHarvestable == null)
            return;
		
		GenericCropStage.ObjectToolCompleteTapped(protoHarvestable);
        InventoryHelper.AddProgress(1);

        // Set before the wait is recomputed, so the notification and pick below use the new end
        // time.
        _startTime = SVTime.CurrentUnix();
        // The sentinel makes calculateWaitTimeBoost take a fresh value. Without it, a shorter time
        // left from the previous crop would carry over.
        this._waitTimeBoost = -1;
        this.calculateWaitTimeBoost();

        SVGameManager.RequestSaveUserBlob();

        RaiseObjectWaitStarted(this, protoHarvestable.id);
        
        // Must follow the boost calculation, because the pick reads GetTime and the fast finish
        // cost at setup.
        SetupFastFinishPick();

        ResetLocalNotification(true);
    }

    [Unbindable]
    public void ReadyForRUX( ProtoCrop crop )
    {
        // Acts only while a RUX flow is running; otherwise the call is ignored.
        if ( !RUXManager.Instance )
        {
            return;
        }

        if ( !RUXManager.IsInRUXFlow )
        {
            return;
        }
        
        // An idle plot is first planted with the given crop; a null crop aborts. A plot that is
        // already planted is finished as it stands.
        if (CurrentState == GenericCropState.Idle)
        {
            if (crop == null)
                return;

            SetProtoCrop( crop );
            this.SetupFastFinishPick();
        }
        _fastFinished = true;
        FinishStage();
    }

    /// <summary>
    /// Creates or reuses the FastFinish component and wires this plot's callbacks into it. The icon
    /// falls back to a default, uses the loot item's icon when one exists, and is overridden for
    /// visit mode.
    /// </summary>
    private void SetupFastFinishPick()
    {
        string icon = "icn-time-000";
        if (_protoHarvestable != null && !String.IsNullOrEmpty(_protoHarvestable.lootItem))
        {
            ItemManager item = ItemManager.Instance;
            if (item != null)
            {
                ProtoInventoryItem protoLootItem = item.GetItem(_protoHarvestable.lootItem);
                if (protoLootItem != null)
                {
                    icon = protoLootItem.Icon;
                }
            }
        }
		
		if (this.Visit)
		{
			icon = "visitDoinker-001";
		}

        // Only a newly added component gets the 32 YOffset; an existing one keeps its own.
        fastFinishComponent = this.gameObject.GetComponent<FastFinish>();
        if (fastFinishComponent == null)
        {
            fastFinishComponent = this.gameObject.AddComponent<FastFinish>();
            fastFinishComponent.YOffset = 32;
        }
        fastFinishComponent.HideGuitarPick = hideGuitarPick;
        fastFinishComponent.SetupPick(transform, icon, null, false, true);  //  because custom update will control display of the pick.
        
        // IsIdle, GetTime and OnPayToRush are delegates back into this plot, so the pick always
        // reads live timer values.
        fastFinishComponent.IsIdle = IsIdle;
        fastFinishComponent.SetupReadyPick(icon, null);
        fastFinishComponent.SetUniqueID(uniqueId, _dataScript.ProtoInstanceName);

        fastFinishComponent.OnFastFinish = OnPayToRush;
        fastFinishComponent.GetTime = GetTime;

        // Refreshes the pick at once and caches the cost, so OnPayToRush has a value even before
        // the first Update.
        fastFinishComponent.CustomUpdate();
        _fastFinishCompletionCost = this.fastFinishComponent.GetFastFinishCost();
    }

    /// <summary>
    /// Detaches the timer delegates once the crop is collected. OnFastFinish stays assigned until
    /// the next SetupFastFinishPick replaces it.
    /// </summary>
    private void DeconstructFastFinish()
    {
        fastFinishComponent.IsIdle = null;
        fastFinishComponent.GetTime = null;
    }

    public void OnBuythroughInteract()
    {
        StartCrop();

        ToolInteractController.Instance.EndInteractionMode();
    }
    [Unbindable]
    public void CompleteMill()
    {
        // Marks the plot finished and saves without raising the wait-complete events that
        // FinishStage raises.
        _millCompleted = true;
        _fastFinished = true;
        SVGameManager.RequestSaveUserBlob();
    }

    void Update()
    {
        // Nothing runs before a crop is started, so idle plots skip the state machine and
        // friend-help polling.
        if (_startTime == 0)
            return;

        UpdateCurrentState();

        if (Wait)
        {
            // Outside visit mode, or on a visit-disabled plot, the pick stays hidden if either
            // hide flag is set. In a visited farm it is shown so the visitor can help.
            if (!Visit || this.visitDisabled)
            {
                fastFinishComponent.HideGuitarPick = hideGuitarPick || hideGuitarPickProgress;
            }
            else
            {
                fastFinishComponent.HideGuitarPick = false;
            }
			
            fastFinishComponent.CustomUpdate();
            // Cached every frame while waiting, so OnPayToRush reports the price that was shown.
            _fastFinishCompletionCost = this.fastFinishComponent.GetFastFinishCost();
        }
		else if (Tap && this.Visit && !this.visitDisabled)
		{
			//show guitar pick in tap state if we are in visit mode.
			fastFinishComponent.HideGuitarPick = false;
		}
        else
        {
            fastFinishComponent.HideGuitarPick = hideGuitarPick;
        }
		
		//friend help bit
		if ( Time.time > _nextFriendUpdateTime && SVEntityChunkManager.AllEntitiesLoaded && MobileStorageManager.Instance.IsInitialized)
		{
			// Throttled to one call per minor update interval, and held back until entities and
			// mobile storage are loaded.
			ShowFriendHelp();
			_nextFriendUpdateTime = Time.time + PeriodicUpdateManager.MinorUpdateIntervalSeconds;
		}
    }

    /// <summary>
    /// Returns null while ForcePlantAllPlots is active. Otherwise it builds the text arguments for
    /// the rush window and raises the view event for the owner only, with the remaining time
    /// floored at 0.
    /// </summary>
    public FastFinishParams GetFastFinishParams
    {
        get
        {
            if ( ForcePlantAllPlots.IsActive )
            {
                return null;
            }

            if (!Visit)
            {
                long eta = _startTime + this.GetWaitTime();
                int itemRemainingSeconds = Mathf.Max(0, (int)SVTime.SecondsUntil(eta));
                RaiseObjectWaitViewFastFinish(_protoHarvestable.id, itemRemainingSeconds);
            }

            ItemManager itemMan = ItemManager.Instance;

            ProtoInventoryItem item = null;
            string size = null;
            if (itemMan != null && _protoHarvestable != null)
            {
                item = itemMan.GetItem(_protoHarvestable.lootItem);
                if (item != null)
                {
                    size = item.GetItemName();
                }
            }

            var bodyReplacements = new Dictionary<string, object>();
            if (_protoHarvestable != null && !String.IsNullOrEmpty(_protoHarvestable.lootItem) )
            {
                if ( item != null )
                {
                    // calculate base loot drop
                    Dictionary<string, int> dict = LootTableManager.Instance.PeekDoobers(_protoHarvestable.lootTableId);
                 
                    // parse to string
                    int count = 0;
                    // The count comes from peeking the loot table, not spawning, so nothing is
                    // granted. An item missing from the peek leaves count at 0.
                    dict.TryGetValue(_protoHarvestable.lootItem, out count);
                    bodyReplacements["count"] = count.ToStringInvariant();
                    
                    // short math if statements for wording
                    int specificQuantityForPlural = count > 0 ? count : int.MinValue;
                    // A count of 0 passes int.MinValue instead of a quantity, so the name token is
                    // built without a specific amount.
                    bodyReplacements["itemName"] = item.GetItemNameToken(specificQuantityForPlural);
                    bodyReplacements["silentItem"] = item.GetItemNameToken(specificQuantityForPlural);
                }
            }

            FastFinishParams p = new FastFinishParams();
            // This key is overridden in visit mode and when useSpeedSeed is set; the friend
            // picture is only attached to the owner's speed-seed window.
            p.BodyTextLocKey = "FastFinish_ReadyCount";
            p.BodyTextReplacements = bodyReplacements;
            p.ItemDescription = size;

            if (Visit)
            {
                p.BodyTextLocKey = "FastFinish_SpeedSeed";
            }
            else if (useSpeedSeed)
            {
                p.BodyTextLocKey = "FastFinish_SpeedSeed";
                p.PicURL = this._friendPicURL;
            }

            return p;
        }
    }

    /// <summary>
    /// Returns null when not visiting and useSpeedSeed is off. A pending neighbor helper takes
    /// priority over the level-gated choice between the speed-seed windows.
    /// </summary>
    public string GetFastFinishPrefabPath
    {
        get
        {
            string result = null;

            if (Visit)
            {
                result = "UI-Prefabs-F2M/SpeedSeed/PickWindowVisitSpeedSeed";
            }
            else if (useSpeedSeed)
            {
                if (!string.IsNullOrEmpty(this._neighborId))
                {
                    result = "UI-Prefabs-F2M/HUD/PickWindowNeighborHelp";
                }
                else if (SVLevelManager.Instance.Level < FacebookGiftingManager.LevelGate)
                {
                    result = "UI-Prefabs-F2M/SpeedSeed/PickWindowNoSpeedSeed";
                }
                else
                {
                    result = "UI-Prefabs-F2M/SpeedSeed/PickWindowSpeedSeed";
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Called by FastFinish when the player pays. A finishCost of 0 means a speed seed was used and
    /// plays the VFX; any other cost is reported in the hard currency.
    /// </summary>
    private void OnPayToRush(int remainingSeconds, int totalSeconds, int finishCost)
    {
        string currencyName;
        if ( finishCost == 0 )
        {
            currencyName = "speedseed";
            SpeedSeedActivate();
        }
        else
        {
            currencyName = GameProtoDatabase.GetHardCostCurrencyName();
        }

        // Speed seeds are counted as 1 spent; gem rushes report the cost cached in Update.
        int transactionAmount = ( finishCost == 0 ) ? 1 : this._fastFinishCompletionCost;

        // Remaining time is the wait minus the time elapsed. Example: wait 600, started 200 ago,
        // gives 400.
        RaiseObjectWaitFastFinish(
            currencyName, transactionAmount, _protoHarvestable.id, (int)(this.GetWaitTime() - (SVTime.CurrentUnix() - this._startTime)));

		// Both flags make canCollect true: this one here, and _millCompleted inside FinishStage.
		// Update then shows the plot as Grown.
		_fastFinished = true;
        FinishStage();
    }

    private void SpeedSeedActivate()
    {
        if (speedSeedVFX != null)
        {
            GameObject vfx = (GameObject)Instantiate(speedSeedVFX);
            Transform vfxTransform = vfx.transform;
            vfxTransform.parent = this.gameObject.transform;
            vfxTransform.localScale = Vector3.one;
            vfxTransform.localPosition = Vector3.zero;
            vfxTransform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Ends the wait without collecting. It removes the ready notification, raises wait-complete,
    /// marks the mill completed, saves, and notifies GenericCrop.
    /// </summary>
    private void FinishStage()
    {
        this.ResetLocalNotification(false);
        RaiseObjectWaitComplete(_protoHarvestable);

        this._millCompleted = true;
        SVGameManager.RequestSaveUserBlob();

        GenericCrop.RaiseFastFinishComplete();
    }

    /// <summary>
    /// Skipped in visit mode and when no crop is set. addNew schedules a resource_ready
    /// notification at the end of the wait; otherwise the one under uniqueId is removed.
    /// </summary>
    private void ResetLocalNotification(bool addNew)
    {
        if (this._protoHarvestable == null || this.Visit)
            return;

        LocalNotificationManager localNotif = LocalNotificationManager.Instance;
        if (localNotif == null)
            return;

        if (addNew && !String.IsNullOrEmpty(this._protoHarvestable.lootItem))
        {
            localNotif.AddBatchedNotification(LocalNotifBatch.NotifBatchId.resource_ready, (int)LocalNotification.Type.OTHER, uniqueId, this._protoHarvestable.lootItem, (this._startTime + this.GetWaitTime()));
        }
        else
        {
            localNotif.RemoveBatchedNotification(LocalNotifBatch.NotifBatchId.resource_ready, (int)LocalNotification.Type.OTHER, uniqueId);
        }
    }

    /// <summary>
    /// Collects the crop. It returns true when there is no crop to collect or the loot was spawned
    /// and the plot reset, and false when the storage check refused.
    /// </summary>
    public bool Complete()
    {
        // A neighbor who helped adds 2 of the loot item, both in the storage check and in the
        // spawn modifier.
        bool friendFertilizerBonus = !string.IsNullOrEmpty(this._neighborId);

        ProtoCrop protoHarvestable = _protoHarvestable;
        if (protoHarvestable == null)
        {
            return true;
        }
        // Treasure chest crops spawn a chest instead of loot, so no loot dictionary is produced
        // and Collect receives null.
        bool isChest = _protoHarvestable.lootItem == "TreasureChest_01" ? true : false;

        if (CheckOverflow(friendFertilizerBonus))
        {
            // Neighbor no longer needs to help
            _neighborId = string.Empty;
            // The help card is cleared only on a successful collect; a blocked collect keeps the
            // neighbor and the card.
            ClearHelpCard();

            Vector3 worldPosition = transform.position;

            fastFinishComponent.HideGuitarPick = false;
            InventoryHelper.AddProgress(1);

            Dictionary<string, int> spawnedLootDictionary = null;

            if (!isChest)
            {
                //spawn loots from mills
                LootArgs args = new LootArgs(_protoHarvestable.lootTableId);

                Dictionary<string, int> modifier = null;

                if (friendFertilizerBonus)
                {
                    if (string.IsNullOrEmpty(_protoHarvestable.lootItem))
                    {
                        SVDebugLog.SplunkLog("GenericCropStage.Complete friendFertilizerBonus but protoDataTap.lootItem=" + _protoHarvestable.lootItem + "=null|empty");
                    }
                    else
                    {
                        modifier = new Dictionary<string, int>();
                        modifier[_protoHarvestable.lootItem] = 2; // since the framework expects a percentage int, we hard code the percentage to 2 so amount === modifier.
                    }
                }

                // Loot spawns above the plot by the collider's height when there is one, or at the
                // plot's position otherwise.
                spawnedLootDictionary = LootTableManager.Instance.SpawnDoobersAt(args, transform.position + (_collider != null ? new Vector3(0f, _collider.bounds.size.y) : Vector3.zero), 0f, modifier, true, _protoHarvestable.id);
            }
            else
            {
                //spawn a chest that gives a crap ton of loot if collected
                LootTableManager.Instance.SpawnTreasureChestAt(_protoHarvestable.lootTableId, worldPosition);
            }

            // The timer and both completion flags reset, so the next planting starts from a clean
            // state.
            _startTime = 0;
            _waitTimeBoostCalculated = false;

            _millCompleted = false;
            _fastFinished = false;

            DeconstructFastFinish();

            // Destroy page visual
            CropStateSwitchBinder propertyBinder = cropVisual.GetComponent<CropStateSwitchBinder>();
            if (propertyBinder != null)
                propertyBinder.UnBindCropStage(this);

            // The events below use the local copy taken at the top, because the field is cleared
            // here.
            _protoHarvestable = null;
            GameObject.Destroy(cropVisual);

            // Set directly, without the property change that UpdateCurrentState raises.
            this._currentState = GenericCropState.Idle;

            RaiseCollect(protoHarvestable.id, spawnedLootDictionary);
            RaiseObjectCollected(this, protoHarvestable.id);

            SVGameManager.RequestSaveUserBlob();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Predicts the collect's loot and tests whether it fits. It peeks the loot table, applies
    /// doober boosts and the friend bonus, then asks barn storage. False means it did not fit or no
    /// crop is set.
    /// </summary>
    private bool CheckOverflow(bool friendFertilizerBonus)
    {
        if (_protoHarvestable == null)
        {
            return false;
        }
        //mill specific code, check for barn storage overflow
        LootArgs args = new LootArgs(_protoHarvestable.lootTableId);

        Dictionary<string, int> peekLootDict = LootTableManager.Instance.PeekDoobers(args);
        // Boosts are applied to the peek so the check matches what Complete will actually spawn.
        peekLootDict = (Dictionary<string, int>)BoostManager.ApplyBoostOverride(peekLootDict, BoostModifierType.Doobers, this._protoHarvestable.id);

        if (friendFertilizerBonus)
        {
            if (string.IsNullOrEmpty(_protoHarvestable.lootItem))
            {
                SVDebugLog.SplunkLog("GenericCropStage.Complete friendFertilizerBonus but protoDataTap.lootItem=" + _protoHarvestable.lootItem + "=null|empty");
            }
            else
            {
                if (!peekLootDict.ContainsKey(_protoHarvestable.lootItem))
                {
                    SVDebugLog.SplunkLog("GenericCropStage.Complete friendFertilizerBonus but protoDataTap.lootItem=" + _protoHarvestable.lootItem + " not in lootItems");
                }
                else
                {
                    peekLootDict[_protoHarvestable.lootItem] = peekLootDict[_protoHarvestable.lootItem] + 2; // since the framework expects a percentage int, we hard code the percentage to 2 so amount === modifier.
                }
            }
        }

        StorageCheckResult result = FarmStorageManager.Instance.CheckForOverflow(peekLootDict);

        // During FTUE an overflow is ignored and collection goes ahead; otherwise the barn upgrade
        // dialog opens and the collect is refused.
        if (!result.success && !FTUEManager.IsFTUEActive())
        {
            // uh oh spaghettio! we overflowed barn storage.
            FarmStorageManager.ShowUpgradeDialog(result, FarmStorageType.Barn);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Shows one fly-off text per item in a peeked loot roll, multiplied by bonusMult. It does
    /// nothing unless loot tables, the pick, the prefab and a crop proto are all present.
    /// </summary>
    private void SpawnFlyOffText(int bonusMult = 1)
    {
        if (LootTableManager.Instance == null || fastFinishComponent == null || fastFinishComponent.Pick == null)
            return;

        if (_flyOffTextPrefab == null)
            return;

        ProtoCrop protoHarvestable = _protoHarvestable;
        if (protoHarvestable == null)
            return;

        // Anchored above the plot by the collider's height, converted to UI space, then raised 64
        // units.
        Vector3 pos = SVUIFollowTarget.WorldToUITransform(transform.position + new Vector3(0, _collider != null ? _collider.bounds.size.y : 0, 0));
        pos.y += 64f;

        var spawnerArgs = new LootArgs(protoHarvestable.lootTableId);
        spawnerArgs.Multiple = bonusMult;
        var dooberArrayToSpawn = LootTableManager.Instance.PeekDoobers(spawnerArgs);

        foreach (var pair in dooberArrayToSpawn)
        {
            GameObject flyOffTextInstance = (GameObject)Instantiate(_flyOffTextPrefab, Vector3.zero, Quaternion.identity);
            if (flyOffTextInstance == null)
                continue;

            // Each line shows the count and the localized item name token, with the plural chosen
            // by that count.
            string text = ZLoc.T2("App", "doober_positive", new object[] { "count", pair.Value, "thing", ZLoc.TK("Item", pair.Key + "_name", string.Empty, pair.Value) });
            SVFlyOffTextManager.Instance.SpawnText(text, pos, 2.5f, 0, fastFinishComponent.Pick.transform.parent);
        }
    }

    #region friend help
    /// <summary>
    /// Id of the neighbor who helped this crop, stored as a string. Empty means no helper; Complete
    /// clears it after a successful collect.
    /// </summary>
    private string _neighborId = string.Empty;

    [Unbindable]
    public void FastFinishFromVisit(long playerId)
    {
        //verify object is in right state
        if ( !Wait && !Tap )
        {
            return;
        }

        // Only the first helper is kept while the crop is waiting or grown; later calls leave the
        // stored id alone.
        if (this._neighborId == string.Empty)
        {
            _neighborId = playerId.ToString();
            SVGameManager.RequestSaveUserBlob();
        }
    }

    private bool _getFriendHelpDataInFlight = false;
    /// <summary>
    /// Shows or refreshes the neighbor help card for the owner. A static count shared by all plots
    /// caps how many new cards can appear at once.
    /// </summary>
    private void ShowFriendHelp()
    {
        if (Visit)
            return;
        
        if (this._neighborId == string.Empty)
            return;
		
		// At the cap, no new card is created, but an existing card is still refreshed.
		if (NeighborVisitManager.CurrentFriendshipFertilizerCount >= NeighborVisitManager.MaxFriendshipFertilizerToShow && _helpCard == null)
			return;
        
        if (this._helpCard == null)
        {
            this._helpCard = FriendGiftingHUDCard.CreateInstance();
            // Counted here and uncounted in ClearHelpCard, so the shared limit tracks cards that
            // have been created.
            NeighborVisitManager.CurrentFriendshipFertilizerCount++;
			
            if (_helpCard != null)
            {
                SVUIFollowTarget followTarget = this._helpCard.GetComponent<SVUIFollowTarget>();

                followTarget.Target = this.gameObject.transform;
                followTarget.MinScale = 0.35f;
                followTarget.MaxScale = 0.85f;

                // The card calls PopHelpCard by name through a message, so renaming that method
                // breaks the tap.
                UIButtonMessage buttonMsg = this._helpCard.AddComponent<UIButtonMessage>();
                buttonMsg.target = this.gameObject;
                buttonMsg.functionName = "PopHelpCard";
            }
        }

        if (this._helpCard != null)
        {
            List<Friend> playerList = new List<Friend>(0);

            SocialManager socialManager = SocialManager.Instance;
            if (socialManager != null)
            {
                Friend friend = socialManager.GetFriendByPID(_neighborId, false);
                if (friend != null)
                {
                    playerList.Add(friend);
                    this._friendPicURL = friend.Picture;
                }
                else if (_getFriendHelpDataInFlight == false)
                {
                    // An unknown friend is shown as a placeholder with only the id. Its data is
                    // requested once; the flag blocks repeat requests until the callback clears
                    // it.
                    friend = new Friend();
                    friend.PlayerID = _neighborId;
                    playerList.Add(friend);

                    _getFriendHelpDataInFlight = true;
                    socialManager.GetGameDataForFriends(new List<string>() { _neighborId }, HandleGetGameDataForFriends, HandleGetGameDataForFriends, true);
                }
            }

            FriendGiftingHUDCard cardComponent = this._helpCard.GetComponent<FriendGiftingHUDCard>();
            cardComponent.Setup(playerList);

            // A hidden card is only shown again while no pick window is open, so it does not sit
            // on top of one.
            if (!_helpCard.gameObject.activeSelf)
            {
                if (!PickWindowManager.Instance.IsPickWindowOpen())
                {
                    this._helpCard.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Passed as both callbacks of the request, so success and failure each clear the in-flight
    /// flag.
    /// </summary>
    private void HandleGetGameDataForFriends()
    {
        _getFriendHelpDataInFlight = false;
    }

    // A tap on the help card: the card goes (ShowFriendHelp shows it again once no pick window is
    // open) and the plot's prompt opens as a tap on the plot opens it.
    private void PopHelpCard()
    {
        if (this._helpCard != null)
            this._helpCard.SetActive(false);

        GetComponent<GenericCrop>().OnTouch(new SVTapEvent(new TapGesture()));
    }

    /// <summary>
    /// Destroys the card and lowers the shared count, flooring it at 0 so it never goes negative.
    /// </summary>
    private void ClearHelpCard()
    {
        if (this._helpCard != null)
        {
            GameObject.Destroy(this._helpCard);
            this._helpCard = null;

            NeighborVisitManager.CurrentFriendshipFertilizerCount--;
            if (NeighborVisitManager.CurrentFriendshipFertilizerCount <= 0)
                NeighborVisitManager.CurrentFriendshipFertilizerCount = 0;
        }
    }
    #endregion friend help


    #region behavior handlers
    /// <summary>
    /// Turns off hold-to-edit for good, since the flag is saved under "htee", and hands the object
    /// to SVEntitiesManager to move.
    /// </summary>
    public void ArtScheduleActivate(ArtSchedule artSchedule, params object[] parameters)
    {
		this._holdToEditEnabled = false;
		DestroyHoldToEdit();
		SVEntitiesManager.Instance.MoveEntity(this.gameObject);
    }

    public void ArtScheduleCleanup()
    {
    }
    #endregion behavior handlers
    /// <summary>
    /// Delegate given to FastFinish. It reports idle only while the crop has not started.
    /// </summary>
    private void IsIdle(out bool isIdle)
    {
        isIdle = Interact;
    }

    /// <summary>
    /// Delegate given to FastFinish. It reports the boosted wait as the duration and the start time
    /// plus that wait as the end.
    /// </summary>
    private void GetTime(out int duration, out long endTime)
    {
        duration = (int)GetWaitTime();
        endTime = (long)(_startTime + GetWaitTime());
    }
}
