/// <summary>
/// View model for one hire option in the forager dialog. It exposes the option's cost, old cost,
/// discount, duration and state, and on tap it hires through the owning dialog's forager.
/// Initialize keeps the first model as the option and casts the parent to HirableForagerDialog.
/// </summary>
public class HirableForagerHireOptionSlot : ViewModelBase
{
    protected HirableForagerHireOption _hireOption;
    protected HirableForagerDialog _dialog;
    private const int REQUIRED_ARGUMENT_COUNT = 1;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // Needs at least one model, and the first must be a HirableForagerHireOption; further
        // models are ignored. If the check fails, nothing is stored.
        if (models.Length < REQUIRED_ARGUMENT_COUNT ||
            models[ZERO] as HirableForagerHireOption == null)
        {
            return;
        }

        _hireOption = models[ZERO] as HirableForagerHireOption;
        _dialog = (HirableForagerDialog)parent;
    }

    public int Cost
    {
        get
        {
            return _hireOption.Cost;
        }
    }

    public int OldCost
    {
        get
        {
            return _hireOption.OldCost;
        }
    }

    public int Discount
    {
        get
        {
            return _hireOption.Discount;
        }
    }

    public int DurationSeconds
    {
        get
        {
            return _hireOption.DurationSeconds;
        }
    }

    public HirableForagerHireOptionState State
    {
        get
        {
            return _hireOption.State;
        }
    }

    public void OnTap()
    {
        // An option in TRIAL state uses HireTrial, which takes no option. Every other state hires
        // with this specific option, so its cost and duration apply.
        if (_hireOption.State == HirableForagerHireOptionState.TRIAL)
        {
            _dialog.HirableForagerModel.HireTrial();
        }
        else
        {
            _dialog.HirableForagerModel.Hire(_hireOption);
        }
    }
}
