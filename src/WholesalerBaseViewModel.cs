/*
 * Loads one orderboard by the id passed to Initialize and exposes its current orders to bound
 * views, either as raw Order objects or wrapped as OrderModel items depending on
 * _useRealOrderModels. Initialize builds the order list, initializes the base, and subscribes to
 * static events. OnDestroy removes those subscriptions again. In model mode, board-wide and
 * single-order update events rebuild or patch _currentOrdersAsModels. Resource changes recompute
 * HasEnoughItems only for models that use the changed item. Other properties read live values from
 * the board, the game manager and the clock.
 */
using System;
using System.Collections.Generic;

public class WholesalerBaseViewModel : ViewModelBase
{
	public SVDialog _optionalDialog;
    /// <summary>
    /// Picks the data shape: true fills _currentOrdersAsModels and enables the update and resource
    /// subscriptions, false fills _currentOrders only.
    /// </summary>
    public bool _useRealOrderModels = false;

    private const int REQUIRED_ARGUMENT_COUNT = 1;

	protected TimedOrderboard _orderboard;
    private string _orderboardId;

	private const string CURRENT_ORDERS_PROPERTY = "CurrentOrderModels";
	protected List<Order> _currentOrders;
    protected List<OrderModel> _currentOrdersAsModels;
    protected const string IS_ACTIVE_PROPERTY = "IsActive";
	protected const string IS_AVAILABLE_PROPERTY = "IsAvailable";

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// Requires a non-null string id as the first argument, e.g. Initialize(parent, "boardA").
		// Anything else returns without initializing the base or subscribing; the `is string` test
		// already rejects null.
		if(models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is string) || models[0] == null)
		{
			return;
		}

		_orderboardId = models[0] as string;
		// Boards that are not TimedOrderboard cast to null, and the view then stays uninitialized,
		// just as with an unknown id.
		_orderboard = OrderboardManager.Instance.GetOrderboard(_orderboardId) as TimedOrderboard;
		if(_orderboard != null)
		{
			// Orders are processed before base.Initialize and the change is announced after it, so
			// bindings that are set up see a filled list.
			ProcessOrders();

			base.Initialize(parent, models);

			NotifyPropertyChanged(CURRENT_ORDERS_PROPERTY);

			SVGameManager.VisitModeChanged += SVGameManager_VisitModeChanged;
            if (_useRealOrderModels)
            {
                AbstractOrderboard.AllOrdersUpdated += OnOrdersUpdated;
                AbstractOrderboard.OrderUpdated += OnOrderUpdated;
                SVEngineNotifications.ResourceChanged += OnResourceChanged;
            }
		}
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removal runs even when the model-mode handlers were never added; removing a handler that
        // is not subscribed does nothing in C#.
        AbstractOrderboard.AllOrdersUpdated -= OnOrdersUpdated;
        AbstractOrderboard.OrderUpdated -= OnOrderUpdated;
        SVEngineNotifications.ResourceChanged -= OnResourceChanged;
        SVGameManager.VisitModeChanged -= SVGameManager_VisitModeChanged;
    }

    void SVGameManager_VisitModeChanged(bool visitMode)
    {
        NotifyPropertyChanged(IS_ACTIVE_PROPERTY);
    }

    protected virtual void OnOrdersUpdated(string orderboardId)
    {
        if (orderboardId == OrderboardId)
        {
            ProcessOrderModels();
            NotifyPropertyChanged(CURRENT_ORDERS_PROPERTY);
        }
    }

    protected virtual void OnOrderUpdated(string orderboardId, Order order, int index)
    {
        // A negative index is ignored. An index within the list updates that model in place. A
        // missing list or an index past its end, e.g. index 3 with three models, rebuilds
        // everything.
        if (orderboardId == OrderboardId && index >= 0)
        {
            if (_currentOrdersAsModels != null && index < _currentOrdersAsModels.Count)
            {
                var model = _currentOrdersAsModels[index];
                if (model != null)
                {
                    ProcessOrderAtIndex(model, order, index);
                }
            }
            else
            {
                OnOrdersUpdated(orderboardId);
            }
        }
    }

    void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        // A null inventory name is treated like the currency inventory; changes to other
        // inventories do not trigger a recompute.
        if (inventoryName == null || inventoryName == "currency")
        {
            if (_currentOrdersAsModels != null)
            {
                for (int i = 0; i < _currentOrdersAsModels.Count; ++i)
                {
                    var model = _currentOrdersAsModels[i];
                    // Only models whose PresentItems include the changed item are re-checked for
                    // completability.
                    if(model.PresentItems != null && model.PresentItems.Contains(itemName))
                    {
                        model.HasEnoughItems = OrderboardViewModel.IsOrderCompletable(model.CurrentOrder);
                    }
                }
            }
        }
    }

	protected virtual void ProcessOrders()
	{
		if (_orderboard == null)
		{
			_currentOrders = null;
			return;
		}

		if (_useRealOrderModels)
		{
			ProcessOrderModels();
		}
		else
		{
			_currentOrders = _orderboard.GetCurrentOrders();
		}
	}

    protected void ProcessOrderModels()
    {
		// Cleared first, so a null or empty order list leaves it null, and CurrentOrderModels then
		// returns an empty array.
		_currentOrdersAsModels = null;
		var curOrders = OrderboardManager.Instance.GetOrders(OrderboardId);
		if (curOrders != null && curOrders.Count > 0)
		{
			int numModels = curOrders.Count;
			_currentOrdersAsModels = new List<OrderModel>(numModels);
			for (int i = 0; i < numModels; ++i)
			{
				// Each model is tied to the board id and its position, which is the index
				// OnOrderUpdated later uses to find it.
				var newModel = new OrderModel(OrderboardId, i);
				ProcessOrderAtIndex(newModel, curOrders[i], i);

				_currentOrdersAsModels.Add(newModel);
			}
		}
    }

    protected virtual void ProcessOrderAtIndex(OrderModel model, Order orderToProcess, int index)
    {
        // A null order leaves the model's previous state untouched.
        if (orderToProcess != null)
        {
            model.HasEnoughItems = OrderboardViewModel.IsOrderCompletable(orderToProcess);
            model.CurrentOrder = orderToProcess;
        }
    }

	public bool CloseDialog()
	{
		if (_optionalDialog != null)
		{
			_optionalDialog.CloseDialog();
			return true;
		}
		else
		{
			return false;
		}
	}

	public int GetBuythroughCost(int orderIndex)
	{
		if (_orderboard == null)
		{
			return 0;
		}

	    return _orderboard.GetOrderBuythroughCost(orderIndex);
	}

    public bool IsUnlocked
    {
        get
        {
            if(_orderboard == null)
            {
                return false;
            }
            else
            {
                return _orderboard.IsUnlocked;
            }
        }
    }

	public string OrderboardId
	{
		get { return _orderboardId; }
	}

    public object[] CurrentOrderModels
    {
        get
        {
            if (_useRealOrderModels)
            {
                // Returns a fresh array each call, so callers cannot change the list through it.
                return _currentOrdersAsModels != null ? _currentOrdersAsModels.ToArray() : new OrderModel[0];
            }
            else
            {
                return _currentOrders.ToArray();
            }
        }
    }

    public bool IsActive
    {
        get
        {
            // True in visit mode regardless of the board; otherwise true only when the board can
            // fill orders.
            return SVGameManager.VisitMode || _orderboard.CanFillOrders();
        }
    }

	public bool IsAvailable
	{
		// Compares the current Unix time with the board's expiration; at exactly the expiration
		// second the board is already unavailable.
		get { return SVTime.CurrentUnix() < _orderboard.ExpirationTimestamp; }
	}
}
