/*
 * Runs the hire, gather and search dialog for one HirableForager. Initialize binds the single
 * model and subscribes to its new-state and discount-expiry events. The bound properties then read
 * straight through to the model and its proto data. OnView saves the camera focus and distance and
 * zooms onto the forager. OnDialogClosing plays the vignette out, restores the saved camera view
 * and records a dismiss stat. Child option slots call SelectSearchSlot or the model, and each
 * change raises NotifyPropertyChanged for the affected property names so bound views refresh.
 */
using UnityEngine;

public class HirableForagerDialog : ViewModelBase
{
    public GameObject VignettePrefab;

    protected GameObject _vignette;
    /// <summary>
    /// Stays 0 until OnView finds a camera controller. OnDialogClosing treats 0 as "nothing saved"
    /// and skips restoring the view.
    /// </summary>
    private float _oldCameraDistance;
    private Vector3 _oldCameraFocus;
    private const int REQUIRED_ARGUMENT_COUNT = 1;

    /// <summary>
    /// Set by HireNone and never cleared in this class. While it is true, HireOptions is empty and
    /// HireDescriptionKey returns the hire-none text.
    /// </summary>
    bool _selectedHireNone = false;
    protected HirableForager _hirableForager;
    protected HirableForagerSearchOptionSlot _selectedSearchSlot = null;
    /// <summary>
    /// OnView uses this zoom distance, together with CameraOffset, which is added to the forager's
    /// world position.
    /// </summary>
    public float CameraDistance = 50.0f;
    public Vector3 CameraOffset = new Vector3(250.0f, -50.0f, 0.0f);

    public HirableForager HirableForagerModel
    {
        get
        {
            return _hirableForager;
        }
        
        protected set
        {
            _hirableForager = value;
        }
    }

    void Start()
    {
        _vignette = Instantiate(VignettePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        // Parented under the dialog, then given zero local position and unit scale so it sits
        // exactly on the dialog.
        _vignette.transform.parent = transform;
        _vignette.transform.localPosition = Vector3.zero;
        _vignette.transform.localScale = Vector3.one;
        _vignette.GetComponent<Animation>().Play("Vignette_In");
    }

    /// <summary>
    /// Called by parent view model when model is ready.
    /// Views may override this to bind models manually. In most cases
    /// you will use the framework AutoBinding support so that will not be necessary.
    /// </summary>
    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // Expects exactly one model, and it must be a HirableForager. In any other case the method
        // returns without binding a model or subscribing to events.
        if (models.Length != REQUIRED_ARGUMENT_COUNT || 
            models[ZERO] as HirableForager == null)
        {
            return;
        }

        HirableForagerModel = models[ZERO] as HirableForager;
        HirableForagerModel.NewState += new HirableForager.NewStateHandler(OnNewState);
        HirableForagerModel.RehireDiscountExpired += new HirableForager.RehireDiscountExpiredHandler(OnRehireDiscountExpired);
    }

    void OnDialogClosing()
    {
        HUDTween.RaiseReset(HUDTweenType.disperse);
        if (_vignette != null)
        {
            Animation vignetteAnimation = _vignette.GetComponent<Animation>();
            if (vignetteAnimation != null)
            {
                vignetteAnimation.Play("Vignette_Out");
            }
        }

        SVRtsCameraController rtsController;
        if (Camera.main != null)
        {
            rtsController = Camera.main.GetComponent<SVRtsCameraController>();
            if (rtsController != null)
            {
                // The view is restored only when OnView saved a positive distance.
                if (_oldCameraDistance > 0.0f)
                {
                    rtsController.FocusAtLocation(_oldCameraFocus, _oldCameraDistance, 1.0f);
                }
            }
        }

        // The dismiss stat uses a different path depending on whether the free trial hire has
        // already been used.
        if (HirableForagerModel.UsedTrialHire)
        {
            StatManager.Instance.TrackCount("game_actions", "premium_help", "dismiss", 1);
        }
        else
        {
            StatManager.Instance.TrackCount("game_actions", "premium_help", "free_trial", "dismiss", 1);
        }
    }

    public HirableForagerState State
    {
        get
        {
            return HirableForagerModel.State;
        }
    }

    public HirableForagerHireOption[] HireOptions
    {
        get 
        {
            // After HireNone, an empty array is returned so no hire slots are shown.
            if (_selectedHireNone)
            {
                return new HirableForagerHireOption[0];
            }
            else
            {
                return HirableForagerModel.GetHireOptions();
            }
        }
    }

    public HirableForagerGatherOption[] GatherOptions
    {
        get
        {
            return HirableForagerModel.GetGatherOptions();
        }
    }

    public HirableForagerSearchOption[] SearchOptions
    {
        get
        {
            return HirableForagerModel.GetSearchOptions();
        }
    }

    public string HireDescriptionKey
    {
        get
        {
            // Key order: hire-none first, then an unused trial, then an active rehire discount,
            // and the normal hire text last.
            if (_selectedHireNone)
            {
                return HirableForagerModel.ProtoData.hireNoneDescriptionKey;
            }
            else if (!HirableForagerModel.UsedTrialHire)
            {
                return HirableForagerModel.ProtoData.trialHireDescriptionKey;
            }
            else if (HirableForagerModel.RehireDiscountActive)
            {
                return HirableForagerModel.ProtoData.rehireDiscountDescriptionKey;
            }
            else
            {
                return HirableForagerModel.ProtoData.hireDescriptionKey;
            }
        }
    }

    public string SearchDescriptionKey
    {
        get
        {
            return HirableForagerModel.ProtoData.searchDescriptionKey;
        }
    }

    public string SearchCompleteDescriptionKey
    {
        get
        {
            return HirableForagerModel.ProtoData.searchCompleteDescriptionKey;
        }
    }

    public string CooldownDescriptionKey
    {
        get
        {
            return HirableForagerModel.ProtoData.cooldownDescriptionKey;
        }
    }

    public bool HasSelectedSearchSlot
    {
        get
        {
            return _selectedSearchSlot != null;
        }
    }

    [Observe(ObserveFrequency.Second)]
    public float HireTimeLeft
    {
        get
        {
            // Don't display time until view is popped
            if (HirableForagerModel.HireEndTimestamp == long.MaxValue ||
                HirableForagerModel.HireEndTimestamp < 0)
            {
                return 0.0f;
            }

            float seconds = SVTime.SecondsUntil(HirableForagerModel.HireEndTimestamp);

            return seconds;
        }
    }

    [Observe(ObserveFrequency.Second)]
    public float CooldownTimeLeft
    {
        get
        {
            // Uses the same unset-timestamp rule as HireTimeLeft, applied to the cooldown end.
            if (HirableForagerModel.CooldownEndTimestap == long.MaxValue ||
                HirableForagerModel.CooldownEndTimestap < 0)
            {
                return 0.0f;
            }

            float seconds = SVTime.SecondsUntil(HirableForagerModel.CooldownEndTimestap);

            return seconds;
        }
    }

    [Observe(ObserveFrequency.Second)]
    public float RehireDiscountTimeLeft
    {
        get
        {
            if (HirableForagerModel.RehireDiscountEndTimestamp == long.MaxValue ||
                HirableForagerModel.RehireDiscountEndTimestamp < 0)
            {
                return 0.0f;
            }

            float seconds = SVTime.SecondsUntil(HirableForagerModel.RehireDiscountEndTimestamp);

            return seconds;
        }
    }

    public bool RehireDiscountActive
    {
        get
        {
            return HirableForagerModel.RehireDiscountActive;
        }
    }

    public bool SelectedHireNone
    {
        get
        {
            return _selectedHireNone;
        }
    }

    public bool IsLevelLocked
    {
        get
        {
            return HirableForagerModel.IsLevelLocked;
        }
    }

    public string SelectedSearchIcon
    {
        get
        {
            return _selectedSearchSlot != null ? _selectedSearchSlot.Icon : string.Empty;
        }
    }

    public string SelectedSearchItemName
    {
        get
        {
            if (_selectedSearchSlot != null)
            {
                // Looks up the inventory item named by the selected option to get its display
                // name.
                ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_selectedSearchSlot.Option.ItemName);
                return item.GetItemName();
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public void OnNewState(HirableForagerState newState, HirableForagerState lastState)
    {
        // On each state change the model first gets a chance to start its rehire discount timer.
        // Then views re-read the discount flag, the state and the three option lists.
        HirableForagerModel.TryStartRehireTimer();

        NotifyPropertyChanged("RehireDiscountActive");
        NotifyPropertyChanged("State");
        NotifyPropertyChanged("HireOptions");
        NotifyPropertyChanged("GatherOptions");
        NotifyPropertyChanged("SearchOptions");
    }

    public void OnRehireDiscountExpired()
    {
        NotifyPropertyChanged("RehireDiscountActive");
        NotifyPropertyChanged("HireOptions");
    }

    public void SelectSearchSlot(HirableForagerSearchOptionSlot slot)
    {
        // The previous slot is deselected first, so only the newly tapped slot stays marked as
        // selected.
        if (_selectedSearchSlot != null)
        {
            _selectedSearchSlot.SetSelected(false);
        }

        slot.SetSelected(true);
        _selectedSearchSlot = slot;

        NotifyPropertyChanged("HasSelectedSearchSlot");
        NotifyPropertyChanged("SelectedSearchIcon");
        NotifyPropertyChanged("SelectedSearchItemName");
    }

    public void SearchForSelectedSlot()
    {
        // With no slot selected, nothing is searched and the dialog stays open. A diagnostic
        // message is logged.
        if (_selectedSearchSlot == null)
        {
            SVDebugLog.SplunkLog("HirableForagerDialog.SearchForSelectedSlot _selectedSearchSlot=null", string.Empty, string.Empty, false);
        }
        else
        {
            // The selection is cleared after the search starts, then the dialog closes with both
            // flags false.
            HirableForagerModel.SearchFor(_selectedSearchSlot.Option.ItemName);
            _selectedSearchSlot = null;
            NotifyPropertyChanged("HasSelectedSearchSlot");

            SVDialog dialog = GetComponent<SVDialog>();
            dialog.CloseDialog(false, false);
        }
    }

    public void GatherNone()
    {
        // Also drops any pending search selection, so the search confirmation no longer applies.
        HirableForagerModel.GatherNone();
        _selectedSearchSlot = null;
        NotifyPropertyChanged("HasSelectedSearchSlot");
    }

    public void HireNone()
    {
        _selectedHireNone = true;
        NotifyPropertyChanged("SelectedHireNone");
        NotifyPropertyChanged("HireDescriptionKey");
        NotifyPropertyChanged("HireOptions");
    }

    public void OnView()
    {
        // The camera state is saved here. OnDialogClosing can only restore the view if this has
        // run first.
        HirableForagerModel.TryStartRehireTimer();

        if (HirableForagerModel.UsedTrialHire)
        {
            // After the trial is used, the view stat records whether the rehire discount is
            // active. Before that, it goes under free_trial.
            StatManager.Instance.TrackCount("game_actions", "premium_help", "view", HirableForagerModel.RehireDiscountActive ? "discounted" : "regular", 1);
        }
        else
        {
            StatManager.Instance.TrackCount("game_actions", "premium_help", "free_trial", "view", 1);
        }

        SVRtsCameraController rtsController = Camera.main.GetComponent<SVRtsCameraController>();
        if (rtsController != null)
        {
            // OnDialogClosing pans back to this saved focus and distance.
            _oldCameraFocus = rtsController.GetCameraFocus();
            _oldCameraDistance = rtsController.GetPerspectiveDistance();
            // With the default values, a forager at (0,0,0) gives a focus of (250,-50,0) at
            // distance 50.
            rtsController.FocusAtLocation(this.HirableForagerModel.transform.position + CameraOffset, CameraDistance, 1.0f);
        }
    }
}
