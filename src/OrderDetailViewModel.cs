/*
 * Backs the order detail dialog for one selected OrderModel. It exposes a padded task list,
 * rewards, completion, skip and rush timers, and costs, and forwards deliver, buythrough, skip and
 * refresh requests to OrderboardManager. Model, order-filled and boost events are subscribed in
 * Initialize and removed in OnDestroy. When the displayed slot's order is filled and
 * _shouldDooberRewards is set, the order's reward doobers spawn at once, or wait for a later
 * FakeDoober call when _waitForDoober is set. A delivery callback sets JustCompleted and closes
 * the parent dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OrderDetailViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;
	
	public SVDialog _parentDialog;
	public SVDialog OORPrefab;
	/// <summary>
	/// This is the number of task cells shown; Tasks and HasTasksArray are sized by it.
	/// </summary>
	public int _numTaskCells;

	public bool _shouldDooberRewards;

	/// <summary>
	/// When true, a filled order's rewards are held until FakeDoober is called explicitly or
	/// OnDestroy runs.
	/// </summary>
	public bool _waitForDoober = false;
	public Transform _dooberSpawnTarget;
		
	protected OrderModel _selectedModel;
	protected string _orderboardId;
	private Order _dooberingOrder;
	
	private const string TASKS_PROPERTY = "Tasks";
	private const string REWARDS_PROPERTY = "Rewards";
	private const string COMPLETE_PROPERTY = "IsComplete";
	private bool _justCompleted = false;
	private const string RECENT_COMPLETE_PROPERTY = "JustCompleted";
	private const string CAN_COMPLETE_PROPERTY = "CanComplete";
	private const string SKIPPED_PROPERTY = "IsSkipped";
	private const string RUSHED_PROPERTY = "IsRushed";
	private const string BUYTHROUGH_PROPERTY = "BuythroughCost";
	/// <summary>
	/// This is the delay handed to DooberWithoutGrant for prize-box rewards; other rewards get 0.
	/// </summary>
	public float _prizeBoxDelay = 1.0f;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		if(models.Length < REQUIRED_ARGUMENT_COUNT || 
		   !(models[0] is OrderModel) ||
		   models[0] == null)
		{
			return;
		}
		
		_selectedModel = models[0] as OrderModel;			
		
		_orderboardId = _selectedModel.OrderboardId;
		
		RegisterCallbacks();
		
		base.Initialize(parent, models);
		RefreshOrderProperties();
	}
	
	public virtual void OnDestroy()
	{
		DeregisterCallbacks();
		
		_selectedModel = null;
		
		// An order still held because of _waitForDoober gets its rewards spawned here rather than
		// left unplayed.
		FakeDoober();
	}
	
	protected virtual void RegisterCallbacks()
	{
		if(_selectedModel != null)
		{
			_selectedModel.OrderReplacedHandler += HandleOrderUpdated;
			_selectedModel.ItemCountChangedHandler += HandleCompletabilityChanged;
		}
		
		AbstractOrderboard.OrderFilled += Orderboard_OrderFilled;
		BoostManager.OnBoostActivated += OnBoostsChanged;
		//Called whenever a boost expires
		BoostManager.OnBoostExpired += OnBoostsChanged;
	}
	
	protected virtual void DeregisterCallbacks()
	{
		if(_selectedModel != null)
		{
			_selectedModel.OrderReplacedHandler -= HandleOrderUpdated;  
			_selectedModel.ItemCountChangedHandler -= HandleCompletabilityChanged;
		}
		
		AbstractOrderboard.OrderFilled -= Orderboard_OrderFilled;
		BoostManager.OnBoostActivated -= OnBoostsChanged;
		BoostManager.OnBoostExpired -= OnBoostsChanged;
	}

	protected void OnBoostsChanged(Boost boost)
	{
		// Boosts change reward amounts, so only Rewards needs refreshing.
		NotifyPropertyChanged(REWARDS_PROPERTY);
	}

	protected virtual void RefreshOrderProperties()
	{	
		NotifyPropertyChanged(TASKS_PROPERTY);
		NotifyPropertyChanged(REWARDS_PROPERTY);
		NotifyPropertyChanged(SKIPPED_PROPERTY);
		NotifyPropertyChanged(RUSHED_PROPERTY);
		NotifyPropertyChanged(COMPLETE_PROPERTY);
	}
	
	private void HandleOrderUpdated()
	{		
		RefreshOrderProperties();
	}
		
	private void HandleCompletabilityChanged()
	{
		NotifyPropertyChanged(TASKS_PROPERTY);
		// A change in item count affects task progress, completability and the remaining
		// buythrough cost.
		NotifyPropertyChanged(CAN_COMPLETE_PROPERTY);
		NotifyPropertyChanged(BUYTHROUGH_PROPERTY);
	}
	
	private void Orderboard_OrderFilled(string orderboardId, Order order, int index)
	{
		// The refresh runs for every filled order on any board, before the slot filter below.
		RefreshOrderProperties();
		
		if(_shouldDooberRewards && _selectedModel != null && _orderboardId == orderboardId && order != null && index == _selectedModel.Index)
		{
			// The stored order stays pending until FakeDoober consumes it.
			_dooberingOrder = order;
			if (!_waitForDoober)
			{
				FakeDoober();
			}
		}
	}

	public void FakeDoober()
	{
		if (_dooberingOrder != null)
		{
			// An empty Rewards list spawns nothing but still clears the pending order.
			for(int i = 0; i < _dooberingOrder.Rewards.Count; ++i)
			{
				var reward = _dooberingOrder.Rewards[i];
				
				float delay = 0;
						
				if(reward.IsPrizeBox)
				{
					delay = _prizeBoxDelay;
				}
						
				var pos = (_dooberSpawnTarget != null) ? _dooberSpawnTarget.position : transform.position;
				// This staggers doobers left and right, repeating every six. For example, indices
				// 0 to 5 get +0.2, -0.2, +0.6, -0.6, +1.0, -1.0, and index 6 starts again at +0.2.
				float deltaModifier = (i%2==0) ? 0.2f * ((i+1)%6) : -0.2f * (i%6);
				pos.x += deltaModifier;
				reward.DooberWithoutGrant(pos, i, true, delay, 0f);
			}
			
			// Clearing the field makes later calls, including the one in OnDestroy, no-ops, so
			// each order's rewards spawn once.
			_dooberingOrder = null;
		}
	}
	
	private void TryDeliveringOrder()
	{
		if(_selectedModel != null)
		{
			// OnDelivered runs only if the manager invokes it.
			OrderboardManager.Instance.TryBuythroughOrder(_orderboardId, _selectedModel.Index, OnDelivered, OORPrefab);
		}
	}

	protected virtual void OnDelivered()
	{
		// Nothing in this class resets the flag, so JustCompleted stays true for this instance.
		_justCompleted = true;
		NotifyPropertyChanged(RECENT_COMPLETE_PROPERTY);
		if (_parentDialog != null)
		{
			_parentDialog.CloseDialog(false,true);
		}
	}
	
	public OrderTask[] Tasks
	{
		get
		{
			List<OrderTask> tasksToShow = null;
			
			if(_selectedModel != null && _selectedModel.CurrentOrder != null)
			{
				// The order's task list is copied so that padding does not alter the order itself.
				tasksToShow = new List<OrderTask>(_selectedModel.CurrentOrder.Tasks);
			}
			else
			{
				tasksToShow = new List<OrderTask>(_numTaskCells);
			}
			
			int numTasks = tasksToShow.Count;
			// For example, 2 tasks and 4 cells give 2 real tasks plus 2 EMPTY_TASK entries. With 6
			// tasks and 4 cells, all 6 are returned untrimmed.
			if(numTasks < _numTaskCells)
			{
				for(int i = numTasks; i < _numTaskCells; ++i)
				{
					tasksToShow.Add(OrderTask.EMPTY_TASK);
				}
			}
			
			return tasksToShow.ToArray();
		}
	}

	public bool[] HasTasksArray
	{
		get
		{
			// Unlike Tasks, this array is always exactly _numTaskCells long. For example, 2 tasks
			// and 4 cells give true, true, false, false.
			bool[] tasksToShow = new bool[_numTaskCells];

			int numTasks = 0;
			if(_selectedModel != null && _selectedModel.CurrentOrder != null)
			{
				numTasks = _selectedModel.CurrentOrder.Tasks.Count;
			}
			
			for (int i = 0; i < _numTaskCells; i++)
			{
				if(i < numTasks)
				{
					tasksToShow[i] = true;
				}
				else
				{
					tasksToShow[i] = false;
				}
			}
			
			return tasksToShow;
		}
	}

	public ItemReward[] Rewards
	{
		get
		{
			if(_selectedModel != null && _selectedModel.CurrentOrder != null && _selectedModel.CurrentOrder.Rewards != null)
			{
				return _selectedModel.CurrentOrder.Rewards.ToArray();
			}
			
			// An empty array is returned rather than null.
			return new ItemReward[0];
		}
	}
	
	public bool IsComplete
	{
		get
		{
			bool result = false;
			if(_selectedModel != null && _selectedModel.CurrentOrder != null)
			{
				// An inactive order that is in skip cooldown is not reported as complete.
				result = !_selectedModel.CurrentOrder.IsActive && !_selectedModel.CurrentOrder.IsInSkipCooldown;
			}
			return result;
		}
	}
	
	public bool JustCompleted
	{
		get { return _justCompleted; }
	}
	
	public bool CanComplete
	{
		get
		{
			bool result = false;
			if(_selectedModel != null)
			{
				result = _selectedModel.HasEnoughItems;
			}
			return result;
		}
	}

	public bool IsSkipped
	{
		get
		{
			bool result = false;
			if(_selectedModel != null && _selectedModel.CurrentOrder != null)
			{
				result = _selectedModel.CurrentOrder.IsInSkipCooldown;
			}
			return result;
		}
	}

	public bool IsRushed
	{
		get
		{
			bool result = false;
			if(_selectedModel != null && _selectedModel.CurrentOrder != null)
			{
				result = _selectedModel.CurrentOrder.IsRushed;
			}
			return result;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public float SkipTimeLeft
	{
		get
		{
			if (!IsSkipped ||
				_selectedModel == null ||
				_selectedModel.CurrentOrder == null)
			{
				return 0.0f;
			}

			long endTimestamp = _selectedModel.CurrentOrder.SkipRefreshEndTimestamp;
			return SVTime.SecondsUntil(endTimestamp);
		}
	}

	[Observe(ObserveFrequency.Second)]
	public float RushedTimeLeft
	{
		get
		{
			if (!IsRushed ||
				_selectedModel == null ||
				_selectedModel.CurrentOrder == null)
			{
				return 0.0f;
			}

			long endTimestamp = _selectedModel.CurrentOrder.RushedEndTimestamp;
			return SVTime.SecondsUntil(endTimestamp);
		}
	}

	[Observe(ObserveFrequency.Second)]
	public int SkipHardCurrencyCost
	{
		get
		{
			// The cast truncates, so 12.7 seconds left prices as 12. When not skipped, the price
			// is for 0.
			return OrderboardManager.Instance.GetSkipRefreshCost((int)(SkipTimeLeft));
		}
	}

	public int BuythroughCost
	{
		get
		{
			int result = 0;
			if (_selectedModel != null && 
				_selectedModel.CurrentOrder != null)
			{				
				SVInventory inventory = InventoryHelper.Currency;
				Dictionary<string, int> costDictionary = _selectedModel.CurrentOrder.GetTaskCostDictionary();				
				// The result stays 0 when there is no current order.
				result = InventoryHelper.GetRemainingItemsCost(costDictionary, inventory);
			}
			
			return result;
		}
	}
	
	public bool IsInFTUE
	{
		get { return FTUEManager.IsFTUEActive(); }	
	}

	public void DeliverOrder()
	{
		if(_selectedModel != null)
		{
			TryDeliveringOrder();
		}
	}

	public void BuythroughOrderWithoutOOR()
	{
		if (_selectedModel != null)
		{
			if (_selectedModel.CurrentOrder != null)
			{
				Dictionary<string, int> costDictionary = _selectedModel.CurrentOrder.GetTaskCostDictionary();
				// Unlike DeliverOrder, this passes the cost table and BuythroughCost straight to
				// the manager, with no OORPrefab.
				OrderboardManager.Instance.BuythroughOrder(_orderboardId, _selectedModel.Index, costDictionary, BuythroughCost, OnDelivered);
			}
		}
	}

	public void ForceRefresh()
	{
		// SkipTimeLeft is 0 when the order is not skipped or there is no model, so this guard also
		// covers a null _selectedModel below.
		if (SkipTimeLeft > 0.0f)
		{
			OrderboardManager.Instance.ForceRefreshSkippedOrder(_orderboardId, _selectedModel.Index, (int)SkipTimeLeft);
			NotifyPropertyChanged(SKIPPED_PROPERTY);
		}
	}

	public void TrashOrder()
	{
		OrderboardManager.Instance.SkipOrder(_orderboardId, _selectedModel.Index);
		NotifyPropertyChanged(SKIPPED_PROPERTY);
	}
}
