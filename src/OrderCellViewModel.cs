/*
 * Presents one orderboard slot: reward amounts and whether each was boosted, completability,
 * selection, skip and rush state of the wrapped OrderModel. Initialize hooks the model's three
 * events and two static board events, and each handler re-notifies only the properties that event
 * affects. The static events carry every board's orders, so the handlers filter them by board id
 * and slot index. DeregisterModelCallbacks nulls _model, which makes every getter return zero or
 * false until the next Initialize. Selection is broadcast through the static OrderSelected event.
 */
using System;
using UnityEngine;

public class OrderCellViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;
	protected OrderModel _model;
	
	protected const string COIN_AMOUNT_PROPERTY= "CoinAmt";
	protected const string XP_AMOUNT_PROPERTY= "XpAmt";
	protected const string SPECIAL_AMOUNT_PROPERTY= "SpecialAmt";
	
	protected const string HAS_SHELL_PROPERTY= "HasShellReward";
	protected const string COMPLETABLE_PROPERTY = "IsCompletable";
	protected const string SELECTED_PROPERTY = "IsSelected";
	protected const string SKIPPED_PROPERTY = "IsSkipped";
	protected const string RUSHED_PROPERTY = "IsRushed";
	
	/// <summary>
	/// Being static, one subscriber hears selections from all cells. Handlers receive the board id,
	/// the current order and the slot index.
	/// </summary>
	public static event OrderboardOrderEvent OrderSelected;
	protected void RaiseSelected()
	{
		// Nothing is raised when there are no subscribers or the cell has no model.
		if (OrderSelected != null && _model != null)
		{
			OrderSelected(_model.OrderboardId, _model.CurrentOrder, _model.Index);
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// Invalid input returns before any subscription is made.
		if(models.Length < REQUIRED_ARGUMENT_COUNT || 
		   !(models[0] is OrderModel) ||
		   models[0] == null)
		{
			return;
		}
		
		_model = models[0] as OrderModel;			
		
		// These are per-model subscriptions. Callers switching to another model call
		// DeregisterModelCallbacks first, as the physical cell subclass does.
		_model.OrderReplacedHandler += HandleOrderUpdated;
		_model.ItemCountChangedHandler += HandleCompletabilityChanged;
		_model.SelectionChangedHandler += HandleSelectionChanged;

		// Removing before adding keeps a single subscription per static event even when Initialize
		// runs repeatedly on the same cell.
		AbstractOrderboard.OrderSkipped -= HandleOrderSkipped;
		AbstractOrderboard.OrderSkipped += HandleOrderSkipped;
		Orderboard.OrdersAdjusted -= HandleOrdersAdjusted;
		Orderboard.OrdersAdjusted += HandleOrdersAdjusted;

		base.Initialize(parent, models);
		
		// Only the state properties are notified here. The amount properties are refreshed by
		// HandleOrderUpdated or by the caller.
		NotifyPropertyChanged(COMPLETABLE_PROPERTY);
		NotifyPropertyChanged(SELECTED_PROPERTY);
		NotifyPropertyChanged(SKIPPED_PROPERTY);
		NotifyPropertyChanged(RUSHED_PROPERTY);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Static events keep a reference to this instance, so they are detached here to stop
		// handlers running on a destroyed cell.
		AbstractOrderboard.OrderSkipped -= HandleOrderSkipped;
		Orderboard.OrdersAdjusted -= HandleOrdersAdjusted;

		DeregisterModelCallbacks();
	}
	
	protected void DeregisterModelCallbacks()
	{
		if (_model != null)
		{
			_model.OrderReplacedHandler -= HandleOrderUpdated;
			_model.ItemCountChangedHandler -= HandleCompletabilityChanged;
			_model.SelectionChangedHandler -= HandleSelectionChanged;
			// Once _model is null, the static handlers' guards ignore later events.
			_model = null;
		}
	}
	
	private void HandleOrderUpdated()
	{
		NotifyPropertyChanged(HAS_SHELL_PROPERTY);
		NotifyPropertyChanged(COIN_AMOUNT_PROPERTY);
		NotifyPropertyChanged(XP_AMOUNT_PROPERTY);
		NotifyPropertyChanged(SPECIAL_AMOUNT_PROPERTY);
		NotifyPropertyChanged(SKIPPED_PROPERTY);
		NotifyPropertyChanged(RUSHED_PROPERTY);

	}
	
	private void HandleCompletabilityChanged()
	{
		NotifyPropertyChanged(COMPLETABLE_PROPERTY);
	}

	private void HandleSelectionChanged()
	{
		NotifyPropertyChanged(SELECTED_PROPERTY);
	}
	
	private void HandleOrderSkipped(string orderboardId, Order order, int index)
	{
		// For example, a skip at index 2 refreshes only the index-2 cell of the same board.
		if (_model != null && orderboardId == _model.OrderboardId && index == _model.Index)
		{
			NotifyPropertyChanged(SKIPPED_PROPERTY);
			NotifyPropertyChanged(RUSHED_PROPERTY);
		}
	}

	private void HandleOrdersAdjusted(string orderboardId, Order order, int index)
	{
		if (_model != null && orderboardId == _model.OrderboardId && index == _model.Index)
		{
			// need to reset this so players are infored that they can complete the order
			_model.HasEnoughItems = true;
			NotifyPropertyChanged(COMPLETABLE_PROPERTY);
		}
	}

	private void HandleRushedChanged()
	{
		NotifyPropertyChanged(RUSHED_PROPERTY);
	}

	public int CoinAmt
	{
		get 
		{ 
			int result = 0;
			if (_model != null && _model.CurrentOrder != null)
			{
				result = _model.CurrentOrder.CoinAmt;
			}
			return result;
		}
	}

	public bool IsCointAmtBoosted
	{
		get
		{
			int unboosted = 0;
			if (_model != null && _model.CurrentOrder != null)
			{
				unboosted = _model.CurrentOrder.UnboostedCoinAmt;
			}
			
			// A boost is flagged whenever the amounts differ, including a decrease. For example,
			// unboosted 100 against 150 gives true; with no order both values are 0, giving false.
			if(unboosted != CoinAmt)
			{
				return true;
			}
			
			return false;
		}
	}

	public int XpAmt
	{
		get 
		{ 
			int result = 0;
			if (_model != null && _model.CurrentOrder != null)
			{
				result = _model.CurrentOrder.XpAmt;
			}
			return result;
		}
	}
	
	public bool IsXpAmtBoosted
	{
		get
		{
			int unboosted = 0;
			if (_model != null && _model.CurrentOrder != null)
			{
				unboosted = _model.CurrentOrder.UnboostedXpAmt;
			}
			
			// Same rule as the coin check: any difference between XpAmt and its unboosted value
			// counts as boosted.
			if(unboosted != XpAmt)
			{
				return true;
			}
			
			return false;
		}
	}

	public int SpecialAmt
	{
		get 
		{ 
			int result = 0;
			if (_model != null && _model.CurrentOrder != null)
			{
				result = _model.CurrentOrder.SpecialAmt;
			}
			return result;
		}
	}
	
	public bool IsSpecialAmtBoosted
	{
		get
		{
			int unboosted = 0;
			if (_model != null && _model.CurrentOrder != null)
			{
				unboosted = _model.CurrentOrder.UnboostedSpecialAmt;
			}
			
			// Same rule again for the special amount; an absent order compares 0 with 0 and
			// reports false.
			if(unboosted != SpecialAmt)
			{
				return true;
			}
			
			return false;
		}
	}

	public bool HasShellReward
	{
		get 
		{ 
			bool result = false;
			if (_model != null && _model.CurrentOrder != null)
			{
				result = _model.CurrentOrder.HasSpecialReward;
			}
			return result;
		}
	}

	public bool IsCompletable
	{
		// This reads the flag stored on the model; nothing here recounts the inventory.
		get { return _model != null ? _model.HasEnoughItems : false; }
	}

	public bool IsSelected
	{
		get { return _model != null ? _model.IsSelected : false; }
	}

	public bool IsSkipped
	{
		get
		{
			bool result = false;
			if (_model != null && _model.CurrentOrder != null)
			{
				result = _model.CurrentOrder.IsInSkipCooldown;
			}
			return result;
		}
	}

	public bool IsRushed
	{
		get
		{
			bool result = false;
			if (_model != null && _model.CurrentOrder != null)
			{
				// Rush is hidden during skip cooldown. For example, IsRushed true with
				// IsInSkipCooldown true gives false.
				result = (_model.CurrentOrder.IsRushed && !_model.CurrentOrder.IsInSkipCooldown);
			}
			return result;
		}
	}

	public void NotifyOrderSelected()
	{
		RaiseSelected();
	}
}
