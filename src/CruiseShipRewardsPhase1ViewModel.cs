/*
 * Runs the first rewards screen as a chain of three steps. When the slide-in animation bound to
 * True finishes, bindings are told to read GuildRewardProgress, which drives the progress slider.
 * When the slider tween finishes, StartSlideOut is set. When the slide-out animation finishes, the
 * phase-two rewards dialog opens and this dialog closes. Each handler detaches itself once its
 * bind name matches, and OnDestroy removes any handler still attached to the static binder events.
 */
using UnityEngine;

public class CruiseShipRewardsPhase1ViewModel : CruiseShipViewModelBase
{
    /// <summary>
    /// Bind name of the slide-in animation, compared with the name the animation binder reports. It
    /// is also the name of the True property below.
    /// </summary>
    public const string ANIM_BIND_PROPERTY_NAME = "True";
    public const string SLIDER_BIND_PROPERTY_NAME = "GuildRewardProgress";
    public const string SLIDE_OUT_BIND_PROPERTY_NAME = "StartSlideOut";

    private bool _startSlider;
    private bool _startSlideOut;
    private bool _opened;
    
    public CruiseShipRewardsPhase1ViewModel() : base()
    {
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        UIAnimationBinder.AnimationComplete += HandleSlideInAnimationComplete;
        UIAnimationBinder.AnimationComplete += HandleSlideOutAnimationComplete;
        UISliderBinder.OnSlideTweenComplete += HandleProgressSliderComplete;
    }

    /// <summary>
    /// Initializes with no parent and no models as soon as the object wakes, so the event
    /// subscriptions are in place before any animation reports back.
    /// </summary>
    public void Awake()
    {
        Initialize(null, null);
    }

    private void HandleProgressSliderComplete(string bindProperty, float targetValue)
    {
        if (bindProperty == SLIDER_BIND_PROPERTY_NAME)
        {
            UISliderBinder.OnSlideTweenComplete -= HandleProgressSliderComplete;
            _startSlideOut = true;
            NotifyPropertyChanged(SLIDE_OUT_BIND_PROPERTY_NAME);
        }
    }

    protected override void OnDestroy()
    {
        UIAnimationBinder.AnimationComplete -= HandleSlideInAnimationComplete;
        UIAnimationBinder.AnimationComplete -= HandleSlideOutAnimationComplete;
        UISliderBinder.OnSlideTweenComplete -= HandleProgressSliderComplete;
        base.OnDestroy();
    }

    #region Properties

    public bool GoalAchieved
    {
        get { return (_context.CurrentCruise.GuildScore >= _context.CurrentCruise.Goal); }
    }
    
    private void HandleSlideInAnimationComplete(string bindProperty, Animation anim, int index)
    {
        if (bindProperty == ANIM_BIND_PROPERTY_NAME)
        {
            UIAnimationBinder.AnimationComplete -= HandleSlideInAnimationComplete;
            NotifyPropertyChanged(SLIDER_BIND_PROPERTY_NAME);
        }
    }

    private void HandleSlideOutAnimationComplete(string bindProperty, Animation anim, int index)
    {
        // _opened ensures that phase two is opened and this dialog closed at most once.
        if (bindProperty == SLIDE_OUT_BIND_PROPERTY_NAME && _opened == false)
        {
            _opened = true;
            UIAnimationBinder.AnimationComplete -= HandleSlideOutAnimationComplete;
            // Opens phase two before closing this dialog's game object.
            CruiseShipRewardsPhase2ViewModel view = SVUIManager.Instance.OpenCustomDialog<CruiseShipRewardsPhase2ViewModel>();
            SVUIManager.Instance.CloseDialog(gameObject, false);
        }
    }

    public bool True
    {
        get { return true; }
    }

    public bool StartSlideOut
    {
        get { return _startSlideOut; }
    }
    
    public float GuildRewardProgress
    {
        // Returns the score as a fraction of the goal. The float cast avoids integer division: 750
        // of 1000 gives 0.75.
        get { return (float)_context.CurrentCruise.GuildScore / _context.CurrentCruise.Goal; }
    }

    public int PreviousGuildGoal
    {
        get { return _context.CurrentCruise.Goal; }
    }
    #endregion
}
