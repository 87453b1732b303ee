/*
 * A farm habitat that the player feeds with a resource to start a timed wait. When the wait ends,
 * a rolled critter can be collected for loot. OnInteract checks and deducts the feed cost, then
 * calls StartHabitat, which stamps _startTime, records the feed, picks a critter and counts it in
 * crittersRescued. While a start time is set, Update runs UpdateCurrentState each frame, which
 * derives Idle, Active or Done from _startTime and the boosted wait time. Complete checks storage
 * space and opens a collect dialog whose callback pays out the loot and resets the run fields to
 * Idle. Saved fields pass through GetBlobDataToSave and RestoreFromBlobData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// Unity adds these components if they are missing. Data reads the SVDataScript's
/// ProtoInstanceName, and Awake caches the Collider that SpawnFlyOffText uses for height.
/// </summary>
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(SVDataScript))]
public class CritterHabitat
    : MonoBehaviour
    , IToolInteractDelegate
    , IUserBlobCallbacks2
{

    /// <summary>
    /// PanTo centres the camera on this transform when it is set, and on the habitat's own
    /// transform otherwise.
    /// </summary>
    public Transform panTarget;
    public float cameraDistance;

    public delegate void StartedHandler(CritterHabitat habitat, string critterId, string feedUsed);
    /// <summary>
    /// Static, so one subscription hears every habitat; the habitat argument tells them apart.
    /// StartHabitat raises it after the critter is chosen and counted.
    /// </summary>
    public static event StartedHandler Started;
    public static void RaiseStarted(CritterHabitat habitat, string critterId, string feedUsed)
    {
        // Invoking an event with no subscribers would throw a NullReferenceException, so each
        // raiser checks for null first.
        if (Started != null)
        {
            Started(habitat, critterId, feedUsed);
        }
    }

    public delegate void DoneHandler(CritterHabitat habitat, string critterId);
    /// <summary>
    /// Raised by UpdateCurrentState only on the transition into Done, just before StateChanged for
    /// the same change.
    /// </summary>
    public static event DoneHandler Done;
    public static void RaiseDone(CritterHabitat habitat, string critterId)
    {
        if (Done != null)
        {
            Done(habitat, critterId);
        }
    }

    public delegate void CollectedHandler(CritterHabitat habitat, string critterId);
    /// <summary>
    /// Raised in Complete's dialog callback after the loot is credited and before the critter is
    /// cleared, so listeners still get a valid critter id.
    /// </summary>
    public static event CollectedHandler Collected;
    public static void RaiseCollected(CritterHabitat habitat, string critterId)
    {
        if (Collected != null)
        {
            Collected(habitat, critterId);
        }
    }

    public delegate void StateChangedHandler(CritterHabitat habitat, CritterHabitatState oldState, CritterHabitatState newState, bool fromBlobLoad);
    public event StateChangedHandler StateChanged;
    /// <summary>
    /// The new state is read from _currentState, so callers must assign it before raising;
    /// UpdateCurrentState does this in that order.
    /// </summary>
    public void RaiseStateChanged(CritterHabitatState oldState, bool fromBlobLoad)
    {
        if (StateChanged != null)
        {
            StateChanged(this, oldState, _currentState, fromBlobLoad);
        }
    }

    public delegate void FeedUsedChangedHandler(CritterHabitat habitat, string oldFeedUsed, string newFeedUsed);
    public event FeedUsedChangedHandler FeedUsedChanged;
    /// <summary>
    /// Reads the new value from _feedUsed, so it is raised only after the field has been assigned.
    /// </summary>
    public void RaiseFeedUsedChanged(string oldFeedUsed)
    {
        if (FeedUsedChanged != null)
        {
            FeedUsedChanged(this, oldFeedUsed, _feedUsed);
        }
    }

    public delegate void HasEnoughResourcesChangedHandler(CritterHabitat habitat, bool hasEnoughResources);
    public event HasEnoughResourcesChangedHandler HasEnoughResourcesChanged;
    /// <summary>
    /// OnInteract raises this with false when the feed cost can't be paid, and
    /// DisableCheckRequirement raises it with true two seconds later.
    /// </summary>
    public void RaiseHasEnoughResourcesChanged()
    {
        if (HasEnoughResourcesChanged != null)
        {
            HasEnoughResourcesChanged(this, _hasEnoughResources);
        }
    }
    public delegate void NewCrittersChangedHandler(CritterHabitat habitat, bool added);
    public event NewCrittersChangedHandler NewCrittersChanged;
    /// <summary>
    /// added is true from AddNewCritter and false from RemoveNewCritter, and each fires only when
    /// the list actually changed.
    /// </summary>
    public void RaiseNewCrittersChanged(bool added)
    {
        if (NewCrittersChanged != null)
        {
            NewCrittersChanged(this, added);
        }
    }
    
    public static List<CritterHabitat> GetAll()
    {
        // Without a CritterCenter both lookups return null rather than an empty result, so callers
        // must check for null.
        if (CritterCenter.Instance == null)
        {
            return null;
        }
        return CritterCenter.Instance.GetAll();
    }

    public static CritterHabitat GetById(string id)
    {
        if (CritterCenter.Instance == null)
        {
            return null;
        }
        return CritterCenter.Instance.GetById(id);
    }

    /// <summary>
    /// Comparison for List.Sort that orders habitats by ascending LevelLock; for example, 3 against
    /// 7 gives -4, so the level-3 habitat sorts first. Null habitats or data are logged and compare
    /// as equal.
    /// </summary>
    public static int CompareByLevel(CritterHabitat a, CritterHabitat b)
    {
        if (a == null || b == null)
        {
            SVDebugLog.SplunkLog("CritterHabitat.CompareByLevel NULL(s)", string.Empty, string.Empty, false);
            return 0;
        }

        if (a.Data == null || b.Data == null)
        {
            SVDebugLog.SplunkLog("CritterHabitat.CompareByLevel DATA NULL a=" + a.name + " b=" + b.name, string.Empty, string.Empty, false);
            return 0;
        }

        return a.Data.LevelLock - b.Data.LevelLock;
    }

    public bool Interact
    {
        get
        {
            // True exactly when no run is in progress. This matches the Idle state, which
            // UpdateCurrentState also picks when _startTime is 0.
            return _startTime == 0L;
        }
    }

    public bool Wait
    {
        get
        {
            return CurrentState == CritterHabitatState.Active;
        }
    }

    public bool Tap
    {
        get
        {
            return CurrentState == CritterHabitatState.Done;
        }
    }

    public bool Visit
    {
        get
        {
            return SVGameManager.VisitMode;
        }
    }

    public bool canCollect()
    {
        // Example: a start of 1000 with a wait of 600 becomes collectable at Unix second 1600. A
        // fast finish makes it true at once, and a _completed run also passes because GetWaitTime
        // then returns 0.
        return SVTime.CurrentUnix() >= _startTime + GetWaitTime() || _fastFinished;
    }

    public List<ProtoCritter> GetCritters()
    {
        // The set merges critter ids across every feed's weight table, so a critter in two feeds
        // is listed once. Enumeration order of a HashSet is not defined, so the result has no
        // fixed order.
        HashSet<string> hs = new HashSet<string>();
        foreach (ProtoCritterHabitatFeed f in Data.feeds.Values)
        {
            List<string> cids = f.CritterWeights.Keys.ToList();
            foreach (string cid in cids)
            {
                hs.Add(cid);
            }
        }

        List<ProtoCritter> rv = new List<ProtoCritter>();
        foreach (string cid in hs)
        {
            ProtoCritter c = SVProtoDatabase.GetDataByTypeAndId<ProtoCritter>(cid);
            // Ids with no matching proto are logged and skipped, so the list can be shorter than
            // the set.
            if (c == null)
            {
                SVDebugLog.SplunkLog("CritterHabitat.GetCritters critterId=" + cid + " NOT FOUND in data; NOT adding", string.Empty, string.Empty, false);
                continue;
            }
            rv.Add(c);
        }

        return rv;
    }
    
    public List<ProtoCritter> GetLockCritters()
    {
        List<ProtoCritter> rv = GetCritters();
        // b minus a sorts by descending lockScreenPriority; for example, priorities 2 and 5 put
        // the priority-5 critter first.
        rv.Sort((a, b) => b.lockScreenPriority - a.lockScreenPriority);
        return rv;
    }
    
    /// <summary>
    /// forcedNextCritter wins; otherwise a random common critter is picked, or null when the feeds
    /// hold none.
    /// </summary>
    public ProtoCritter GetTeaseCritter()
    {
        //Can be to indicate the next critter that will spawn OR one you'd like to highlight
        if (!string.IsNullOrEmpty(forcedNextCritter))
        {
            // The forced id is returned without the common-rarity filter and may come back null
            // when no proto matches it.
            ProtoCritter fCritter = SVProtoDatabase.GetDataByTypeAndId<ProtoCritter>(forcedNextCritter);
            return fCritter;
        }

        List<ProtoCritter> allCritters = GetCritters();



        List<ProtoCritter> commons = new List<ProtoCritter>();
        foreach (ProtoCritter c in allCritters)
        {
            if (c.rarity == ProtoCritter.RARITY.COMMON)
            {
                commons.Add(c);
            }
        }

        if (commons.Count == 0)
        {
            return null;
        }

        // The int overload of Random.Range excludes its maximum, so idx falls in 0 to Count-1.
        int idx = UnityEngine.Random.Range(0, commons.Count);
        return commons[idx];
    }

    public string GetId()
    {
        return uniqueId;
    }

    public void AddNewCritter(string critterId)
    {
        // A duplicate id does nothing; only a real addition raises the event and asks for a save.
        if (!newCritters.Contains(critterId))
        {
            newCritters.Add(critterId);
            RaiseNewCrittersChanged(true);
            SVGameManager.RequestSaveUserBlob();
        }
    }

    public void RemoveNewCritter(string critterId)
    {
        // Removing an id that isn't listed does nothing, so there is no event and no save request.
        if (newCritters.Contains(critterId))
        {
            newCritters.Remove(critterId);
            RaiseNewCrittersChanged(false);
            SVGameManager.RequestSaveUserBlob();
        }
    }

    #region Properties
    // visible properties
    public long StartTime
    {
        get
        {
            return _startTime;
        }
    }

    public string FeedUsed
    {
        get
        {
            return _feedUsed;
        }
    }

    public ProtoCritter CurrentCritter
    {
        get
        {
            return _critterData;
        }
    }

    public int Level
    {
        get
        {
            return _level;
        }
        set
        {
            _level = value;
        }
    }

    public ProtoCritterHabitat Data
    {
        get
        {
            // Resolves lazily: it fetches the SVDataScript on first use, then caches the proto. It
            // returns null if there is no data script. If the lookup itself returns null,
            // _protoData stays null and the lookup runs again on the next access.
            if (_protoData == null)
            {
                if (_dataScript == null)
                {
                    _dataScript = this.GetComponent<SVDataScript>();
                    if (_dataScript == null)
                    {
                        return null;
                    }
                }

                _protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoCritterHabitat>(_dataScript.ProtoInstanceName);
            }
            return _protoData;
        }
    }

    public bool hasEnoughResources
    {
        get
        {
            return _hasEnoughResources;
        }
    }

    public int GetWaitTime()
    {
        // A completed run waits 0 seconds, which lets canCollect pass at once. Otherwise the
        // boosted wait is recalculated on each call, so active boosts are always reflected.
        if (_completed || Data == null)
        {
            return 0;
        }

        _waitTimeBoostCalculated = false;
        if (!_waitTimeBoostCalculated)
        {
            calculateWaitTimeBoost();
        }
        // Clamps a negative boosted result to 0 seconds.
        return Mathf.Max(0, _waitTimeBoost);
    }

    public CritterHabitatState CurrentState
    {
        get
        {
            return _currentState;
        }
    }

    public bool PauseUpdateState
    {
        get
        {
            return _pauseUpdateState;
        }
    }
    #endregion Properties

    #region Private variables
    // state managed internally
    private CritterHabitatVisualController _visual;

    /// <summary>
    /// Found or added by SetupFastFinishPick. Start, Update and Complete use it without a null
    /// check, so it must exist by then.
    /// </summary>
    private FastFinish fastFinishComponent;

    private SVDataScript _dataScript;

    private GameObject _flyOffTextPrefab;

    /// <summary>
    /// Assigned in Start from CraftingManager when the save had none. It keys the ready
    /// notification and the fast-finish component.
    /// </summary>
    private string uniqueId;

    /// <summary>
    /// Unix seconds at which the current run started; 0 means Idle.
    /// </summary>
    private long _startTime;

    /// <summary>
    /// Set by FinishStage and CompleteHabitat so that GetWaitTime returns 0; cleared on collection.
    /// </summary>
    private bool _completed;

    /// <summary>
    /// Makes canCollect true regardless of elapsed time, until collection clears it.
    /// </summary>
    private bool _fastFinished;

    /// <summary>
    /// Key into Data.feeds for the running feed; set to null after collection.
    /// </summary>
    private string _feedUsed;

    private ProtoCritter _critterData;

    private int _level;

    /// <summary>
    /// Unix time of the come-back reminder. It is saved so RestoreFromBlobData can schedule the
    /// reminder again at the same moment.
    /// </summary>
    private long _interactNotifTriggerTime;

    /// <summary>
    /// NonSerialized keeps it out of Unity's own serialization; it is saved through the blob
    /// instead. StartHabitat uses it in place of a roll and does not clear it.
    /// </summary>
    [NonSerialized]
    public string forcedNextCritter;

    /// <summary>
    /// Time.time throttle that limits help-card refreshes to one every 2 seconds.
    /// </summary>
    private float _nextFriendUpdateTime;

    /// <summary>
    /// The feed's wait time after GrowTime boosts. It is added to Unix seconds, so it is in
    /// seconds.
    /// </summary>
    private int _waitTimeBoost;

    private bool _waitTimeBoostCalculated;

    /// <summary>
    /// Cached from FastFinish in Start, Update and SetupFastFinishPick, and reported by OnPayToRush
    /// as the amount spent.
    /// </summary>
    private int _fastFinishCompletionCost;

    /// <summary>
    /// Starts true, so no shortage is shown until a failed interaction sets it false.
    /// </summary>
    private bool _hasEnoughResources = true;

    private CritterHabitatState _currentState;

    /// <summary>
    /// Set by StartHabitat for a first-time critter and cleared by onCritterNewCardClosed; while
    /// set, OnInteract also refuses.
    /// </summary>
    private bool _pauseUpdateState; // stops periodic updates to state and increments

    /// <summary>
    /// Created lazily by SetCritterFCUseCount and handed to the feed's roll; its useCount is saved
    /// as critterFCUseCount.
    /// </summary>
    private FullCycle _critterFC;

    /// <summary>
    /// Passed as the second FullCycle constructor argument, alongside a start value of playerId %
    /// 100.
    /// </summary>
    public const int SlotsPerQueue = 100;
    #endregion

    #region Private parameters
    // cached proto
    private ProtoCritterHabitat _protoData;
    #endregion

    #region Public constants

    // constants
    public const string CURRENT_STATE_PROPERTY_NAME = "CurrentState";

    #endregion

    #region Private methods

    private void SanityFixState()
    {
        // A loaded run that lacks its feed or critter can't be timed or collected, because
        // calculateWaitTimeBoost and Complete need both. It is logged and reset to 0, which leaves
        // the habitat Idle.
        if (_startTime != 0L)
        {
            if (string.IsNullOrEmpty(_feedUsed) || _critterData == null)
            {
                SVDebugLog.SplunkLog("CritterHabitat.SanityFixState Data.id=" + Data.id + " _startTime=" + _startTime + " but invalid _feedUsed="
                    + _feedUsed + " or _critterData=" + (_critterData != null ? _critterData.id : "NULL") + " -- resetting _startTime to 0", 
                    string.Empty, string.Empty, false);

                _startTime = 0L;
            }
        }
    }

    private void UpdateCurrentState(bool fromBlobLoad = false)
    {
        // While the new-critter card is pending, the state is frozen and no events fire.
        if (_pauseUpdateState)
        {
            return;
        }

        if (fromBlobLoad)
        {
            // The sanity check runs only for state coming from a save, not for state built in this
            // session.
            SanityFixState();
        }

        // The branch order matters: a zero start means Idle, then collectable means Done,
        // otherwise Active. Example with start 1000 and wait 600: at 1200 the state is Active, and
        // at 1600 it is Done.
        CritterHabitatState newCurrentState = CritterHabitatState.Idle;

        if (_startTime == 0L)
        {
            newCurrentState = CritterHabitatState.Idle;
        }
        else if (canCollect())
        {
            newCurrentState = CritterHabitatState.Done;
        }
        else if (_startTime > 0L)
        {
            newCurrentState = CritterHabitatState.Active;
        }

        // Events fire only on a real change, so per-frame calls with an unchanged state are
        // silent.
        if (newCurrentState != _currentState)
        {
            if (newCurrentState == CritterHabitatState.Done)
            {
                // Relies on a critter being set whenever a run is in progress; SanityFixState
                // enforces this for loaded data.
                RaiseDone(this, _critterData.id);
            }
            CritterHabitatState oldState = _currentState;
            _currentState = newCurrentState;
            RaiseStateChanged(oldState, fromBlobLoad);
        }

    }

    public void Awake()
    {
        // Registers for the user blob before any restore, so saved values can arrive before Start
        // runs.
        SVGameManager.Instance.RegisterComponentForUserBlob(this, null, true);
        // The habitat starts Idle unless a blob restore later sets a start time.
        this._startTime = 0L;
        // These static subscriptions are removed in OnDestroy; otherwise the static events would
        // keep calling a destroyed habitat.
        SVGameManager.VisitModeChanging += OnVisitModeChanging;
        _collider = GetComponent<Collider>();
        SVEntityChunkManager.LoadAddedEntitiesComplete += SVEntityChunkManager_LoadAddedEntitiesComplete;
        SVExperimentManagerBase.OnNewExperimentOverrides += OnNewExperimentOverrides;
    }

    /// <summary>
    /// Leaves the CritterCenter under Data.id and detaches every static handler. ClearHelpCard also
    /// gives back the habitat's slot in the shared help-card count.
    /// </summary>
    private void OnDestroy()
    {
        if (CritterCenter.Instance != null)
        {
            CritterCenter.Instance.DeregisterCritterHabitat(Data.id);
        }
        SVEntityChunkManager.LoadAddedEntitiesComplete -= SVEntityChunkManager_LoadAddedEntitiesComplete;
        SVGameManager.VisitModeChanging -= OnVisitModeChanging;
        BoostManager.OnBoostActivated -= OnBoostActivated;
        BoostManager.OnBoostExpired -= OnBoostExpired;
        SVEngineNotifications.ResourceChanged -= OnResourceChanged;
        SVExperimentManagerBase.OnNewExperimentOverrides -= OnNewExperimentOverrides;
        ClearHelpCard();
    }

    /// <summary>
    /// Joins CritterCenter under the proto id once chunk loading completes. Start calls this
    /// directly for habitats placed after loading.
    /// </summary>
    private void SVEntityChunkManager_LoadAddedEntitiesComplete()
    {
        if (CritterCenter.Instance == null)
        {
            return;
        }

        CritterCenter.Instance.RegisterCritterHabitat(Data.id, this);
    }

    /// <summary>
    /// Each feed's weights are reset after new experiment overrides. This applies only when the
    /// proto has already been cached.
    /// </summary>
    public void OnNewExperimentOverrides()
    {
        if (_protoData != null)
        {
            foreach (KeyValuePair<string, ProtoCritterHabitatFeed> kv in _protoData.feeds)
            {
                kv.Value.ResetWeights();
            }
        }
    }

    private void OnVisitModeChanging(bool visit)
    {
        // Entering visit mode hides any visible help card; ShowFriendHelp itself returns early in
        // visit mode.
        if (visit && _helpCard != null && _helpCard.gameObject.activeSelf)
        {
            _helpCard.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Forwards the animation event to the EventComponent of every habitat in the shared static
    /// list.
    /// </summary>
    public void FireBakeEvents(FVAnimationEvent ev)
    {
        foreach (EventComponent ec in _cropBakes)
        {
            ec.FireEvent(ev);
        }
    }//FireBakeEvents

    /// <summary>
    /// Static, so it is shared by all habitats. Start appends each habitat's EventComponent, which
    /// is null when the object has none.
    /// </summary>
    static public List<EventComponent> _cropBakes = new List<EventComponent>();

    private void Start()
    {
        // A habitat with no saved id gets a fresh one, and a save is requested so the id persists.
        if (string.IsNullOrEmpty(uniqueId))
        {
            CraftingManager craft = CraftingManager.Instance;
            if (craft != null)
            {
                uniqueId = craft.GetUniqueId("multistage");
                SVGameManager.RequestSaveUserBlob();
            }
        }

        _cropBakes.Add(gameObject.GetComponent<EventComponent>());
        _flyOffTextPrefab = SVAssetManager.Load<GameObject>("UIPrefabs/FlyOffText");
        UpdateCurrentState();
        // For an Idle habitat the ready notification is removed; for an Active one it is
        // rescheduled at start plus wait, and the fast-finish cost is refreshed.
        if (Interact)
        {
            ResetGatherLocalNotification(false);
        }
        if (Wait)
        {
            ResetGatherLocalNotification(true);
            fastFinishComponent.CustomUpdate();
            _fastFinishCompletionCost = fastFinishComponent.GetFastFinishCost();
        }

        SetCritterFCUseCount(0);
        SVEngineNotifications.ResourceChanged += OnResourceChanged;

        // Wires FastFinish to this habitat; it needs Data to be resolvable, since it reads
        // Data.id.
        SetupFastFinishPick();

        // A habitat placed after the farm has loaded joins the critter center now.
        if (SVEntityChunkManager.AllEntitiesLoaded)
        {
            SVEntityChunkManager_LoadAddedEntitiesComplete();
        }

    }

    /// <summary>
    /// The first call builds the FullCycle with a start of playerId % 100; for example, player
    /// 12345 gives 45. Later calls only overwrite useCount.
    /// </summary>
    public void SetCritterFCUseCount(int useCount)
    {
        if (_critterFC == null)
        {
            long playerId = SVGameManager.PlayerID;
            int first = (int)(playerId % 100);
            _critterFC = new FullCycle(first, SlotsPerQueue, useCount, true);
        }
        else
        {
            _critterFC.useCount = useCount;
        }
    }//SetCritterFCUseCount

    [Unbindable]
    public BlobSaveDictionary GetBlobDataToSave()
    {
        // Keys must match the names read in RestoreFromBlobData. critterId, crittersRescued and
        // forcedNextCritter are written only when set or non-empty, and the restore side handles
        // their absence.
        BlobSaveDictionary rv = new BlobSaveDictionary();

        rv.Add("uniqueId", uniqueId);
        rv.Add("startTime", _startTime);
        rv.Add("neighbor", _neighborId);
        rv.Add("completed", _completed);
        rv.Add("fastFinished", _fastFinished);
        rv.Add("feedUsed", _feedUsed);
        if (_critterData != null)
        {
            rv.Add("critterId", _critterData.id);
        }

        // Writes 0 when no FullCycle exists yet.
        rv.Add("critterFCUseCount", (_critterFC == null) ? 0 : _critterFC.useCount);

        if (crittersRescued.Keys.Count > 0)
        {
            rv.Add("crittersRescued", new BlobSaveDictionary(crittersRescued.GetEnumerator(), true));
        }

        rv.Add("newCritters", new BlobSaveList(newCritters.GetEnumerator(), true));
        rv.Add("level", _level);

        rv.Add("interactNotifTriggerTime", _interactNotifTriggerTime);

        if (forcedNextCritter != null)
        {
            rv.Add("forcedNextCritter", forcedNextCritter);
        }

        return rv;
    }//GetBlobDataToSave

    [Unbindable]
    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        // A missing key keeps the current value for most fields, so restoring a partial blob
        // leaves the rest untouched.
        uniqueId = membersAndValues.GetOrDefault("uniqueId", uniqueId);
        _startTime = membersAndValues.GetOrDefault("startTime", _startTime);
        _neighborId = membersAndValues.GetOrDefault("neighbor", _neighborId);
        // These two default to false rather than the current value, so a missing flag clears them.
        _completed = membersAndValues.GetOrDefault("completed", false);
        _fastFinished = membersAndValues.GetOrDefault("fastFinished", false);

        // The critter and feed are restored before UpdateCurrentState(true), so that
        // SanityFixState sees them.
        string critterId = membersAndValues.GetOrDefault("critterId", string.Empty);
        if (!string.IsNullOrEmpty(critterId))
        {
            SetCritter(critterId);
        }

        string oldFeedUsed = _feedUsed;
        _feedUsed = membersAndValues.GetOrDefault("feedUsed", _feedUsed);
        // Raised even when the value is unchanged.
        RaiseFeedUsedChanged(oldFeedUsed);

        SetCritterFCUseCount(membersAndValues.GetOrDefault("critterFCUseCount",  (_critterFC != null) ? _critterFC.useCount : 0));

        // An absent key gives null, which is replaced with an empty collection so that later
        // ContainsKey and Add calls work.
        crittersRescued = membersAndValues.GetDictionary<string, int>("crittersRescued");
        if (crittersRescued == null)
        {
            crittersRescued = new Dictionary<string, int>();
        }
        newCritters = membersAndValues.GetList<string>("newCritters");
        if (newCritters == null)
        {
            newCritters = new List<string>();
        }
        _level = membersAndValues.GetOrDefault("level", _level);

        _interactNotifTriggerTime = membersAndValues.GetOrDefault("interactNotifTriggerTime", _interactNotifTriggerTime);
        forcedNextCritter = membersAndValues.GetOrDefault("forcedNextCritter", forcedNextCritter);

        // Makes the boost be recalculated for the restored feed and critter.
        _waitTimeBoostCalculated = false;

        SetupFastFinishPick();
        UpdateCurrentState(true);
        // Applies any level-up that the currency inventory's XP already pays for.
        tryLevelup();
        // A restored time of 0 schedules the reminder the configured duration from now.
        ResetInteractLocalNotification(_interactNotifTriggerTime);
    }//RestoreFromBlobData

    #endregion

    #region IToolInteractDelegate implementation
    public string StatsClass
    {
        get
        {
            // Category string the interaction tool reports for this object.
            return "habitat";
        }
    }

    public string InteractSound
    {
        get
        {
            return string.Empty;
        }
    }

    public string StartSound
    {
        get
        {
            return string.Empty;
        }
    }
    #endregion

    private void OnBoostExpired(Boost boost)
    {
        // Boost start and expiry both recalculate the wait, so the Active timer follows the
        // change.
        calculateWaitTimeBoost();
    }

    private void OnBoostActivated(Boost boost)
    {
        calculateWaitTimeBoost();
    }

    private void calculateWaitTimeBoost()
    {
        // Applies GrowTime boosts to the feed's base wait time for the current critter. Without a
        // feed or a critter, the previous _waitTimeBoost is kept.
        if (Data != null)
        {
            if (!string.IsNullOrEmpty(_feedUsed) && _critterData != null)
            {
                _waitTimeBoost = BoostManager.ApplyBoost(Data.feeds[_feedUsed].waitTime, BoostModifierType.GrowTime, _critterData.id);
            }
            _waitTimeBoostCalculated = true;
        }
    }

    [Unbindable]
    public bool OnInteract(string toolAndCount)
    {
        // No data, or a pending new-critter card, rejects the interaction.
        if (Data == null)
        {
            return false;
        }

        if (_pauseUpdateState)
        {
            return false;
        }
        // Expects "name:count"; for example, "feed:3" gives resName "feed" and cost 3. Without a
        // colon tac[1] throws, and a non-numeric count makes int.Parse throw.
        string[] tac = toolAndCount.Split(':');
        string resName = tac[0];
        int cost = int.Parse(tac[1]);
        // Only an Idle habitat can be fed. Active and Done habitats return false without charging.
        if (CurrentState == CritterHabitatState.Idle)
        {
            //Spend the resource
            SVInventory currency = InventoryHelper.Currency;
            Dictionary<string, int> resourceCosts = new Dictionary<string, int>();
            resourceCosts[resName] = cost;
            // The cost is checked before it is deducted, so a failure charges nothing.
            _hasEnoughResources = InventoryHelper.CheckItems(resourceCosts, currency);

            if (_hasEnoughResources)
            {
                InventoryHelper.DeductRequirements(resourceCosts, currency, "CritterHabitatInteract", 0, (Data != null) ? Data.id : string.Empty);
                StartHabitat(resName);
                return true;
            }

            RaiseHasEnoughResourcesChanged();
            // The flag drops to false and is restored two seconds later by the coroutine.
            StartCoroutine(DisableCheckRequirement());

        }

        return false;
    }

    IEnumerator DisableCheckRequirement()
    {
        // WaitForSeconds uses scaled game time, so the pause stretches with Time.timeScale.
        yield return new WaitForSeconds(2.0f);

        _hasEnoughResources = true;
        RaiseHasEnoughResourcesChanged();
    }

    public void StartHabitat(string feedUsed)
    {
        if (Data == null)
        {
            return;
        }
        
        // Reschedules the come-back reminder from now (or removes it for a locked habitat).
        ResetInteractLocalNotification(0L);
        StatManager.Instance.TrackCount("game_actions", "habitat", Data.id, "habitat_start", feedUsed, 1);

        // Add progress tree level info here
        InventoryHelper.AddProgress(1);

        // The start stamp and feed are set before the critter roll and before the feed lookup that
        // follows.
        this._startTime = SVTime.CurrentUnix();
        string oldFeedUsed = _feedUsed;
        this._feedUsed = feedUsed;
        RaiseFeedUsedChanged(oldFeedUsed);
        _waitTimeBoostCalculated = false;
        ProtoCritterHabitatFeed feed = Data.feeds[_feedUsed];
        // Critter choice, in priority order: the tutorial critter while the FTUE is active, then
        // the forced critter, then a roll on the feed using the FullCycle.
        if (FTUEManager.IsFTUEActive())
        {
            SetCritter("Critter_Turtle");
        }
        else if (!string.IsNullOrEmpty(forcedNextCritter))
        {
            SetCritter(forcedNextCritter);
        }
        else
        {
            SetCritter(feed.RollForCritter(_critterFC, this));
        }



        // _critterData is dereferenced here; SetCritter leaves it null when the id has no proto.
        if (!crittersRescued.ContainsKey(_critterData.id))
        {
            AddNewCritter(_critterData.id);
            crittersRescued[_critterData.id] = 1;
            // State updates freeze until onCritterNewCardClosed, and the reveal card opens through
            // a delayed callback.
            _pauseUpdateState = true;


            SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative(1000L, new Scheduler.ScheduledCallback(() =>
            {
                CritterNewCard rc = SVUIManager.Instance.OpenCustomDialog<CritterNewCard>();
                rc.Initialize(null, _critterData, Data);

            }));


        }
        else
        {
            // A repeat rescue only bumps the count; for example, 1 becomes 2 on the second rescue.
            crittersRescued[_critterData.id]++;
        }

        RaiseStarted(this, _critterData.id, feedUsed);
        SVGameManager.RequestSaveUserBlob();
        // Schedules the ready notification at start plus the wait just chosen.
        ResetGatherLocalNotification(true);
    }

    public void onCritterNewCardClosed()
    {
        // Clearing the pause lets the next Update move the state on again.
        _pauseUpdateState = false;
    }

    public void SetCritter(string critterId)
    {
        // An unknown id logs an error and leaves _critterData null, replacing any previous
        // critter.
        _critterData = SVProtoDatabase.GetDataByTypeAndId<ProtoCritter>(critterId);
        if (_critterData == null)
        {
            SVDebugLog.SplunkLog("CritterHabitat.SetCritter critterId=" + critterId + " NOT FOUND in protodata", string.Empty, string.Empty, false);
            return;
        }
    }

    private void SetupFastFinishPick()
    {
        // Visit mode swaps in a different pick icon; every other setting is the same.
        string pickIcon = "icn-time-000";

        if (Visit)
        {
            pickIcon = "visitDoinker-001";
        }

        // An existing FastFinish is reused, so calling this again rewires it rather than adding
        // another.
        fastFinishComponent = gameObject.GetComponent<FastFinish>();
        if (fastFinishComponent == null)
        {
            fastFinishComponent = gameObject.AddComponent<FastFinish>();
            // The offset is applied only to a newly added component.
            fastFinishComponent.YOffset = 32f;
        }
        fastFinishComponent.HideGuitarPick = true;
        fastFinishComponent.SetupPick(transform, pickIcon, null, false, true, FastFinish.FastFinishType.DEFAULT);
        // These delegates let FastFinish query the idle state and timing and report a paid rush,
        // through OnPayToRush.
        fastFinishComponent.IsIdle = GetFastFinishIsIdle;
        fastFinishComponent.SetupReadyPick(pickIcon, null);

        fastFinishComponent.SetUniqueID(uniqueId, Data.id);
        fastFinishComponent.OnFastFinish = OnPayToRush;
        fastFinishComponent.GetTime = GetFastFinishTime;
        fastFinishComponent.CustomUpdate();
        _fastFinishCompletionCost = fastFinishComponent.GetFastFinishCost();
    }

    private void DeconstructFastFinish()
    {
        // Clears the two delegates that point back at this habitat.
        fastFinishComponent.IsIdle = null;
        fastFinishComponent.GetTime = null;
    }

    private void GetFastFinishIsIdle(out bool isIdle)
    {
        isIdle = Interact;
    }

    /// <summary>
    /// Example: a start of 1000 with a wait of 600 gives a duration of 600 and an endTime of 1600.
    /// </summary>
    private void GetFastFinishTime(out int duration, out long endTime)
    {
        duration = GetWaitTime();
        endTime = _startTime + GetWaitTime();
    }

    #region IToolInteractDelegate implementation

    public void OnBuythroughInteract()
    {
        // A buy-through on this habitat only ends the tool's interaction mode.
        ToolInteractController.Instance.EndInteractionMode();
    }
    #endregion

    /// <summary>
    /// Fast complete from remote source: visit or quest
    /// </summary>
    [Unbindable]
    public void CompleteHabitat()
    {
        // Both flags together make the wait 0 and canCollect true. The next Update then moves an
        // Active run to Done.
        _completed = true;
        _fastFinished = true;
        SVGameManager.RequestSaveUserBlob();
    }

    private void Update()
    {
        // Idle habitats skip all per-frame work.
        if (_startTime == 0L)
        {
            return;
        }

        UpdateCurrentState();

        // While Active, the fast-finish timer and cached cost are refreshed each frame.
        if (Wait)
        {
            if (!Visit)
            {
                fastFinishComponent.HideGuitarPick = true;
            }
            else
            {
                fastFinishComponent.HideGuitarPick = false;
            }
            fastFinishComponent.CustomUpdate();
            _fastFinishCompletionCost = fastFinishComponent.GetFastFinishCost();
        }
        fastFinishComponent.HideGuitarPick = true;

        // Time.time is in seconds, so the help card is refreshed at most every 2 seconds, and only
        // after all entities have loaded.
        if (Time.time > _nextFriendUpdateTime && SVEntityChunkManager.AllEntitiesLoaded)
        {
            ShowFriendHelp();
            _nextFriendUpdateTime = Time.time + 2;
        }
    }

    private void OnPayToRush(int remainingSeconds, int totalSeconds, int finishCost)
    {
        // Called by FastFinish when the player pays. A zero cost is logged as one speed item;
        // otherwise the hard currency is logged with the cost cached from the component.
        ResetInteractLocalNotification(0L);
        string splunkCurrency;
        if (finishCost == 0)
        {
            // time seeds
            splunkCurrency = "speedseed";
        }
        else
        {
            // hard cost currency
            splunkCurrency = GameProtoDatabase.GetHardCostCurrencyName();
        }

        // Example: a finishCost of 0 reports 1; any other value reports _fastFinishCompletionCost
        // rather than finishCost.
        int reportedCost = (finishCost == 0) ? 1 : _fastFinishCompletionCost;
        StatManager.Instance.TrackEconomy(-reportedCost, splunkCurrency, "outflow", "speedup", "habitat", Data.id, WellezoConvert.ToStringInvariant(remainingSeconds));

        _fastFinished = true;
        FinishStage();
    }

    private void FinishStage()
    {
        // The ready notification is removed because the run no longer needs to wait.
        ResetGatherLocalNotification(false);
        _completed = true;
        SVGameManager.RequestSaveUserBlob();
    }

    private void ResetGatherLocalNotification(bool addNew)
    {
        // Visit mode, missing data or a missing notification manager leave notifications
        // untouched.
        if (Data == null || Visit)
        {
            return;
        }

        LocalNotificationManager lnm = LocalNotificationManager.Instance;
        if (lnm == null)
        {
            return;
        }

        // Scheduling needs a critter; any other call removes the batched entry keyed by uniqueId.
        if (addNew && _critterData != null && !string.IsNullOrEmpty(_critterData.id))
        {
            lnm.AddBatchedNotification(LocalNotifBatch.NotifBatchId.resource_ready,
                LocalNotifBatch.BatchedNotifType.CritterHabitat, uniqueId, _critterData.id, _startTime + GetWaitTime());
        }
        else
        {
            lnm.RemoveBatchedNotification(LocalNotifBatch.NotifBatchId.resource_ready,
                LocalNotifBatch.BatchedNotifType.CritterHabitat, uniqueId);
        }
    }

    /// <summary>
    /// Reset the reminder to come back and use this habitat
    /// </summary>
    /// <param name="newTriggerTime">Trigger time; 0 uses the configured reminder duration from now</param>
    private void ResetInteractLocalNotification(long newTriggerTime = 0L)
    {
        // Built from the proto id, so all habitats of one type use the same reminder id.
        string triggerID = "Critter_Habitat_Interact_Reminder_" + Data.id;
        // A locked habitat gets no reminder, and its trigger time is left unchanged.
        if (Data.IsLocked)
        {
            LocalNotificationManager.Instance.RemoveLocalNotification(triggerID);
        }
        else
        {
            if (newTriggerTime == 0L)
            {
                // Example: a setting of 86400 sets the trigger to the current Unix time plus
                // 86400.
                long hoursAsSeconds = (int)SVProtoDatabase.GetSetting("Critter_Habitat_Interact_Reminder_Duration"); // Getting out in seconds - stored in hours
                newTriggerTime = SVTime.CurrentUnix() + hoursAsSeconds;
            }
            _interactNotifTriggerTime = newTriggerTime;

            string notificationText = ZLoc.T2("App", "Critter_Habitat_Interact_Reminder", new object[] { "habitat", this.Data.GetItemNameToken() });
            LocalNotif notification = new LocalNotif(triggerID, LocalNotif.NotifPriority.low, notificationText, _interactNotifTriggerTime, "feature_reminder", "critters");

            LocalNotificationManager.Instance.SetLocalNotification(notification);
            SVGameManager.RequestSaveUserBlob();
        }
    } //ResetInteractLocalNotification
    // Called when the collect action has the final say, which happens on HabitatComplete script

    public bool Complete() 
    {
        // Proceeds only if the loot fits in storage; a false return leaves the run uncollected and
        // untouched.
        if (CheckOverflow())
        {
            ResetInteractLocalNotification(0L);
            // was collected from neighbor
            _neighborId = string.Empty;

            fastFinishComponent.HideGuitarPick = false;
            InventoryHelper.AddProgress(1);

            // Peeking previews the critter loot without rolling it, so the dialog can show the
            // amounts before the player confirms.
            LootArgs critterLootArgs = new LootArgs(_critterData.lootTableId);
            Dictionary<string, int> lootItems = LootTableManager.Instance.PeekDoobers(critterLootArgs, null);

            if (Level > 0)
            {
                // Level is 1-based here: level 1 uses levels[0]'s bonus table, and level 0 has no
                // bonus.
                LootArgs bonusLootArgs = new LootArgs(Data.levels[Level - 1].bonusLootTable);
                Dictionary<string, int> bonusLootItems = LootTableManager.Instance.PeekDoobers(bonusLootArgs, null);

                //merge bonus items into critter items
                foreach (var kv in bonusLootItems)
                {
                    if (lootItems.ContainsKey(kv.Key))
                    {
                        lootItems[kv.Key] += kv.Value;
                    }
                    else
                    {
                        lootItems[kv.Key] = kv.Value;
                    }
                }
            }

            string soundName = "snd" + _critterData.id;
            SVEngineNotifications.RaiseSound(soundName, null);

            CritterHabitatCollectDialog collectDialog = SVUIManager.Instance.OpenCustomDialog<CritterHabitatCollectDialog>();
            // The payout happens only in the dialog's callback, so closing without confirming
            // grants nothing.
            collectDialog.Setup(lootItems, this, Data.GetItemName(), null, () =>
            {
                string critterItem = _critterData.photoItem;
                int photoCount = 0;
                string rewardsString = string.Empty;
                //Last chance to do anything to the loot before we collect it
                LootTableManager.Instance.RollDoobers(critterLootArgs, null);

                if (Level > 0)
                {
                    LootArgs bonusLootArgs = new LootArgs(Data.levels[Level - 1].bonusLootTable);
                    LootTableManager.Instance.RollDoobers(bonusLootArgs, null);
                }
                //Add the item s to the player's wallet
                foreach (var kv in lootItems)
                {
                    // The currency is credited from the previewed lootItems, so the player
                    // receives the amounts the dialog showed.
                    InventoryHelper.Currency.Add(kv.Key, kv.Value, Data.id + "_loot");

                    // The critter's photo item is counted separately for stats. Other items build
                    // a string such as "Coins:5;XP:2;".
                    if (kv.Key == critterItem)
                    {
                        photoCount += kv.Value;
                    }
                    else
                    {
                        rewardsString += kv.Key + ":" + kv.Value + ";";
                    }
                }
                StatManager.Instance.TrackCount("game_actions", "habitat", Data.id, "habitat_collect", critterItem + ":" + photoCount, rewardsString, 1);

                // Raised before the critter is cleared, so the id is still valid.
                RaiseCollected(this, _critterData.id);

                // The run fields are cleared before UpdateCurrentState, which then moves the state
                // to Idle and raises StateChanged.
                this._startTime = 0L;
                _waitTimeBoostCalculated = false;
                _completed = false;
                _fastFinished = false;
                string oldFeedUsed = _feedUsed;
                this._feedUsed = null;
                RaiseFeedUsedChanged(oldFeedUsed);
                _critterData = null;
                UpdateCurrentState();
                SVGameManager.RequestSaveUserBlob();
            });
            return true;
        }
        return false;
    }


    //Pan the camera to this animal when interacting in order to assist with one-handed playing
    public void PanTo()
    {
        Vector3 targetTransform = panTarget != null ? panTarget.position : transform.position;
        // Integer division gives the pixel centre; for example, 1920x1080 gives (960, 540).
        Vector3 screenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        GameActionUtils.PanCameraUninterruptedOffset(targetTransform, screenCenter, cameraDistance);
    }

    private void OnResourceChanged(string inventoryName, string itemName,int amount,int delta, bool updateHud = true)
    {
        // Only changes to this habitat's own XP item try a level-up.
        if (itemName == Data.xpItem)
        {
            tryLevelup();
        }
    }

    

    public void tryLevelup()
    {
        // Stops at the top level, when Level equals levels.Length.
        if (Level >= Data.levels.Length)
        {
            return;
        }
        SVInventory currencyInventory = SVPlayer.Instance.GetInventory("currency");
        int xpCount = currencyInventory.GetCount(Data.xpItem);
        // Example: at Level 0 with levels[0].xp of 50 and 70 XP held, Level becomes 1, 50 XP is
        // removed and 20 remains. Only one level is gained per call.
        if (xpCount >= Data.levels[Level].xp)
        {
            // Level is incremented first, so Level-1 indexes the level just reached.
            Level++;
            currencyInventory.Remove(Data.xpItem, Data.levels[Level-1].xp, "CritterHabitat.tryLevelup");
            CritterHabitatLevelupDialog levelupDialog = SVUIManager.Instance.OpenCustomDialog<CritterHabitatLevelupDialog>();
            levelupDialog.Initialize(null, Data, Data.levels[Level-1], Level);
            
        }
    }
    
    //to check if there is space for critters, seeds, and any bonusSeedsOnLevelup
    private bool CheckOverflow()
    {
        ProtoCritterHabitat data = Data;
        if (data == null)
        {
            return false;
        }

        // Repeats Complete's preview and merge, so the storage check sees the same totals the
        // player will receive.
        LootArgs critterLootArgs = new LootArgs(_critterData.lootTableId);
        Dictionary<string, int> lootItems = LootTableManager.Instance.PeekDoobers(critterLootArgs);

        if (Level > 0)
        {
            LootArgs bonusLootArgs = new LootArgs(Data.levels[Level - 1].bonusLootTable);
            Dictionary<string, int> bonusLootItems = LootTableManager.Instance.PeekDoobers(bonusLootArgs);

            //merge bonus items into critter items
            foreach (var kv in bonusLootItems)
            {
                if (lootItems.ContainsKey(kv.Key))
                {
                    lootItems[kv.Key] += kv.Value;
                }
                else
                {
                    lootItems[kv.Key] = kv.Value;
                }
            }
        }


        StorageCheckResult resultStorageCheck = FarmStorageManager.Instance.CheckForOverflow(lootItems);
        // During the FTUE, storage overflow is ignored. Otherwise the barn upgrade dialog opens
        // and collection is refused.
        if (!resultStorageCheck.success && !FTUEManager.IsFTUEActive())
        {
            FarmStorageManager.ShowUpgradeDialog(resultStorageCheck, FarmStorageType.Barn);
            return false;
        }

        return true;

    }

    private void SpawnFlyOffText(int bonusMult = 1)
    {
        // Without the loot manager, the pick, or the prefab, no text is spawned.
        if (LootTableManager.Instance == null || fastFinishComponent == null || fastFinishComponent.Pick == null || _flyOffTextPrefab == null)
        {
            return;
        }

        ProtoCritterHabitat data = Data;
        if (data == null)
        {
            return;
        }

        // The position is raised by the collider's height before conversion to UI space, then
        // lifted a further 64 UI units. For example, a height of 2 adds 2 world units.
        Vector3 spawnPos = SVUIFollowTarget.WorldToUITransform(transform.position + new Vector3(0, _collider != null ? _collider.bounds.size.y : 0f, 0));
        spawnPos.y += 64f;

        LootArgs critterLootArgs = new LootArgs(_critterData.lootTableId);
        // Multiple scales the previewed loot by bonusMult.
        critterLootArgs.Multiple = bonusMult;
        Dictionary<string, int> lootItems = LootTableManager.Instance.PeekDoobers(critterLootArgs);

        foreach (var kv in lootItems)
        {
            GameObject ftPrefab = Instantiate(_flyOffTextPrefab, Vector3.zero, Quaternion.identity) as GameObject;

            if (ftPrefab == null)
            {
                continue;
            }
            
            // Builds one localized "+count item" label per loot entry, parented under the pick's
            // parent.
            string label = ZLoc.T2("App", "doober_positive", new object[] { "count", kv.Value, "thing", ZLoc.TK("Item", kv.Key + "_name", string.Empty, kv.Value) });
            SVFlyOffTextManager.Instance.SpawnText(label, spawnPos, 2.5f, 0, fastFinishComponent.Pick.transform.parent);
        }
    }

    #region IUserBlobCallbacksSimple implementation

    /// <summary>
    /// This is only for quests, which survive visiting, and store actual IDs
    /// </summary>
    /// <param name="playerId">player ID of visited neighbor</param>
    [Unbindable]
    public void FastFinishFromVisit(long playerId)
    {
        // Records only the first neighbour, and only while the run is Active or Done. Complete
        // clears _neighborId, so a later run can take a new neighbour.
        if (Wait || Tap)
        {
            if (_neighborId == string.Empty)
            {
                _neighborId = playerId.ToString();
                SVGameManager.RequestSaveUserBlob();
            }
        }
    }
    #endregion

    /// <summary>
    /// An empty string means no neighbour helped; ShowFriendHelp compares against string.Empty.
    /// </summary>
    private string _neighborId = string.Empty;

    /// <summary>
    /// Kept out of Unity serialization and saved through the blob instead; the count is raised on
    /// each rescue in StartHabitat.
    /// </summary>
    [NonSerialized]
    public Dictionary<string, int> crittersRescued = new Dictionary<string, int>();

    [NonSerialized]
    public List<string> newCritters = new List<string>();

    private void ShowFriendHelp()
    {
        // A card is shown only at home, for a habitat that a neighbour has helped.
        if (Visit)
        {
            return;
        }

        if (_neighborId == string.Empty)
        {
            return;
        }

        // The shared cap blocks only new cards; an existing card keeps refreshing.
        if (NeighborVisitManager.CurrentFriendshipFertilizerCount >= NeighborVisitManager.MaxFriendshipFertilizerToShow && _helpCard == null)
        {
            return;
        }

        if (_helpCard == null)
        {
            _helpCard = FriendGiftingHUDCard.CreateInstance();

            // The count is shared by every habitat's card and is decremented in ClearHelpCard.
            NeighborVisitManager.CurrentFriendshipFertilizerCount++;

            if (_helpCard != null)
            {
                SVUIFollowTarget helpCardFollow = _helpCard.GetComponent<SVUIFollowTarget>();
                helpCardFollow.Target = gameObject.transform;
                helpCardFollow.MinScale = 0.35f;
                helpCardFollow.MaxScale = 0.85f;

                UIButtonMessage helpCardClickMessage = _helpCard.AddComponent<UIButtonMessage>();
                helpCardClickMessage.target = gameObject;
                // UIButtonMessage calls the method by this string name, so renaming PopHelpCard
                // breaks the tap.
                helpCardClickMessage.functionName = "PopHelpCard";
            }
        }

        if (_helpCard != null)
        {
            List<Friend> friends = new List<Friend>(0);
            SocialManager sMgr = SocialManager.Instance;

            if (sMgr != null)
            {
                // If the friend is not yet known, its data is requested and this refresh ends.
                // Update retries two seconds later.
                Friend friendByPID = sMgr.GetFriendByPID(_neighborId, false);

                if (friendByPID != null)
                {
                    friends.Add(friendByPID);
                }
                else
                {
                    //Get data and set the list to be refreshed the next time we check friends
                    sMgr.GetGameDataForFriends(new List<string>() { _neighborId });
                    return;
                }
            }
            _helpCard.GetComponent<FriendGiftingHUDCard>().Setup(friends, false);

            // The card is kept hidden while a pick window is open.
            if (!_helpCard.gameObject.activeSelf && !PickWindowManager.Instance.IsPickWindowOpen())
            {
                _helpCard.gameObject.SetActive(true);
            }
        }
    }

    // A tap on the help card: the card goes (ShowFriendHelp shows it again once no pick window is
    // open) and the habitat's prompt opens as a tap on the habitat opens it.
    private void PopHelpCard()
    {
        if (_helpCard != null)
        {
            _helpCard.SetActive(false);
        }
        // Simulates a tap on the habitat's touch behaviour; this needs an SVTouchBehavior in a
        // child.
        GetComponentInChildren<SVTouchBehavior>().OnTouch(new SVTapEvent(new TapGesture()));
    }

    private void ClearHelpCard()
    {
        // Destroying the card gives back its slot in the shared count, and the count is clamped so
        // it never goes below 0.
        if (_helpCard != null)
        {
            UnityEngine.Object.Destroy(_helpCard);
            _helpCard = null;

            NeighborVisitManager.CurrentFriendshipFertilizerCount--;
            if(NeighborVisitManager.CurrentFriendshipFertilizerCount <= 0)
            {
                NeighborVisitManager.CurrentFriendshipFertilizerCount = 0;
            }
        }
    }

    private GameObject _helpCard;

    private Collider _collider;

    #region  Expression Evaluators


    /// <summary>
    /// Expression function: given a habitat id, it returns that live habitat's FeedUsed, or the
    /// integer 0 when the habitat isn't found.
    /// </summary>
    public static object LastFeedUsedAtCritterHabitat(ProtoExpressionEvalContext evalContext, object[] args)
    {
        // this function expects one argument
        ProtoExpression.CheckArgCount("LastFeedUsedAtCritterHabitat", args, "critterHabitatId");

        string habitatId = args[0] as string;
        CritterHabitat habitat = CritterHabitat.GetById(habitatId);

        if (habitat == null)
        {
            return 0;
        }

        return habitat.FeedUsed;
    }

    /// <summary>
    /// Expression function: given a critter id, it returns how many times that critter has been
    /// rescued.
    /// </summary>
    public static object RescuedCritterCount(ProtoExpressionEvalContext evalContext, object[] args)
    {
        // this function expects one argument
        ProtoExpression.CheckArgCount("SeenCritterCount", args, "critterId");

        string critterId = args[0] as string;
        ProtoCritter critter = SVProtoDatabase.GetDataByTypeAndId<ProtoCritter>(critterId);
        if (critter == null)
        {
            return 0;
        }

        // The critter's proto names its habitat type, which is then looked up among the live
        // habitats.
        ProtoCritterHabitat habitat = critter.GetHabitat();

        // Reads the live habitat's rescue count; a critter never rescued, or a habitat not on the
        // farm, gives 0.
        CritterHabitat cHabitat = CritterHabitat.GetById(habitat.id);
        if (cHabitat == null)
        {
            return 0;
        }

        int rv = 0;
        // TryGetValue sets rv to 0 on a miss.
        cHabitat.crittersRescued.TryGetValue(critter.id, out rv);

        return rv;
    }
    #endregion

}//CritterHabitat
