/*
 * Shows a HUD button for a limited time. Initialize schedules HideHUDButton for 420 seconds after
 * the current Unix time and listens for alliance changes. The button hides when the current
 * alliance becomes null, and once the timer fires it is marked as already shown this session.
 */
using Wellezo.Core.Util;

public class CruiseShipPersistentHUDButtonViewModel : CruiseShipHUDButtonViewModel
{
    private const int HIDE_IN_SECONDS = 420;

    public CruiseShipPersistentHUDButtonViewModel() : base()
    {
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        AllianceManager.CurrentAllianceChanged += OnAllianceChanged;
        SchedulerManager.ScheduleWithLocalTimestamp(SVTime.CurrentUnix() + HIDE_IN_SECONDS, HideHUDButton);
    }

    protected override void OnDestroy()
    {
        AllianceManager.CurrentAllianceChanged -= OnAllianceChanged;
        base.OnDestroy();
    }

    private void OnAllianceChanged()
    {
        if (AllianceManager.CurrentAlliance == null)
        {
            _show = false;
        }

        // Raised whether or not the alliance is null, so bindings always re-read the active state.
        NotifyPropertyChanged(ACTIVE_PROPERTY);
    }

    private void HideHUDButton()
    {
        _show = false;
        _hasShownThisSession = true;
        NotifyPropertyChanged(ACTIVE_PROPERTY);
    }
}
