/*
 * Keeps a list of OrderModel objects in step with one orderboard and tracks which of them is
 * selected. Initialize resolves the board from an id and either adopts caller-supplied models or
 * builds them from the manager's orders through ProcessOrderAtIndex, which subclasses extend.
 * Static events then drive updates: a full rebuild on AllOrdersUpdated, a single-model refresh on
 * OrderUpdated, completability rechecks on currency changes, and selection moves on OrderSelected.
 * _selectedOrderIndex is shared by all of these and is clamped after rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class OrderboardViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;
	
	/// <summary>
	/// Invoked with the selected model after initialization, after each full rebuild and on each
	/// selection change.
	/// </summary>
	public Action<OrderModel> SelectionChangedHandler;
	protected int _selectedOrderIndex = 0;
	
	protected Orderboard orderboard;
	protected string _orderboardId;
	protected List<OrderModel> _currentOrderModels;

	private const string CURRENT_ORDERS_PROPERTY = "CurrentOrderModels";
	
	public OrderboardViewModel()
	{
	}
	
	private void RaiseSelectionChanged(OrderModel orderModel)
	{
		if (SelectionChangedHandler != null)
		{
			SelectionChangedHandler(orderModel);
		}
	}

	public Orderboard OrderboardObject 
	{
		get
		{
			return orderboard;
		}
	}
	
	#region Model Initialization
	public virtual void Awake()
	{
		AbstractOrderboard.AllOrdersUpdated += OnOrdersUpdated;
		AbstractOrderboard.OrderUpdated += OnOrderUpdated;
		SVEngineNotifications.ResourceChanged += OnResourceChanged;
		OrderCellViewModel.OrderSelected += OnOrderSelected;
	}
	
	public virtual void OnDestroy()
	{
		AbstractOrderboard.AllOrdersUpdated -= OnOrdersUpdated;
		AbstractOrderboard.OrderUpdated -= OnOrderUpdated;
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		OrderCellViewModel.OrderSelected -= OnOrderSelected;
	}
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// Requires a non-null string id first; any other argument shape leaves the model
		// uninitialized without error.
		if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is string) || models[0] == null)
		{
			return;
		}

		_orderboardId = models[0] as string;
		
		orderboard = OrderboardManager.Instance.GetOrderboard(_orderboardId) as Orderboard;
		if (orderboard == null)
		{
			return;
		}
		
		// An optional second argument supplies prebuilt models, which take precedence over
		// building from the manager.
		if (models.Length == 2)
		{
			OrderModel[] orderModels = models[1] as OrderModel[];
			ProcessGivenModels(orderModels);
		}
		
		// Built from the manager only when no models exist yet, including when the supplied array
		// was null or empty.
		if (_currentOrderModels == null)
		{
			ProcessOrders();
		}

		if (_currentOrderModels != null)
		{
			RaiseSelectionChanged(_currentOrderModels[_selectedOrderIndex]);
		}
		
		base.Initialize(parent, models);

		NotifyPropertyChanged(CURRENT_ORDERS_PROPERTY);
	}
	
	public void SetSelectedIndex(int index)
	{
		if (_currentOrderModels != null)
		{
			// Clamped into range: with 3 models, 7 becomes 2 and -4 becomes 0.
			index = Mathf.Min(_currentOrderModels.Count - 1, Mathf.Max(0, index));
			_selectedOrderIndex = index;
			
			// Every model's flag is rewritten so only the clamped index stays selected.
			for (int idx = 0; idx < _currentOrderModels.Count; idx++)
			{
				_currentOrderModels[idx].IsSelected = (_selectedOrderIndex == idx);
			}
		}
	}
	#endregion


	#region Properties
	public string OrderboardId
	{
		get
		{
			return _orderboardId;
		}
	}
	
	public OrderModel[] CurrentOrderModels
	{
		get
		{
			// Returns a copy, so callers cannot alter the internal list; with no models an empty
			// array is returned.
			return _currentOrderModels != null ? _currentOrderModels.ToArray() : new OrderModel[0];
		}
	}

	#endregion
	
	#region Order Model Creation
	protected void ProcessGivenModels(OrderModel[] orders)
	{
		if (orders != null && orders.Length > 0)
		{
			int count = orders.Length;
			_currentOrderModels = new List<OrderModel>(orders);
			
			for (int index = 0; index < count; index++)
			{
				// The last model flagged as selected wins; with none flagged the previous index is
				// kept.
				if (_currentOrderModels[index].IsSelected)
				{
					_selectedOrderIndex = index;
				}
			}
		}
	}
	
	protected void ProcessOrders()
	{
		// Reset first so an empty or missing order list leaves no stale models behind.
		_currentOrderModels = null;
		List<Order> orders = OrderboardManager.Instance.GetOrders(OrderboardId);
		if (orders != null && orders.Count > 0)
		{
			int count = orders.Count;
			_currentOrderModels = new List<OrderModel>(count);
			
			for (int i = 0; i < count; i++)
			{
				OrderModel model = new OrderModel(OrderboardId, i);				
				ProcessOrderAtIndex(model, orders[i], i);

				_currentOrderModels.Add(model);
			}
		}
		
		// Pulls the selection back when the list shrank: selection 4 with 2 orders becomes 1.
		if (_currentOrderModels != null && _selectedOrderIndex >= _currentOrderModels.Count)
		{
			_selectedOrderIndex = _currentOrderModels.Count - 1;
		}
	}
	
	protected virtual void ProcessOrderAtIndex(OrderModel model, Order orderToProcess, int index)
	{
		// A null order leaves the model's fields as they were.
		if (orderToProcess != null)
		{
			model.IsSelected = (index == _selectedOrderIndex);
			model.HasEnoughItems = IsOrderCompletable(orderToProcess);
			model.CurrentOrder = orderToProcess;
		}
	}
	#endregion
	
	#region Order Model Updating
	protected virtual void OnOrdersUpdated(string orderboardId)
	{
		if (orderboardId == OrderboardId)
		{
			ProcessOrders();
			if (_currentOrderModels != null)
			{
				RaiseSelectionChanged(_currentOrderModels[_selectedOrderIndex]);
			}

			NotifyPropertyChanged(CURRENT_ORDERS_PROPERTY);
		}
	}
	
	private void OnOrderUpdated(string orderboardId, Order order, int index)
	{
		if (orderboardId == OrderboardId && index >= 0)
		{
			// An index beyond the cached list means the order count changed, so the whole list is
			// rebuilt instead.
			if (_currentOrderModels != null && index < _currentOrderModels.Count)
			{
				OrderModel model = _currentOrderModels[index];
				if (model != null)
				{
					ProcessOrderAtIndex(model, order, index);
				}
			}
			else
			{
				// the cached _currentOrderModels out of date
				// most likely, seller updated their sell price
				OnOrdersUpdated(orderboardId);
			}
		}
	}
	
	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// A null inventory name is treated like the currency inventory; any other name is ignored.
		if (inventoryName != null && inventoryName != "currency")
		{
			return;
		}
		
		if (_currentOrderModels == null)
		{
			return;
		}
		
		for (int idx = 0; idx < _currentOrderModels.Count; idx++)
		{
			OrderModel model = _currentOrderModels[idx];
			// Only orders that use the changed item are rechecked.
			if (model.PresentItems != null && model.PresentItems.Contains(itemName))
			{
				model.HasEnoughItems = IsOrderCompletable(model.CurrentOrder);
			}
		}
	}
	#endregion
	
	public static bool IsOrderCompletable(Order order)
	{
		bool isCompletable = true;
		SVInventory inventory = InventoryHelper.Currency;
		// Stops at the first task the currency inventory cannot cover: needing 5 of an item with 3
		// held gives false; an order with no tasks is completable.
		for (int i = 0; i < order.Tasks.Count; ++i)
		{
			OrderTask task = order.Tasks[i];
			int count = inventory.GetCount(task.ItemId);
			
			if (count < task.Quantity)
			{
				isCompletable = false;
				break;
			}
		}
		return isCompletable;
	}

	public virtual void OnOrderSelected(string orderboardId, Order order, int index)
	{
		if (   orderboardId == _orderboardId
			&& index != _selectedOrderIndex
			&& index < _currentOrderModels.Count)
		{
			// Clears the old flag before setting the new one so only one model stays selected.
			_currentOrderModels[_selectedOrderIndex].IsSelected = false;
			_currentOrderModels[index].IsSelected = true;

			_selectedOrderIndex = index;
			RaiseSelectionChanged(_currentOrderModels[_selectedOrderIndex]);
		}
	}
}
