/// <summary>
/// View model for one search option in the forager dialog. Tapping it asks the parent dialog to
/// select this slot. The dialog then calls SetSelected to clear the previously chosen slot and mark
/// this one. Option exposes the underlying search option so the dialog can read its ItemName when
/// the search starts.
/// </summary>
public class HirableForagerSearchOptionSlot : ViewModelBase
{
    protected HirableForagerSearchOption _searchOption;
    protected HirableForagerDialog _dialog;
    private const int REQUIRED_ARGUMENT_COUNT = 1;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // Needs at least one model, and the first must be a HirableForagerSearchOption; further
        // models are ignored. If the check fails, nothing is stored.
        if (models.Length < REQUIRED_ARGUMENT_COUNT || 
            models[ZERO] as HirableForagerSearchOption == null)
        {
            return;
        }

        _searchOption = models[ZERO] as HirableForagerSearchOption;
        _dialog = (HirableForagerDialog)parent;
    }

    public bool Selected
    {
        get
        {
            return _searchOption.Selected;
        }
    }

    public int Quantity
    {
        get
        {
            return _searchOption.Quantity;
        }
    }

    public string Icon
    {
        get
        {
            // The icon comes from the inventory item proto named by the option's ItemName.
            ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_searchOption.ItemName);
            return item.icon;
        }
    }

    public HirableForagerSearchOption Option
    {
        get
        {
            return _searchOption;
        }
    }

    public void OnTap()
    {
        _dialog.SelectSearchSlot(this);
    }

    public void SetSelected(bool selected)
    {
        // A notification is raised only when the flag actually changes, so selecting the same slot
        // again does not notify.
        if (_searchOption.Selected != selected)
        {
            _searchOption.Selected = selected;
            NotifyPropertyChanged("Selected");
        }
    }
}
