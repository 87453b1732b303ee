/*
 * Shows a countdown indicator over a timed object while it is working, and on request opens a
 * pop-up window that offers ways to finish the timer early. CustomUpdate drives the cycle. Each
 * frame it pulls the duration and end time from the GetTime delegate and idleness from IsIdle,
 * spawns or removes the indicator, closes the window when its time is up, and refreshes the
 * window's labels. Callers configure the indicator with SetupPick before it spawns, and set the
 * currency and text with Setup. ShowFastFinishPrompt then builds the window and wires its buttons
 * to paid finish, speed seed, elbow grease or market actions. Dismiss destroys the window and
 * forgets the cached labels, so the next prompt starts fresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// Relies on base-class state (_duration, _endTime, _currencyName, the body text fields) and base
/// cost and finish methods. CustomUpdate stands in for a per-frame update once it is registered
/// with GameUpdateBehaviour.
/// </summary>
public class FastFinish : SVFastFinish, ICustomUpdate, IUpdateable
{
    /// <summary>
    /// CustomUpdate and GetSecondsLeft write this delegate's outputs straight into _duration and
    /// _endTime. When it is null, those fields keep whatever they last held and GetSecondsLeft
    /// reports -1.
    /// </summary>
    public GetTimeDelegate GetTime = null;

    //Callback if we need to know when the player has clicked the buy more button.
    public OpenMarketHandler OnOpenMarket;

    public const string LOC_KEY_SPEED_SEED = "FastFinish_SpeedSeed";
    public const string LOC_KEY_SPEED_SEED_SUBCOUNT = "FastFinish_SpeedSeedSubcount";
    public const string LOC_KEY_READY_COUNT = "FastFinish_ReadyCount";
    public const string LOC_KEY_READY = "FastFinish_Ready";
    public const string LOC_KEY_ITEM_NAME = "FastFinish_ItemName";

    /// <summary>
    /// Start calls this and OnDestroy calls the unregister counterpart, so the update callback is
    /// not invoked on a destroyed object.
    /// </summary>
    public void RegisterForUpdate()
    {
        GameUpdateBehaviour.RegisterForUpdate(CustomUpdate);
    }

    public void UnregisterForUpdate()
    {
        GameUpdateBehaviour.UnRegisterForUpdate(CustomUpdate);
    }

    /// <summary>
    /// Reached from the window's market button. With no subscriber, the click does nothing.
    /// </summary>
    protected void RaiseOpenMarket()
    {
        if (OnOpenMarket != null)
            OnOpenMarket();
    }

    /// <summary>
    /// Invoked just before each new indicator is spawned in CustomUpdate, not once per timer.
    /// </summary>
    public System.Action StartPick = null;
    /// <summary>
    /// When null, the object counts as idle: no indicator ever spawns and IsWorking returns false.
    /// </summary>
    public IdleDelegate IsIdle;
    /// <summary>
    /// When set, this target wins over the transform passed to SetupPick. Start copies it into
    /// _anchor.
    /// </summary>
    public Transform PickTargetOverride;
    /// <summary>
    /// Receives a synthetic tap event whenever the indicator is clicked, after any pick action.
    /// </summary>
    public SVTouchDelegate _optionalTouchDelegate;

    /// <summary>
    /// DEFAULT prices the finish through the base-class cost. The other types load their own curve
    /// coefficients and multiplier in SetupFastFinishType.
    /// </summary>
    public enum FastFinishType
    {
        DEFAULT,
        POI,
        CONSTRUCTION,
        EVENT_GEODE
    }

    protected FastFinishType _fastFinishType = FastFinishType.DEFAULT;

    #region internal structure for containing the speedup cost curve
    /// <summary>
    /// Seconds the window stays open after each ShowFastFinishPrompt call, before CustomUpdate may
    /// close it.
    /// </summary>
    protected int _widgetDisplayTime = 8;
    /// <summary>
    /// Unix time after which CustomUpdate closes the window, capped at _endTime by
    /// ShowFastFinishPrompt.
    /// </summary>
    protected long _destroyWidgetTime;
    private const string kConstructionSpeedUpCurveSetting = "SpeedupCurveCoefficients_Construction";
    private const string kConstructionInflatedSpeedUpCurveSetting = "SpeedupCurveCoefficients_Construction_Inflated";
    private const string kPoiSpeedUpCurveSetting = "SpeedupCurveCoefficients_Poi";
    private const string kEventGeodeSpeedUpCurveSetting = "SpeedupCurveCoefficients_EventGeode";
    private const string kConstructionSpeedUpMultiplierSetting = "SpeedupCurveMultiplier_Construction";
    private const string kPoiSpeedUpMultiplierSetting = "SpeedupCurveMultiplier_Poi";
    private const string kEventGeodeSpeedUpMultiplierSetting = "SpeedupCurveMultiplier_EventGeode";
    private const string kConstructionSpeedUpCurveMultiplierExperiment = "tt_construction_cost_multiplier";

    /// <summary>
    /// Callers read indexes 0 to 3 for non-default types, so the parsed setting must supply at
    /// least four values.
    /// </summary>
    protected float[] _speedupCostCurveCoefficients = new float[4];
    #endregion

    #region internal structures for the guitar pick
    private Transform _anchor;
    private string _pickIconName = "ShieldCraftable_02_Icon";
    private string _readyPickIconName;
    AnimationClip _pickIconAnim;
    AnimationClip _readyPickIconAnim;
    /// <summary>
    /// Starts as an empty array, but the first SetupPick overload stores whatever it is given,
    /// including null.
    /// </summary>
    private string[] _pickQueueIconNames = new string[0];
    private System.Action _pickAction;
    private bool _disablePickCollider;
    private bool _forcePickAlwaysReady;
    /// <summary>
    /// When non-null, SetupFastFinishWidget starts setPic to load this picture into the window.
    /// </summary>
    private string _picURL;

    /// <summary>
    /// Spawned and removed by CustomUpdate. While _pickWindow exists, no new indicator is spawned.
    /// </summary>
    private SVGuitarPick _pick = null;
    private GameObject _pickWindowContent;
    /// <summary>
    /// Created with _pickWindowContent in ShowFastFinishPrompt. Both are destroyed and cleared only
    /// by Dismiss.
    /// </summary>
    private Component _pickWindow = null;

    /// <summary>
    /// Stays 1 for DEFAULT. For the other types it is replaced by a whole-number setting.
    /// </summary>
    protected float _multiplier = 1f;
    #endregion
    /// <summary>
    /// Cached lookups into the window content. Dismiss clears them because they die with that
    /// content.
    /// </summary>
    private UILabel _lblAmount;
    private UILabel _lblFinish;
    /// <summary>
    /// While the object sits on this layer, the indicator is removed exactly as if the object were
    /// idle.
    /// </summary>
    private int _pollutedLayer;
    private String uniqueId;
    private String _protoId;
    /// <summary>
    /// Set only after a successful speed seed in visit mode and never cleared here. From then on no
    /// indicator spawns and ShowFastFinishPrompt returns at once.
    /// </summary>
    bool SpeedSeedVisitUsed = false;
    /// <summary>
    /// Marks that setPic raised the shared texture reference count, so OnDestroy lowers it exactly
    /// once.
    /// </summary>
    private bool cleanUpSocialPicRef = false;
    /// <summary>
    /// Vertical offset handed to both the indicator and the window.
    /// </summary>
    public float YOffset = 32;
    private bool _hideGuitarPick;

    void Start()
    {
        // The layer index is resolved once here and compared against gameObject.layer on every
        // update.
        _pollutedLayer = LayerMask.NameToLayer("Polluted");
        if (PickTargetOverride != null)
            _anchor = PickTargetOverride;
        RegisterForUpdate();
    }

    void OnDestroy()
    {
        // Balances the increment made in setPic. It happens only if that coroutine got as far as
        // adding the picture.
        if (cleanUpSocialPicRef)
            SVSocialPictureCache.Handle.TextureRefCount--;
        UnregisterForUpdate();
    }

    public SVGuitarPick Pick
    {
        get { return _pick; }
    }

    /// <summary>
    /// The setter pushes the flag to a live indicator. CustomUpdate also removes the indicator
    /// while the flag is true and spawns a new one once it is cleared.
    /// </summary>
    public bool HideGuitarPick
    {
        get { return _hideGuitarPick; }
        set
        {
            _hideGuitarPick = value;
            if (_pick != null)
            {
                _pick.HidePick = _hideGuitarPick;
            }
        }
    }

    /// <summary>
    /// Settings are copied onto the indicator only when it spawns, so calls made after that take
    /// effect only after RefreshPick. The ready icon is reset to iconName here, so SetupReadyPick
    /// must come afterwards. The call also loads the cost curve for the given type.
    /// </summary>
    public void SetupPick(Transform t, string iconName, string[] queueIconNames = null, bool forcePickAlwaysReady = false, bool disableGuitarPickClick = false, FastFinishType type = FastFinishType.DEFAULT)
    {
        // anchor will not be overridden if PickTargetOverride is initialized in the editor.
        if (PickTargetOverride == null)
            _anchor = t;
        _pickIconName = iconName;
        _pickQueueIconNames = queueIconNames;
        _forcePickAlwaysReady = forcePickAlwaysReady;
        _disablePickCollider = disableGuitarPickClick;
        _readyPickIconName = iconName;
        SetupFastFinishType(type);
    }

    /// <summary>
    /// pickAction runs when the indicator is clicked, because CustomUpdate hooks the click handler
    /// only when a pick action or touch delegate exists.
    /// </summary>
    public void SetupPick(Transform t, string iconName, System.Action pickAction, System.Action openAction = null, FastFinishType type = FastFinishType.DEFAULT)
    {
        SetupPick(t, iconName, null, false, false, type);
        _pickAction = pickAction;
    }

    /// <summary>
    /// The clip is applied as the indicator's icon animation at spawn time.
    /// </summary>
    public void SetupPick(Transform t, string iconName, AnimationClip clip, FastFinishType type = FastFinishType.DEFAULT)
    {
        SetupPick(t, iconName, null, false, false, type);
        _pickIconAnim = clip;
    }

    /// <summary>
    /// Overrides what the first SetupPick overload set. Passing no clip clears any earlier ready
    /// animation.
    /// </summary>
    public void SetupReadyPick(string iconName, AnimationClip clip = null)
    {
        _readyPickIconName = iconName;
        _readyPickIconAnim = clip;
    }

    /// <summary>
    /// For DEFAULT, none of the branches match, so the coefficients and multiplier keep their
    /// earlier values.
    /// </summary>
    public void SetupFastFinishType(FastFinishType type)
    {
        _fastFinishType = type;

        char[] separators = { ';' };

        ProtoSetting speedupCurve = null;

        if (_fastFinishType == FastFinishType.CONSTRUCTION)
        {
            string setting = kConstructionSpeedUpCurveSetting;
            _multiplier = (int)SVProtoDatabase.GetSetting(kConstructionSpeedUpMultiplierSetting);
            
            speedupCurve = SVProtoDatabase.GetSetting(setting);
        }
        else if (_fastFinishType == FastFinishType.POI)
        {
            speedupCurve = SVProtoDatabase.GetSetting(kPoiSpeedUpCurveSetting);
            _multiplier = (int)SVProtoDatabase.GetSetting(kPoiSpeedUpMultiplierSetting);
        }
        else if (_fastFinishType == FastFinishType.EVENT_GEODE)
        {
            speedupCurve = SVProtoDatabase.GetSetting(kEventGeodeSpeedUpCurveSetting);
            _multiplier = (int)SVProtoDatabase.GetSetting(kEventGeodeSpeedUpMultiplierSetting);
        }

        // Values separated by ';' become the coefficients; for example "1;0.5;2;3" gives {1, 0.5,
        // 2, 3}. float.Parse here uses the invariant culture and throws on a value that does not
        // parse.
        if (speedupCurve != null)
        {
            string[] coefficientsStr = speedupCurve.stringValue.Split(separators);
            _speedupCostCurveCoefficients = Array.ConvertAll(coefficientsStr, s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Both values come back through out parameters so one call fills _duration and _endTime
    /// together.
    /// </summary>
    public delegate void GetTimeDelegate(out int duration, out long endTime);
    public delegate void IdleDelegate(out bool isIdle);
    public delegate void OpenMarketHandler();

    /// <summary>
    /// Runs four stages in order: sync timing, manage the indicator's lifecycle, auto-close the
    /// window, refresh the window's labels. Timing comes first so every later stage sees the
    /// current end time.
    /// </summary>
    public void CustomUpdate()
    {
        // Registration stays in place while disabled or inactive. The method simply does nothing
        // until the object is active again.
        if (!enabled || !gameObject.activeInHierarchy)
        {
            return;
        }

        // Defaults to idle, so without an IsIdle delegate the indicator branch only ever removes.
        bool isIdle = true;

        if(IsIdle != null)
        {
            IsIdle(out isIdle);
        }

        if (GetTime != null)
        {
            GetTime(out _duration, out _endTime);
            if (_pick != null)
            {
                // Pushes values to the indicator only when they changed, for example when the end
                // time moves after a partial speed-up.
                if (_pick.Duration != _duration || _pick.EndTime != _endTime)
                {
                    _pick.EndTime = _endTime;
                    _pick.Duration = _duration;
                }
            }
        }

        // This check comes before the speed-seed gate, so an idle or polluted object loses its
        // indicator even after a visit speed seed.
        if (isIdle || gameObject.layer == _pollutedLayer)
        {
            if (_pick != null)
            {
                _pick.Remove();
                _pick = null;
            }
        }
        else if(SpeedSeedVisitUsed == false)
        {
            if (HideGuitarPick)
            {
                if (_pick != null)
                {
                    _pick.Remove();
                    _pick = null;
                }
            }
            else if (_pick == null && _pickWindow == null)
            {
                if (StartPick != null)
                {
                    StartPick();
                }
                SVGuitarPickManager pickManager = SVGuitarPickManager.Instance;
                
                GameObject pickWindowContent = null;

                // Falls back to this object's own transform when SetupPick gave no anchor and no
                // override is set.
                _pick = pickManager.SpawnPick(_duration, _endTime, (_anchor != null) ? _anchor : transform, YOffset, _pickIconName, pickWindowContent);
                _pick.SetQueueItemIcons(_pickQueueIconNames);
                _pick.forceAlwaysReady = _forcePickAlwaysReady;
                if (_pick != null)
                {
                    // During visits the indicator is capped at half scale through its
                    // follow-target component.
                    if (SVGameManager.VisitMode)
                    {
                        SVUIFollowTarget guitarPickUIFT = _pick.GetComponent<SVUIFollowTarget>();
                        if (guitarPickUIFT != null)
                        {
                            guitarPickUIFT.MaxScale = 0.5f;
                        }
                    }
                    
                    if (_pickIconAnim != null)
                    {
                        _pick.IconAnimationClip = _pickIconAnim;
                    }
                    if (_readyPickIconAnim != null)
                    {
                        _pick.ReadyAnimationClip = _readyPickIconAnim;
                    }
                    if (_readyPickIconName != null)
                    {
                        _pick.ReadyIconName = _readyPickIconName;
                    }

                    if (_pickAction != null || _optionalTouchDelegate != null)
                    {
                        _pick.ClickHandler += OnGuitarPickClicked;                        
                    }
                    // Clicking is disabled on the shared manager instance, not on this indicator
                    // alone.
                    if (_disablePickCollider)
                        SVGuitarPickManager.Instance.disablePickClicking();

                    _pick.HidePick = HideGuitarPick;
                }
            }
        }

        if (_pickWindow != null)
        {
            //Not in visit AND no time left
            if (!SVGameManager.VisitMode && GetSecondsLeft() != -1 && GetSecondsLeft() <= 1)
            {
                PickWindowManager.Instance.ShutdownPickWindow();
            }
            // close the window once its display time has passed and the game is in its default state.
            else if (SVTime.CurrentUnix() >= _destroyWidgetTime && SVGameStateManager.Instance.CurrentState() == SVGameStateManager.Instance.defaultGameState)
            {
                PickWindowManager.Instance.ShutdownPickWindow();
            }
        }

        // If content exists but the window is gone, UpdateFastFinishWidget calls Dismiss, which
        // destroys the leftover content.
        if (_pickWindow != null || _pickWindowContent != null)
        {
            UpdateFastFinishWidget();
        }
    }

    /// <summary>
    /// The base Setup runs first, with currency and cost. The text and picture fields are stored
    /// afterwards and read when the window is built.
    /// </summary>
    public virtual void Setup(
                string bodyTextLocKey,
                string currency,
                int overrideCost,
                Dictionary<string, object> bodyTextLocReplacements = null,
                string picURL = null,
                string itemDescription = null,
                bool isTitleBoosted = false,
                string titleKeyOverride = null
                )
    {
        Setup(currency, overrideCost);

        this._bodyTextLocKey = bodyTextLocKey;
        this._bodyTextReplacements = bodyTextLocReplacements;
        this._picURL = picURL;
        this._ItemDescription = itemDescription;
        this._IsTitleBoosted = isTitleBoosted;
        this._TitleKeyOverride = titleKeyOverride;
    }

    /// <summary>
    /// Same as the overload above, with every value taken from one parameter object.
    /// </summary>
    public virtual void Setup(FastFinishParams fastFinishParams)
    {
        Setup(fastFinishParams.FinishCurrency,
              fastFinishParams.FinishCostOverride);

        _bodyTextLocKey = fastFinishParams.BodyTextLocKey;
        _bodyTextReplacements = fastFinishParams.BodyTextReplacements;
        _picURL = fastFinishParams.PicURL;
        _ItemDescription = fastFinishParams.ItemDescription;
        _IsTitleBoosted = fastFinishParams.IsTitleBoosted;
        _TitleKeyOverride = fastFinishParams.TitleKeyOverride;
    }

    /// <summary>
    /// The lambda loads and instantiates the prefab only if no window is open yet.
    /// </summary>
    public override void ShowFastFinishPrompt(string prefab = "UIPrefabFolder/PickWindowFastFinish")
    {
        ShowFastFinishPrompt(
            () => GameObject.Instantiate(SVAssetManager.Load<GameObject>(prefab)));
    }

    public virtual void ShowFastFinishPrompt(GameObject prefab)
    {
        ShowFastFinishPrompt(() => GameObject.Instantiate(prefab));
    }

    /// <summary>
    /// The factory runs only when no window exists. If the manager fails to create a window,
    /// Dismiss destroys the new content. The display timer restarts on every call, even when a
    /// window is already open.
    /// </summary>
    protected void ShowFastFinishPrompt(Func<GameObject> makePickWindowContentPredicate)
    {
        if (SpeedSeedVisitUsed)
        {
            return;
        }

        if (_pickWindow == null)
        {
            _pickWindowContent = makePickWindowContentPredicate();
            if (_pickWindowContent)
            {
                _pickWindow = PickWindowManager.Instance.Create(_pickWindowContent, (_anchor != null) ? _anchor : transform, YOffset);

                if (_pickWindow == null)
                {
                    Dismiss();
                }
            }
        }

        // Example: at unix 1000 with 8 display seconds this gives 1008. If the timer ends at 1005,
        // the window closes at 1005 instead.
        _destroyWidgetTime = SVTime.CurrentUnix() + _widgetDisplayTime;

        if (_destroyWidgetTime > _endTime)
        {
            _destroyWidgetTime = _endTime;
        }

        if (_pickWindow != null)
        {
            SetupFastFinishWidget();
            UpdateFastFinishWidget();
        }

        // The indicator is removed while the window shows. CustomUpdate will not respawn it until
        // the window is gone.
        if (_pick != null)
        {
            _pick.Remove();
            _pick = null;
        }
    }

    /// <summary>
    /// Uses _endTime as last refreshed and clamps negatives to zero. It always prices through the
    /// base override cost, whatever the fast-finish type.
    /// </summary>
    public int GetFastFinishCost()
    {
        int secondsLeft = Mathf.Max(0, (int)SVTime.SecondsUntil(_endTime));
        return GetFastFinishCostWithOverride(secondsLeft);
    }

    /// <summary>
    /// A static setting lookup that does not depend on this object's timer.
    /// </summary>
    public static int GetFrenzyBoostFastFinishCost()
    {
        return (int)SVProtoDatabase.GetSetting("FrenzyBoostFastFinishOverride");
    }

    /// <summary>
    /// Example: duration 100 with 25 seconds left gives (100 - 25) / 100 = 0.75. Without a GetTime
    /// delegate the seconds are -1 and progress is 0.
    /// </summary>
    public float GetProgress()
    {
        int secondsLeft = GetSecondsLeft();
        if (secondsLeft >= 0)
        {
            return (float)(_duration - secondsLeft) / (float)_duration;
        }
        return 0.0f;
    }

    /// <summary>
    /// Refreshes _duration and _endTime as a side effect and clamps past end times to 0. -1 is
    /// reserved for "no timing source".
    /// </summary>
    public int GetSecondsLeft()
    {
        if (GetTime != null)
        {
            GetTime(out _duration, out _endTime);
            int time = Mathf.Max(0, (int)SVTime.SecondsUntil(_endTime));
            return time;
        }

        return -1;
    }

    /// <summary>
    /// Returns false when no IsIdle delegate is set, matching CustomUpdate's idle default.
    /// </summary>
    public bool IsWorking()
    {
        bool isIdle = true;

        if(IsIdle != null) {
            IsIdle(out isIdle);
        }

        return (isIdle == false);
    }

    /// <summary>
    /// The pick action runs first, then the optional touch delegate gets a fresh tap event built
    /// from an empty gesture.
    /// </summary>
    public void OnGuitarPickClicked()
    {
        if (_pickAction != null)
        {
            _pickAction();
        }

        if (_optionalTouchDelegate != null)
        {
            _optionalTouchDelegate.OnTouch(new SVTapEvent(new TapGesture()));
        }
    }

    /// <summary>
    /// Bound to the window's action button. Triggering the window's dismiss action first runs
    /// Dismiss, which SetupFastFinishWidget hooked to it. The cost is computed afterwards from
    /// _endTime, which Dismiss leaves intact. Without a player instance, nothing is charged and
    /// nothing finishes.
    /// </summary>
    void PerformFastFinish(SVButtonCallDelegate del)
    {
        if (_pickWindow == null)
        {
            return;
        }

        PickWindow pickWindow = _pickWindow.GetComponent<PickWindow>();
        if (pickWindow != null)
        {
            pickWindow.DismissAction();
        }

        int secondsLeft = (int)SVTime.SecondsUntil(_endTime);

        int cost = 1;
        // Pricing follows the same DEFAULT-versus-curve split as UpdateFastFinishWidget, so the
        // charged amount matches the label the player saw.
        if (_fastFinishType == FastFinishType.DEFAULT)
            cost = GetFastFinishCostWithOverride(secondsLeft);
        else
            cost = GetFastFinishCost(secondsLeft, _speedupCostCurveCoefficients[0], _speedupCostCurveCoefficients[1], _speedupCostCurveCoefficients[2], _speedupCostCurveCoefficients[3], _multiplier);

        if (SVPlayer.Instance != null)
        {
            // The finish runs only from the confirmation callback, after the currency deduction is
            // confirmed.
            InventoryHelper.ConfirmCurrencyDeduction(_currencyName, cost, InventoryHelper.Currency, "FastFinish",
                new Action(() =>
                           {
                               PerformFastFinishAction();
                           })
            );
        }
    }

    /// <summary>
    /// Chooses the base finish variant that matches the pricing branch, so curve types finish with
    /// the same coefficients used to charge.
    /// </summary>
    private void PerformFastFinishAction()
    {
        if (_fastFinishType == FastFinishType.DEFAULT)
        {
            this.PerformFastFinish();
        }
        else
        {
            this.PerformFastFinish(_speedupCostCurveCoefficients[0], _speedupCostCurveCoefficients[1], _speedupCostCurveCoefficients[2], _speedupCostCurveCoefficients[3], _multiplier);
        }
    }

    /// <summary>
    /// Charges and finishes without any window. It always prices through the default override cost
    /// and uses _endTime as last refreshed.
    /// </summary>
    public void PerformHeadlessFastFinish()
    {
        int secondsLeft = (int)SVTime.SecondsUntil(_endTime);
        int cost = GetFastFinishCostWithOverride(secondsLeft);
        if (SVPlayer.Instance != null)
        {
            InventoryHelper.ConfirmCurrencyDeduction(_currencyName, cost, InventoryHelper.Currency, "FastFinish",
                new Action(() =>
                           {
                               PerformFastFinish();
                           })
            );
        }
    }

    /// <summary>
    /// Coroutine that polls once per frame until the texture load callback fires. It gives up if
    /// the texture failed or the window content was dismissed meanwhile.
    /// </summary>
    IEnumerator setPic()
    {
        if (_picURL == null)
        {
            yield break;
        }

        SVSocialPictureCache.Handle imageHandle = SVSocialPictureCache.Handle.GetHandle(_picURL);
        if (imageHandle == null)
        {
            yield break;
        }

        bool loadDone = false;
        imageHandle.LoadTexture(() => { loadDone = true; });
        while (loadDone == false)
        {
            yield return null;
        }

        if (imageHandle.Texture == null || _pickWindowContent == null)
        {
            yield break;
        }

        GameObject PicAnchor = UIHelper.FindInChildren(_pickWindowContent, "PicAnchor");

        if (PicAnchor != null)
        {
            // The default head placeholder is hidden only when the loaded picture is actually
            // added.
            GameObject DefaultHead = UIHelper.FindInChildren(_pickWindowContent, "DefaultHead");

            if (DefaultHead != null)
            {
                DefaultHead.SetActive(false);
            }

            // Depth int.MaxValue places the picture above the anchor's other widgets. The 75 by 75
            // local scale sets its on-screen size.
            UITexture pic = NGUITools.AddWidget<UITexture>(PicAnchor, int.MaxValue);
            pic.material = new Material(Shader.Find("Unlit/Transparent Colored"));
            pic.material.mainTexture = imageHandle.Texture;
            pic.transform.localScale = new Vector3(75, 75, 1);

            SVSocialPictureCache.Handle.TextureRefCount++;
            cleanUpSocialPicRef = true;
        }
    }
    /// <summary>
    /// Unity's overloaded null check treats the destroyed indicator as null, so CustomUpdate spawns
    /// a new one once the object is enabled again.
    /// </summary>
    public void OnDisable()
    {
        if (_pick != null)
        {
            UnityEngine.Object.Destroy(_pick.gameObject);
        }
    }
    /// <summary>
    /// Forces a new indicator with the current settings on the next update, where the spawn checks
    /// pass.
    /// </summary>
    public void RefreshPick()
    {
        if (_pick != null)
        {
            UnityEngine.Object.Destroy(_pick.gameObject);
            _pick = null;
        }
    }

    /// <summary>
    /// Called once per ShowFastFinishPrompt. Every child is looked up by name and is optional: a
    /// missing element is skipped, not treated as an error.
    /// </summary>
    private void SetupFastFinishWidget()
    {
        if (_picURL != null)
        {
            StartCoroutine(setPic());
        }

        GameObject fastFinishBtn = UIHelper.FindInChildren(_pickWindowContent, "btn-action");
        if (fastFinishBtn != null)
        {
            SVButtonCallDelegate invButtonDelegate = fastFinishBtn.GetComponent<SVButtonCallDelegate>();
            if (invButtonDelegate)
            {
                invButtonDelegate.OnActivateMethod = PerformFastFinish;
            }
        }

        // The speed-seed price is one unit run through the boost system. Example: a boost that
        // reduces it to 0 hides the "finish for" label and shows the free label instead.
        int boostedCost = BoostManager.ApplyBoost(1, BoostModifierType.Cost, "speedseed");
        bool isFreeSpeed = boostedCost <= 0;

        GameObject lblFinishForZ = UIHelper.FindInChildren(_pickWindowContent, "lbl-FinishForZ");
        if (lblFinishForZ)
        {
            lblFinishForZ.SetActive(!isFreeSpeed);
            if (!isFreeSpeed)
            {
                UILabel z = lblFinishForZ ? lblFinishForZ.GetComponent<UILabel>() : null;
                if (z)
				{
					z.text = ZLoc.T2("Dialogs", "FastFinish_Finish", "amount", boostedCost);
				}
            }
        }

        GameObject lblFree = UIHelper.FindInChildren(_pickWindowContent, "lbl-Free");
        if (lblFree)
        {
            lblFree.SetActive(isFreeSpeed);
        }

        GameObject pickWindowTitleContainer_Regular = UIHelper.FindInChildren(_pickWindowContent, "RegularFinishTitleContainer");
        GameObject pickWindowTitleContainer_Boosted = UIHelper.FindInChildren(_pickWindowContent, "BoostedFinishTitleContainer");

        // Falls back to searching the whole content when either title container is missing.
        GameObject pickWindowTitleContainer = _pickWindowContent;

        if (pickWindowTitleContainer_Regular != null && pickWindowTitleContainer_Boosted != null)
        {
            pickWindowTitleContainer_Regular.SetActive(!_IsTitleBoosted);
            pickWindowTitleContainer_Boosted.SetActive(_IsTitleBoosted);

            pickWindowTitleContainer = _IsTitleBoosted ? pickWindowTitleContainer_Boosted : pickWindowTitleContainer_Regular;
        }

        GameObject titleGameObject = UIHelper.FindInChildren(pickWindowTitleContainer, "lbl-FinishTitle");
        UILabel titleLabel = titleGameObject ? titleGameObject.GetComponent<UILabel>() : null;
        if (titleLabel)
        {
            int secondsLeft = Mathf.Max(0, (int)SVTime.SecondsUntil(_endTime));
            string timeString = SVTime.SecondsAsFormattedString(secondsLeft);
            if (_bodyTextReplacements == null)
            {
                _bodyTextReplacements = new Dictionary<string, object>();
            }
            // Writes into the replacement dictionary stored by Setup, so the caller's dictionary
            // gains a "time" entry.
            _bodyTextReplacements["time"] = timeString;
            string titleKey = string.Empty;

            // In visit mode the fixed visit key wins, even over _TitleKeyOverride.
            if (SVGameManager.VisitMode)
            {
                titleKey = "FastFinish_SpeedSeedTitle_FF";
            }
            else
            {
                titleKey = _IsTitleBoosted ? "FastFinish_SpeedSeedTitle_Boosted" : "FastFinish_SpeedSeedTitle";
                if (!String.IsNullOrEmpty(_TitleKeyOverride))
                {
                    titleKey = _TitleKeyOverride;
                }
            }
            titleLabel.text = ZLoc.T("Dialogs", titleKey, _bodyTextReplacements);
        }

        GameObject _lblAnimalsCount = UIHelper.FindInChildren(_pickWindowContent, "lbl-AnimalsCount");
        SVLocLabel animalCountLabel = _lblAnimalsCount ? _lblAnimalsCount.GetComponent<SVLocLabel>() : null;
        if (animalCountLabel != null)
        {
            ProtoMill animal = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(_protoId);
            
            if (animal != null)
            {
                ProtoRuin ruin = SVProtoDatabase.GetDataByTypeAndId<ProtoRuin>(animal.ruinId);

                // Example: the group has 3 mill entries and the ruin proto exists, so the total is
                // 4. With 2 group entities and 1 ruin entity on the board, the label shows count 3
                // of total 4.
                var bonusRuin = ruin == null ? 0 : 1;
                int animalExistsOnBoard = SVEntitiesManager.GetWorldEntitiesByProtoId(animal.ruinId).Count;
                int animalsCountOnBoard = SVEntitiesManager.GetWorldEntitiesByGroupName(animal.groupName).Count;
                
                // total number of animals on the farm, including bonus ruin if present.
                var animalsCountTotal = SVProtoDatabase.GetDataByType<ProtoMill>().Values
                                                       .Where(x => x.groupName == animal.groupName)
                                                       .Count() + bonusRuin;

                animalCountLabel.Localize("count", animalsCountOnBoard + animalExistsOnBoard, "total", animalsCountTotal);
            }
        }

        // Transform.Find with a plain name searches direct children only, unlike the
        // FindInChildren lookups above.
        Transform seedbtn = _pickWindowContent.gameObject.transform.Find("btn-seed");
        GameObject exp1Button = seedbtn ? seedbtn.gameObject : null;
        if (exp1Button)
        {
            SVButtonCallDelegate button = exp1Button.GetComponent<SVButtonCallDelegate>();
            if (button)
            {
                button.OnActivateMethod = PerformSpeedSeed;
            }
        }
        Transform marketbtn = _pickWindowContent.gameObject.transform.Find("btn-market");
        GameObject marketButton = marketbtn ? marketbtn.gameObject : null;
        if (marketButton)
        {
            SVButtonCallDelegate button = marketButton.GetComponent<SVButtonCallDelegate>();
            if (button)
            {
                button.OnActivateMethod = PerformOpenMarket;
            }

            var textLabel = marketButton.GetComponentInChildren<SVLocLabel>();
            if (textLabel != null)
            {
                ProtoMill animal = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(_protoId);
                if (animal != null)
                {
                    textLabel.Localize("animalName", ZLoc.T("Item", animal.groupDisplayName));
                }
            }
        }

        // The enabled and disabled elbow grease buttons are wired to the same handler.
        Transform element = _pickWindowContent.gameObject.transform.Find("btn-elbowgrease");
        GameObject elbowGreaseButton = element ? element.gameObject : null;
        if (elbowGreaseButton)
        {
            SVButtonCallDelegate exp3ButtonCallDeleggate = elbowGreaseButton.GetComponent<SVButtonCallDelegate>();
            if (exp3ButtonCallDeleggate)
            {
                exp3ButtonCallDeleggate.OnActivateMethod = PerformElbowGrease;
            }
        }

        Transform btn = _pickWindowContent.gameObject.transform.Find("btn-elbowgrease-disable");
        GameObject elbowGreaseDisableButton = btn ? btn.gameObject : null;
        if (elbowGreaseDisableButton)
        {
            SVButtonCallDelegate exp3ButtonCallDeleggate = elbowGreaseDisableButton.GetComponent<SVButtonCallDelegate>();
            if (exp3ButtonCallDeleggate)
            {
                exp3ButtonCallDeleggate.OnActivateMethod = PerformElbowGrease;
            }
        }

        PickWindow pickWindow = _pickWindow.GetComponent<PickWindow>();
        if (pickWindow != null)
        {
            // Hooks Dismiss so that closing the window by any route also destroys the content and
            // clears the cached labels.
            pickWindow.DismissAction += Dismiss;
        }

    }

    /// <summary>
    /// Runs on every update while a window or content exists. Cost and remaining time are
    /// recomputed each time, so the labels count down live.
    /// </summary>
    protected virtual void UpdateFastFinishWidget()
    {
        // Destroys orphaned content left after the window itself was destroyed.
        if (_pickWindow == null)
        {
            Dismiss();
            return;
        }

        // fast finish
        int secondsLeft = Mathf.Max(0, (int)SVTime.SecondsUntil(_endTime));
        int cost;
        if (_fastFinishType == FastFinishType.DEFAULT)
            cost = GetFastFinishCostWithOverride(secondsLeft);
        else
            cost = GetFastFinishCost(secondsLeft, _speedupCostCurveCoefficients[0], _speedupCostCurveCoefficients[1], _speedupCostCurveCoefficients[2], _speedupCostCurveCoefficients[3], _multiplier);

        if (_pickWindowContent)
        {
            if (_lblAmount == null)
            {
                GameObject lblCollect = UIHelper.FindInChildren(_pickWindowContent, "lbl-CollectX");
                _lblAmount = lblCollect ? lblCollect.GetComponent<UILabel>() : null;
            }

            if (_lblFinish == null)
            {
                GameObject lblFinish = UIHelper.FindInChildren(_pickWindowContent, "lbl-FinishForY");
                _lblFinish = lblFinish ? lblFinish.GetComponent<UILabel>() : null;
            }

            // The "time" replacement is refreshed only here, so the title keeps its last time
            // whenever this label is missing or the timer reached zero.
            if (_lblAmount)
            {
                if (secondsLeft > 0)
                {
                    string timeString = SVTime.SecondsAsFormattedString(secondsLeft, 2);
                    if (_bodyTextReplacements == null)
                    {
                        _bodyTextReplacements = new Dictionary<string, object>();
                    }
                    _bodyTextReplacements["time"] = timeString;
                    _lblAmount.gameObject.SetActive(true);
                    if (!String.IsNullOrEmpty(_bodyTextLocKey))
                    {
                        _lblAmount.text = ZLoc.T(_locPackage, _bodyTextLocKey, _bodyTextReplacements);
                    }
                    else
                    {
                        _lblAmount.text = string.Empty;
                    }
                }
                else
                {
                    // At zero seconds the amount label is hidden rather than showing an empty
                    // time.
                    _lblAmount.gameObject.SetActive(false);
                }
            }

            GameObject pickWindowTitleContainer_Regular = UIHelper.FindInChildren(_pickWindowContent, "RegularFinishTitleContainer");
            GameObject pickWindowTitleContainer_Boosted = UIHelper.FindInChildren(_pickWindowContent, "BoostedFinishTitleContainer");

            GameObject pickWindowTitleContainer = _pickWindowContent;

            if (pickWindowTitleContainer_Regular != null && pickWindowTitleContainer_Boosted != null)
            {
                pickWindowTitleContainer_Regular.SetActive(!_IsTitleBoosted);
                pickWindowTitleContainer_Boosted.SetActive(_IsTitleBoosted);

                pickWindowTitleContainer = _IsTitleBoosted ? pickWindowTitleContainer_Boosted : pickWindowTitleContainer_Regular;
            }

            GameObject titleGameObject = UIHelper.FindInChildren(pickWindowTitleContainer, "lbl-FinishTitle");
            UILabel titleLabel = titleGameObject ? titleGameObject.GetComponent<UILabel>() : null;
            if (titleLabel)
            {
                string titleKey = string.Empty;

                if (SVGameManager.VisitMode)
                {
                    titleKey = "FastFinish_SpeedSeedTitle_FF";
                }
                else
                {
                    titleKey = _IsTitleBoosted ? "FastFinish_SpeedSeedTitle_Boosted" : "FastFinish_SpeedSeedTitle";
                    if (!String.IsNullOrEmpty(_TitleKeyOverride))
                    {
                        titleKey = _TitleKeyOverride;
                    }
                }
                titleLabel.text = ZLoc.T("Dialogs", titleKey, _bodyTextReplacements);
            }

            if (_lblFinish)
            {
                _lblFinish.text = ZLoc.T2("Dialogs", "FastFinish_Finish", "amount", cost);
            }
        }
    }

    /// <summary>
    /// Private and wired only from the window's button, so _pickWindow is set when it runs. In
    /// visit mode the ids from SetUniqueID identify the target. On success the window closes and
    /// the indicator is hidden, with no further spawns.
    /// </summary>
    void PerformSpeedSeed(SVButtonCallDelegate del)
    {
        if (SVGameManager.VisitMode)
        {
            if (NeighborVisitManager.Instance.UseSpeedSeed(uniqueId, _protoId, _pickWindow.transform.position))
            {
                SpeedSeedVisitUsed = true;
                PickWindow pickWindow = _pickWindow.GetComponent<PickWindow>();
                if (pickWindow != null)
                {
                    pickWindow.DismissAction();
                }

                if (_pick != null)
                {
                    _pick.gameObject.SetActive(false);
                    HideGuitarPick = true;
                }
            }
        }
        else
        {
            // An eligible player sees the intro dialog instead, and nothing is spent.
            if (SpeedSeedIntroDialog.IsEligible())
            {
                SVUIManager.Instance.OpenCustomDialog<SpeedSeedIntroDialog>();
            }
            else
            {
                string currencyName = "speedseed";
                int secondsRemaining = (int)SVTime.SecondsUntil(_endTime);

                int boostedCost = BoostManager.ApplyBoost(1, BoostModifierType.Cost, currencyName);

                SVInventory currency = InventoryHelper.Currency;

                // The seed is removed before the finish is raised. The 0 in the finish call takes
                // the place of the premium cost that the buy-through path passes.
                if (currency.GetCount(currencyName) >= boostedCost)
                {
                    currency.Remove(currencyName, boostedCost, "UseSpeedSeed", null);
                    RaiseFastFinish(secondsRemaining, _duration, 0);

                    PickWindow pickWindow = _pickWindow.GetComponent<PickWindow>();
                    if (pickWindow != null)
                    {
                        pickWindow.DismissAction();
                    }
                }
                else
                {
                    // An insufficient balance records a stat and opens the request dialog. It
                    // returns before the notification, so nothing is posted.
                    StatManager.Instance.TrackCount("hud_clicks", "out_of_currency", "view_dialog", "speedup", _ItemDescription, 1);
                    SVUIManager.Instance.OpenDialogByName("SpeedSeedRequest");
                    return;
                }

                PostFastFinishNotification(currencyName);
            }
        }
    }

    /// <summary>
    /// Visit mode does nothing. Otherwise one elbow grease, with no boost applied, finishes the
    /// timer. A shortfall opens either the elbow grease dialog or the buy-through dialog.
    /// </summary>
    void PerformElbowGrease(SVButtonCallDelegate del)
    {
        if (SVGameManager.VisitMode)
        {
        }
        else
        {
            string currencyName = "elbowgrease";

            int secondsRemaining = (int)SVTime.SecondsUntil(_endTime);
            int cost = 1;
            
            SVInventory currency = InventoryHelper.Currency;
            if (currency.GetCount(currencyName) >= cost)
            {
                currency.Remove(currencyName, cost, "UseElbowGrease", null);
                RaiseFastFinish(secondsRemaining, _duration, 0);
            }
            else
            {
                if (OutOfElbowGreaseDialog.IsEligible())
                {
                    SVUIManager.Instance.OpenDialogByName("ElbowGrease");
                    return;
                }

                OutOfElbowGrease();
                return;
            }

            PostFastFinishNotification(currencyName);
        }
    }

    /// <summary>
    /// Remaining seconds and duration are captured when the dialog opens, so a later confirmation
    /// finishes with those values. The purchase pays for the finish directly with premium currency,
    /// and no elbow grease is added to the inventory.
    /// </summary>
    public void OutOfElbowGrease()
    {
        int buythroughAmount = 1;
        int secondsRemaining = (int)SVTime.SecondsUntil(_endTime);
        int duration = _duration;

        string currencyName = "elbowgrease";
        SVInventory currency = InventoryHelper.Currency;

        ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(currencyName);
        string title = OutOfResourceDialog.GetTitleText(item.GetItemNameToken());
        string message = ZLoc.T2("Dialogs", "NeedMoreItems", "itemName", item.GetItemNameToken());
        int buythroughCost = ItemManager.Instance.GetItemCost(item.id, 1);

        OutOfResourceDialog.Open(
            title,
            message,
            item.icon,
            WellezoConvert.ToStringInvariant(OutOfResourceDialog.DEFAULT_AMOUNT),
            ZLoc.T("App", "BuyEm"),
            WellezoConvert.ToStringInvariant(buythroughCost),
            () =>
            {
                // Buy elbow grease
                string hardCurrency = GameProtoDatabase.GetHardCostCurrencyName();
                string statsClass = "elbowgrease";
                string statsFamily = item.id;

                Action confirmationCallback = new Action(() =>
                {
                    // Re-checks the balance inside the confirmation, since it may have changed
                    // while the dialogs were open.
                    if (currency.GetCount(hardCurrency) < buythroughCost)
                    {
                        SVEngineNotifications.RaiseNeedMorePremiumCurrency(statsClass, statsFamily, buythroughCost);
                    }
                    else
                    {
                        currency.Remove(hardCurrency, buythroughCost, statsClass, statsFamily);
                        StatManager.Instance.TrackEconomy(-buythroughCost, "key", "outflow", "buythrough_resources", statsClass, statsFamily, item.id);
                        RaiseFastFinish(secondsRemaining, duration, buythroughCost);
                        PostFastFinishNotification(currencyName);
                    }
                });

                InventoryHelper.ConfirmCurrencyDeduction(
                    hardCurrency,
                    buythroughCost,
                    currency,
                    statsClass,
                    confirmationCallback
                );
            },
            () =>
            {
                // Cancel
            });
    }

    /// <summary>
    /// The button argument is not read by PerformElbowGrease, so passing null is enough.
    /// </summary>
    public void PerformHeadlessElbowGrease()
    {
        PerformElbowGrease(null);
    }

    void PerformOpenMarket(SVButtonCallDelegate del)
    {
        RaiseOpenMarket();
    }

    /// <summary>
    /// These ids feed the visit speed seed and the mill lookups in the window. protoId defaults to
    /// an empty string.
    /// </summary>
    public void SetUniqueID(String id, string protoId = "")
    {
        uniqueId = id;
        _protoId = protoId;
    }

    /// <summary>
    /// Every step is guarded, so repeated calls are harmless. The cached labels are cleared because
    /// they belonged to the destroyed content.
    /// </summary>
    public void Dismiss()
    {
        if (_pickWindowContent != null)
        {
            GameObject.Destroy(_pickWindowContent);
            _pickWindowContent = null;
        }

        if (_pickWindow != null)
        {
            GameObject.Destroy(_pickWindow.gameObject);
            _pickWindow = null;
        }

        _lblAmount = null;
        _lblFinish = null;
    }
}
