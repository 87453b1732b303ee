/// <summary>
/// View model for one gather option in the forager dialog. Initialize keeps the option given as the
/// first model and casts the parent to HirableForagerDialog. The properties expose the option's
/// cost, quantity and item icon, and OnTap asks the dialog's forager to gather it.
/// </summary>
public class HirableForagerGatherOptionSlot : ViewModelBase
{
    protected HirableForagerGatherOption _collectOption;
    protected HirableForagerDialog _dialog;
    private const int REQUIRED_ARGUMENT_COUNT = 1;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // Needs at least one model, and the first must be a HirableForagerGatherOption; any
        // further models are ignored. If the check fails, neither the option nor the dialog is
        // stored.
        if (models.Length < REQUIRED_ARGUMENT_COUNT || 
            models[ZERO] as HirableForagerGatherOption == null)
        {
            return;
        }

        _collectOption = models[ZERO] as HirableForagerGatherOption;
        _dialog = (HirableForagerDialog)parent;
    }

    public int Cost
    {
        get
        {
            return _collectOption.Cost;
        }
    }

    public int Quantity
    {
        get
        {
            return _collectOption.Quantity;
        }
    }

    public string Icon
    {
        get
        {
            // The icon comes from the inventory item proto named by the option's ItemName.
            ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_collectOption.ItemName);
            return item.icon;
        }
    }

    public void OnTap()
    {
        // The dialog is closed from the callback passed to Gather, not right after this call.
        _dialog.HirableForagerModel.Gather(_collectOption, () =>
           {
               SVDialog dialog = _dialog.GetComponent<SVDialog>();
               dialog.CloseDialog(false, false);
           });
    }
}
