/*
 * Holds observable state for one orderboard slot, fixed by board id and index: the current Order,
 * selection, and whether enough items are held. Each setter stores the value and then raises its
 * event without comparing to the old value, so assigning the same value notifies again. Setting
 * CurrentOrder also rebuilds PresentItems from the order's tasks.
 */
using System;
using System.Collections.Generic;

public class OrderModel
{
	public readonly string OrderboardId;
	public readonly int Index;
	/// <summary>
	/// This is null until an order with a non-null Tasks list is assigned.
	/// </summary>
	private List<string> _presentItems;
	
	private Order _currentOrder;
	private bool _isSelected;
	private bool _hasEnoughItems;
	
	public OrderModel(string orderboardId, int index)
	{
		OrderboardId = orderboardId;
		Index = index;
	}
	
	public List<string> PresentItems
	{
		get { return _presentItems; }
	}
	
	public Order CurrentOrder
	{
		get { return _currentOrder; }
		set
		{
			_currentOrder = value;
			
			if(_currentOrder != null && _currentOrder.Tasks != null)
			{
				// Item ids are kept in task order with duplicates. For example, tasks for A, B, A
				// give A, B, A.
				_presentItems = new List<string>(_currentOrder.Tasks.Count);
				for (int i = 0; i < _currentOrder.Tasks.Count; i++)
				{
					OrderTask task = _currentOrder.Tasks[i];
					_presentItems.Add(task.ItemId);
				}
			}
			
			if(OrderReplacedHandler != null)
			{
				// The event is raised after the list is rebuilt, so handlers already see the new
				// items.
				OrderReplacedHandler();
			}
		}
	}
	
	public event Action OrderReplacedHandler;

	public bool IsSelected
	{
		get { return _isSelected; }
		set
		{
			_isSelected = value;
			if (SelectionChangedHandler != null)
			{
				SelectionChangedHandler();
			}				
		}	
	}

	public event Action SelectionChangedHandler;
	
	public bool HasEnoughItems
	{
		get { return _hasEnoughItems; }
		set 
		{
			_hasEnoughItems = value;
			if(ItemCountChangedHandler != null)
			{
				ItemCountChangedHandler();
			}
		}
	}
	
	public event Action ItemCountChangedHandler;
}
