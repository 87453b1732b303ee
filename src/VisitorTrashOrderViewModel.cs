using UnityEngine;


using Legacy.Wellezo.Zdk.MarketV2Entity;
using Legacy.Wellezo.Zdk.MarketV2Model;

/// <summary>
/// Wrapper for data inside a the trash order dialog.
/// </summary>
public class VisitorTrashOrderViewModel : CruiseShipViewModelBase
{
	// Member Variables
	private VisitorSlotModel _visitor;
	/// <summary>
	/// Stored but not read within this class.
	/// </summary>
	private CruiseShipManager _mgr;
	
	private const string CONFIRM_DIALOG_TITLE_KEY = "CruiseShip_Trash_Confirm_Generic_Title";
	private const string CONFIRM_DIALOG_DESCRIPTION_KEY = "CruiseShip_Trash_Confirm_Generic_Description";
    private const string CONFIRM_DIALOG_BUTTON1_KEY = "Yes";
    private const string CONFIRM_DIALOG_BUTTON2_KEY = "No";

	// Methods
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Unlike the other view models, a null models array is tolerated here.
		if(models != null && models.Length > 0 && models[0] is VisitorSlotModel)
		{
			_visitor = models[0] as VisitorSlotModel;
		}

		_mgr = CruiseShipManager.Instance;

		NotifyAllPropertiesChanged();
	}

	public void ConfirmTrash()
	{
		// Check if the Visitor has been initialized
		if(_visitor == null)
		{
			return;
		}
		
		SVGenericMultifunctionDialog genericDialog = SVGenericMultifunctionDialog.OpenLocalized(CONFIRM_DIALOG_TITLE_KEY, CONFIRM_DIALOG_DESCRIPTION_KEY,
																							 CONFIRM_DIALOG_BUTTON1_KEY, CONFIRM_DIALOG_BUTTON2_KEY);
        if (genericDialog != null)
        {
            // Yes trashes without waiting for a result, sets the confirm flag and closes every
            // dialog; No closes only the confirmation and this dialog.
            genericDialog.SetButtonCallbacks(() =>
            {
                // Trash the task
                _visitor.TrashOrder(null);

                // Remember that the user has confirmed trashing an order.
                InventoryHelper.SetFlag("cruiseship_trash_confirm", 1);
                //closing both the dialogues after trashing the order.
                SVUIManager.Instance.CloseAllDialogs();

            }, () =>
            {
                // Close the confirmation dialog
                SVUIManager.Instance.CloseDialog(genericDialog.gameObject, false);
                // Close this dialog
                SVUIManager.Instance.CloseDialog(gameObject, false);
            });
        }
	}
}
