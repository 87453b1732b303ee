/*
 * Binds a scene-placed order cell to a fixed slot, _orderIndex, of a parent orderboard view model.
 * Awake subscribes to the parent's ModelsUpdated, and OnDestroy unsubscribes. Start gives an
 * uninitialized cell a placeholder model. Each ModelsUpdated rebinds the cell to the parent's
 * model at its index and re-notifies every bound property. OrderExists becomes true only once a
 * model from the parent arrives.
 */
using UnityEngine;

public class OrderCellPhysicalViewModel : OrderCellViewModel
{
	public OrderboardPhysicalViewModel _parentModel;
	public int _orderIndex;
	
	private bool _orderExists = false;
	protected string ORDER_EXISTS_PROPERTY = "OrderExists";
	
	public void Awake()
	{
		if(_parentModel != null)
		{
			_parentModel.ModelsUpdated += HandleModelsUpdated;
		}
	}
	
	public void Start()
	{
		//Using start to avoid race condition with parent's awake
		if (_parentModel != null && 
			_model == null &&
			!IsInitialized)
		{
			// The placeholder has a board id and an index but no CurrentOrder, so the amount
			// getters read 0 or false and OrderExists stays false.
			OrderModel cellModel = new OrderModel(_parentModel.OrderboardId, _orderIndex);
			
			Initialize(_parentModel, cellModel);
			NotifyPropertyChanged(ORDER_EXISTS_PROPERTY);
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if(_parentModel != null)
		{
			_parentModel.ModelsUpdated -= HandleModelsUpdated;
		}
		
		_parentModel = null;
	}
	
	public void HandleModelsUpdated()
	{
		OrderModel[] orderModels = _parentModel.CurrentOrderModels;
		// Slots past the parent's array are left untouched. For example, index 3 with 3 models
		// keeps its previous binding.
		if(_orderIndex < orderModels.Length)
		{
			// The old model's events are unhooked before Initialize hooks the new one, so the old
			// model can no longer fire this cell's handlers.
			DeregisterModelCallbacks();
			_orderExists = true;
			Initialize(_parentModel, orderModels[_orderIndex]);
			
			NotifyPropertyChanged(HAS_SHELL_PROPERTY);
			NotifyPropertyChanged(COIN_AMOUNT_PROPERTY);
			NotifyPropertyChanged(XP_AMOUNT_PROPERTY);
			NotifyPropertyChanged(SPECIAL_AMOUNT_PROPERTY);
			NotifyPropertyChanged(COMPLETABLE_PROPERTY);
			NotifyPropertyChanged(SKIPPED_PROPERTY);
			NotifyPropertyChanged(ORDER_EXISTS_PROPERTY);
			NotifyPropertyChanged(RUSHED_PROPERTY);
		}
	}
	
	public bool OrderExists
	{
		get { return _orderExists; }
	}
}
