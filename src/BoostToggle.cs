/*
 * A Unity component that switches child object groups and shader parameter controllers according
 * to which active boosts target the data object found on itself or a parent. Start resolves that
 * data, collects the controllers, fills a set of matching boosts from the boost manager's active
 * list and subscribes to activation and expiry events. Each change to the set goes through
 * UpdateMode, which derives OFF, BOOSTED or EXPIRING from the set and reapplies visuals only when
 * that mode changes. Timer-type boosts also speed up the child animators and restore their saved
 * speeds afterwards, and reparenting messages rebuild the controller list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class to handle turning on and off child objects based on boosts.
/// Also sets shader feature values for the burst and weather fx.
/// </summary>
public class BoostToggle : MonoBehaviour, IReparentedChildListener
{
    //triggered when boost activates from non-boost state,
    //but still active when this script is loaded
    public GameObject[] justActivatedObjs;

    //triggered when boost is finished (makes sure we don't switch
    //to off in the middle of an event
    public GameObject[] justExpiredObjs;

    //toggled on when are boosts or off if there are no boosts
    public GameObject[] activeObjs;

    //used to toggle expiring vfx
    public GameObject[] expiringObjs;

    /// <summary>
    /// Extra target id that IsBoostedBy accepts: a boost whose config target equals this string
    /// counts as targeting this object even when it differs from the data id.
    /// </summary>
    public string AlternateDataName;

    /// <summary>
    /// Controllers found under the data object's transform, inactive ones included; the array is
    /// replaced each time FindControllers runs.
    /// </summary>
    protected BaseShaderParameterController[] _parameterControllers;

    /// <summary>
    /// Value pushed to every controller for each mode: UpdateVFXValues sends INACTIVE for OFF,
    /// ACTIVE for BOOSTED and EXPIRING for EXPIRING.
    /// </summary>
    protected const float INACTIVE_BOOST_STATE = 0.0f;
    protected const float ACTIVE_BOOST_STATE = 1.1f;
    protected const float EXPIRING_BOOST_STATE = 1.2f;

    /// <summary>
    /// Resolved from the database by the data script's id; stays null when no data script is found,
    /// and IsBoostedBy then returns false for every boost.
    /// </summary>
    protected ProtoData _data     = null;
    protected IProtoMarketItem _item   = null;
    protected SVDataScript _dataScript;

    //Animators that we've modified to play at a timelapsed speed
    //(and therefore need to keep track of to modify or turn off later)
    protected Animator[] _modifiedAnimators;
    /// <summary>
    /// Index-aligned with _modifiedAnimators; holds each animator's speed from before the override
    /// so ToggleTimeVfx can restore it.
    /// </summary>
    protected float[] _originalAnimatorSpeeds;
    /// <summary>
    /// Lets ToggleTimeVfx return early when asked for the state it is already in.
    /// </summary>
    protected bool _isTimeVfxEnabled;

    /// <summary>
    /// UpdateMode only ever computes OFF, BOOSTED or EXPIRING, so starting at UNINITIALIZED makes
    /// the first UpdateMode see a change and apply visuals.
    /// </summary>
    protected BoostingMode _currentMode = BoostingMode.UNINITIALIZED;

    //When animating VFX to show time passing, the speed we speed things up at
    private const float TIME_VFX_SPEED = 4.0f;

    #region properties

    /// <summary>
    /// Recomputed on each access; a boost still in the set that no longer reports IsActive is not
    /// counted.
    /// </summary>
    protected int NumBoosts
    {
        get
        {
            int count = 0;

            foreach (Boost boost in _activeBoosts)
            {
                if (boost.IsActive())
                {
                    ++count;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// Counts tracked boosts whose config reports IsExpiringSoon; a boost with no config counts as
    /// not expiring.
    /// </summary>
    protected int NumBoostsExpiring
    {
        get
        {
            int count = 0;

            foreach (Boost boost in _activeBoosts)
            {
                if (IsBoostExpiringSoon(boost))
                {
                    ++count;
                }
            }

            return count;
        }
    }

    //Check whether any boosts are displaying time to complete via the vfx system
    protected int NumTimeBoosts
    {
        get
        {
            // Counts tracked boosts whose config has the TIMER vfx type; these drive the animator
            // speed-up.
            int count = 0;

            foreach (Boost boost in _activeBoosts)
            {
                if (IsTimeBoost(boost))
                {
                    ++count;
                }
            }

            return count;
        }
    }

    #endregion properties

    #region startup

    protected virtual void Start()
    {
        // In visit mode every object group is switched off and the component disables itself
        // before subscribing to anything, so it never reacts to boost events.
        if (SVGameManager.VisitMode)
        {
            ToggleAllObjects(false);
            enabled = false;
            return;
        }

        //look for our data component

        _dataScript = GetComponent<SVDataScript>();

        if (_dataScript == null)
        {
            // Falling back to a parent's data script lets this component sit on a child of the
            // data object.
            _dataScript = NGUITools.FindInParents<SVDataScript>(transform);
        }

        if (_dataScript != null && _dataScript.Data != null)
        {
            _data = SVProtoDatabase.GetDataByID(_dataScript.Data.id);
            _item = _data as IProtoMarketItem;

            // Subscribing on the data script's object means children added or removed there
            // trigger controller rediscovery through OnChildAdded and OnChildRemoved.
            GenericReparentingListener.SubscribeToReparentMessages(_dataScript.gameObject, OnChildAdded, OnChildRemoved);
        }
        else
        {
            // Start carries on without data: IsBoostedBy then rejects every boost and
            // FindControllers returns early, so the initial UpdateMode settles on OFF.
            SVDebugLog.SplunkLogError("BoostToggle.Awake SVDataScript not found (this object or parent).  name=" + name);
        }

        //find attached controllers for setting shader feature values
        FindControllers();

        // Controllers must be found before this, because the UpdateMode at the end of
        // InitializeBoosts pushes values to them.
        InitializeBoosts();

        // The handlers ignore boosts that don't target this object, so every instance can listen
        // to the global events.
        BoostManager.OnBoostActivated += BoostManager_OnBoostActivated;
        BoostManager.OnBoostExpired += BoostManager_OnBoostExpired;
    }

    //Go through active boosts at start to find what applies to us
    protected readonly HashSet<Boost> _activeBoosts = new HashSet<Boost>();

    /// <summary>
    /// Rebuilds the tracked set from scratch from the manager's current list; CropBoostToggle calls
    /// it again when a crop's wait starts.
    /// </summary>
    protected virtual void InitializeBoosts()
    {
        _activeBoosts.Clear();
        List<Boost> boosts = BoostManager.Instance.ActiveBoosts;

        foreach (Boost boost in boosts)
        {
            if (IsBoostedBy(boost))
            {
                AddActiveBoost(boost);
            }
        }

        if (NumBoosts > 0)
        {
            // Switches activeObjs on directly; UpdateMode then settles the final mode, so if a
            // tracked boost is already expiring, TriggerExpiring hides activeObjs again.
            TriggerActivation();
        }

        UpdateMode();
    }

    protected virtual void OnDestroy()
    {
        BoostManager.OnBoostActivated -= BoostManager_OnBoostActivated;
        BoostManager.OnBoostExpired -= BoostManager_OnBoostExpired;
        // The reparent unsubscription is skipped when the data script sits on this same
        // GameObject.
        if (_dataScript != null && _dataScript.gameObject != this.gameObject)
        {
            GenericReparentingListener.UnsubscribeFromReparentMessages(_dataScript.gameObject, OnChildAdded, OnChildRemoved);
        }
    }

    #endregion startup

    #region helpers

    /// <summary>
    /// Checks, in order: config target equals the data id, equals AlternateDataName, or equals a
    /// workshop's copiesWorkshopId, and otherwise defers to DataHelpers.DoesTarget. A boost whose
    /// id has no config in DynamicBoostManager never matches. Example: config target "X" with
    /// _data.id "X" returns true at the first check.
    /// </summary>
    public bool IsBoostedBy(Boost boost)
    {
        if (_data == null)
        {
            return false;
        }

        if (boost != null)
        {
            BoostConfig config = DynamicBoostManager.Instance.GetConfigFromId(boost.id);

            if (config == null)
            {
                return false;
            }
            
            if (config.Data.target == _data.id)
            {
                return true;
            }
            else if (config.Data.target == AlternateDataName)
            {
                return true;
            }
            // This is here for workshop boosters. If the boost target is a building item and the copies workshop id matches the targeted workshop, it boosts.
            else if (_data is ProtoWorkshop && config.Data.target == (_data as ProtoWorkshop).copiesWorkshopId) 
            {
                return true;
            }
            else
            {
                // GetTargetId is virtual; CropBoostToggle overrides it to the crop id, so crop
                // boosts are matched here.
                return DataHelpers.DoesTarget(config.Data, GetTargetId());
            }
        }

        return false;
    }

    public virtual string GetTargetId()
    {
        return _data != null ? _data.id : null;
    }

    public bool IsTimeBoost(Boost boost)
    {
        if (boost != null)
        {
            BoostConfig config = DynamicBoostManager.Instance.GetConfigFromId(boost.id);
            if (config != null)
            {
                return config.Data.vfxType == ProtoBoostConfig.VFX_TYPE.TIMER;
            }
        }

        return false;
    }

    public bool IsBoostExpiringSoon(Boost boost)
    {
        if (boost != null)
        {
            BoostConfig config = DynamicBoostManager.Instance.GetConfigFromId(boost.id);
            if (config != null)
            {
                return config.IsExpiringSoon();
            }
        }

        return false;
    }

    /// <summary>
    /// Restores any saved speeds first; then, if enabling, captures every active animator on the
    /// data object and its descendants, saves its speed and sets it to TIME_VFX_SPEED. Example: an
    /// animator at speed 1.0 runs at 4.0 and goes back to 1.0 when disabled. Enabling dereferences
    /// _dataScript; it is reached only with timer boosts tracked, and IsBoostedBy admits boosts
    /// only once _data, and so _dataScript, was found.
    /// </summary>
    private void ToggleTimeVfx(bool enable)
    {
        //stop if enabled state hasn't changed
        if (_isTimeVfxEnabled == enable)
        {
            return;
        }

        //reset previous time vfx modification
        if (_modifiedAnimators != null)
        {
            for (int i = 0; i < _modifiedAnimators.Length; ++i)
            {
                _modifiedAnimators[i].speed = _originalAnimatorSpeeds[i];
            }
        }

        // Cleared even when enabling, so each enable captures the current animator set, including
        // reparented children.
        _modifiedAnimators       = null;
        _originalAnimatorSpeeds  = null;

        //enable or disable time vfx for objects with animators
        if (enable)
        {
            _modifiedAnimators = _dataScript.gameObject.GetComponentsInChildren<Animator>();

            if (_modifiedAnimators != null)
            {
                _originalAnimatorSpeeds = new float[_modifiedAnimators.Length];

                for (int i = 0; i < _modifiedAnimators.Length; ++i)
                {
                    _originalAnimatorSpeeds[i] = _modifiedAnimators[i].speed;
                    _modifiedAnimators[i].speed = TIME_VFX_SPEED;
                }
            }
        }

        _isTimeVfxEnabled = enable;
    }

    #endregion helpers

    #region visual triggers

    /// <summary>
    /// The just-activated and just-expired groups are only ever switched on by these triggers; in
    /// this class only ToggleAllObjects switches them off, in visit mode.
    /// </summary>
    protected void TriggerJustActivated()
    {
        ToggleObjects(true, justActivatedObjs);
    }

    protected void TriggerJustExpired()
    {
        ToggleObjects(true, justExpiredObjs);
    }

    /// <summary>
    /// Each of these three triggers sets both activeObjs and expiringObjs, which keeps at most one
    /// of the two groups shown.
    /// </summary>
    protected void TriggerActivation()
    {
        ToggleObjects(true, activeObjs);
        ToggleObjects(false, expiringObjs);
    }

    protected void TriggerExpiring()
    {
        ToggleObjects(true, expiringObjs);
        ToggleObjects(false, activeObjs);
    }

    protected void TriggerUnboosted()
    {
        ToggleObjects(false, activeObjs);
        ToggleObjects(false, expiringObjs);
    }

    protected void ToggleAllObjects(bool activate)
    {
        ToggleObjects(activate, activeObjs);
        ToggleObjects(activate, expiringObjs);
        ToggleObjects(activate, justActivatedObjs);
        ToggleObjects(activate, justExpiredObjs);
    }

    #endregion visual triggers

    /// <summary>
    /// Null and already tracked boosts are ignored, since HashSet.Add returns false for duplicates.
    /// For a new boost not yet expiring, a one-shot UpdateMode is scheduled for the moment it
    /// enters its expiring window, so the mode can turn EXPIRING without any event. Example:
    /// GetSecondsUntilExpiringSoon returns 30, so the callback fires after 30000 ms; a delay of 0
    /// or less schedules nothing.
    /// </summary>
    protected void AddActiveBoost(Boost boost)
    {
        if (boost == null) return;

        bool added = _activeBoosts.Add(boost);
        if (added)
        {
            bool expiringSoon = IsBoostExpiringSoon(boost);
            if (!expiringSoon)
            {
                BoostConfig config = DynamicBoostManager.Instance.GetConfigFromId(boost.id);
                if (config != null)
                {
                    int delaySeconds = config.GetSecondsUntilExpiringSoon();
                    if (delaySeconds > 0)
                    {
                        SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative(delaySeconds*1000, UpdateMode);
                    }
                }
            }
        }
    }

    /// <summary>
    /// EXPIRING outranks BOOSTED: one expiring boost among several active ones gives EXPIRING.
    /// Values and object groups are reapplied only on a mode change; otherwise, while boosted, only
    /// the time VFX is rechecked, for example when a timer boost joins an already boosted set.
    /// </summary>
    protected void UpdateMode()
    {
        BoostingMode mode = BoostingMode.OFF;

        if (NumBoostsExpiring > 0)
        {
            mode = BoostingMode.EXPIRING;
        }
        else if (NumBoosts > 0)
        {
            mode = BoostingMode.BOOSTED;
        }

        if (mode != _currentMode)
        {
            // Set VFX values prior to visual application so that the vfx can animate into place with the correct values
            _currentMode = mode;
            UpdateVFXValues();
            switch (mode)
            {
                case BoostingMode.OFF:
                    TriggerUnboosted();
                    break;
                case BoostingMode.BOOSTED:
                    TriggerActivation();
                    break;
                case BoostingMode.EXPIRING:
                    TriggerExpiring();
                    break;
            }
        }
        else if (mode != BoostingMode.OFF)
        {
            ToggleTimeVfx(NumTimeBoosts > 0);
        }
    }

    /// <summary>
    /// Also runs after controllers are rediscovered, so newly found controllers get the current
    /// mode's value. For UNINITIALIZED nothing is applied.
    /// </summary>
    protected void UpdateVFXValues()
    {
        switch (_currentMode)
        {
            case BoostingMode.BOOSTED:
                SetControllerValues(ACTIVE_BOOST_STATE);

                ToggleTimeVfx(NumTimeBoosts > 0);
                break;
            case BoostingMode.EXPIRING:
                SetControllerValues(EXPIRING_BOOST_STATE);

                ToggleTimeVfx(NumTimeBoosts > 0);
                break;
            case BoostingMode.OFF:
                SetControllerValues(INACTIVE_BOOST_STATE);

                ToggleTimeVfx(false);
                ToggleObjects(false, activeObjs);
                ToggleObjects(false, expiringObjs);
                break;
        }
    }

    #region helperFunctions

    /// <summary>
    /// Each array passed in, and each of its elements, must be non-null, since both are
    /// dereferenced directly.
    /// </summary>
    protected void ToggleObjects(bool active, GameObject[] objs)
    {
        foreach (GameObject obj in objs)
        {
            obj.SetActive(active);
        }
    }

    protected void SetControllerValues(float val)
    {
        if (_parameterControllers != null && _parameterControllers.Length > 0)
        {
            foreach (BaseShaderParameterController cont in _parameterControllers)
            {
                cont.SetNewValue(val);
            }
        }
    }

    protected virtual void FindControllers()
    {
        if (_dataScript == null)
        {
            return;
        }

        // Passing true includes inactive children, so controllers on hidden objects get values
        // too.
        BaseShaderParameterController[] conts = _dataScript.transform.GetComponentsInChildren<BaseShaderParameterController>(true);
        _parameterControllers = conts;

        if (_parameterControllers != null)
        {
            foreach (BaseShaderParameterController cont in _parameterControllers)
            {
                if (cont is InstancedMaterialParameterController)
                {
                    // Force us to override to use the boost shader property in any instanced material controllers.
                    (cont as InstancedMaterialParameterController).SetShaderProperty("_BoostValue");
                }
            }
        }
    }
    #endregion helperFunctions

    #region events

    /// <summary>
    /// Redo shader controllers as children may have changed
    /// </summary>
    protected void FindAndUpdateControllers()
    {
        FindControllers();
        UpdateVFXValues();
    }
    
    /// <summary>
    /// A repeat activation of a tracked boost still switches the just-activated group on, because
    /// only AddActiveBoost skips duplicates.
    /// </summary>
    private void BoostManager_OnBoostActivated(Boost boost)
    {
        if (IsBoostedBy(boost))
        {
            AddActiveBoost(boost);
            TriggerJustActivated();
            UpdateMode();
        }
    }

    private void BoostManager_OnBoostExpired(Boost boost)
    {
        // Remove returns false for boosts this object isn't tracking, so unrelated expiries cause
        // no visual change.
        if (_activeBoosts.Remove(boost))
        {
            TriggerJustExpired();
            UpdateMode();
        }
    }

    /// <summary>
    /// Both reparent callbacks rebuild the controller list and reapply the current mode's values.
    /// </summary>
    public void OnChildAdded(ReparentMessenger messenger)
    {
        FindAndUpdateControllers();
    }

    public void OnChildRemoved(ReparentMessenger messenger)
    {
        FindAndUpdateControllers();
    }
    #endregion events

    /// <summary>
    /// UNINITIALIZED only serves as the starting value of _currentMode; UpdateMode never selects
    /// it.
    /// </summary>
    protected enum BoostingMode
    {
        UNINITIALIZED,
        OFF,
        BOOSTED,
        EXPIRING
    }
}
