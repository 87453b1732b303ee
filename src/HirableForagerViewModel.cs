/*
 * Exposes one HirableForager's state, timestamps, trial and discount flags and level lock to bound
 * views. Initialize binds the single HirableForager model and subscribes to its new-state and
 * discount-expiry events. The handlers raise property-change notifications so views re-read the
 * values. HandleTap passes taps straight to the forager.
 */
using UnityEngine;
using UnityEngine.Events;
using LitJson;

public class HirableForagerViewModel : ViewModelBase
{
    private const int REQUIRED_ARGUMENT_COUNT = 1;
    private HirableForager _hirableForager;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // Expects exactly one model, and it must be a HirableForager. Otherwise nothing is bound
        // and no events are subscribed.
        if (models.Length != REQUIRED_ARGUMENT_COUNT ||
            models[ZERO] as HirableForager == null)
        {
            return;
        }

        _hirableForager = models[ZERO] as HirableForager;
        _hirableForager.NewState += new HirableForager.NewStateHandler(OnNewState);
        _hirableForager.RehireDiscountExpired += new HirableForager.RehireDiscountExpiredHandler(OnRehireDiscountExpired);
    }

    public HirableForagerState State
    {
        get
        {
            return _hirableForager.State;
        }
    }

    public long HireEndTimestamp
    {
        get
        {
            return _hirableForager.HireEndTimestamp;
        }
    }

    public long StateEndTimestamp
    {
        get
        {
            return _hirableForager.StateEndTimestamp;
        }
    }

    public long RehireDiscountEndTimestamp
    {
        get
        {
            return _hirableForager.RehireDiscountEndTimestamp;
        }
    }

    public bool UsedTrialHire
    {
        get
        {
            return _hirableForager.UsedTrialHire;
        }
    }

    public bool RehireDiscountActive
    {
        get
        {
            return _hirableForager.RehireDiscountActive;
        }
    }

    public bool IsLevelLocked
    {
        get
        {
            return _hirableForager.IsLevelLocked;
        }
    }

    public void OnNewState(HirableForagerState newState, HirableForagerState lastState)
    {
        // Unlike the dialog's handler, this one does not call TryStartRehireTimer before
        // notifying.
        NotifyPropertyChanged("State");
        NotifyPropertyChanged("HireOptions");
        NotifyPropertyChanged("GatherOptions");
        NotifyPropertyChanged("SearchOptions");
    }

    public void OnRehireDiscountExpired()
    {
        // Discount expiry only changes the discount flag and the hire options, so only those two
        // names are raised.
        NotifyPropertyChanged("RehireDiscountActive");
        NotifyPropertyChanged("HireOptions");
    }

    public void HandleTap()
    {
        _hirableForager.HandleTap();
    }
}
