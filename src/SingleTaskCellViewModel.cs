/*
 * Backs one order cell that shows a single task along with the order's rewards, completion and
 * social help state. Initialize takes the order and its index, hands the order's first task to the
 * base task cell, and subscribes to currency, help-request and toggle events. It unsubscribes
 * first, so repeated calls keep one handler each. Help and gift getters query SocialHelpManager by
 * board id and index, and the board id comes from the parent WholesalerBaseViewModel. A static
 * _toggleIndex shared by all cells lets at most one cell be toggled open, and changing it raises a
 * static event every cell hears.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Legacy.Wellezo.Zdk.ZLocalization;

public class SingleTaskCellViewModel : OrderTaskCellViewModel
{
	protected const string REQUEST_BUTTON_STATE 	= "RequestButtonState";
	protected const string REQUEST_BACKGROUND_STATE = "BackgroundState";
	protected const string BUTTON_TOGGLE			= "Toggle";

	protected const string DEFAULT_ALLIANCE_ICON = "icn_club";
	protected const string COIN_AMOUNT_PROPERTY = "CoinAmt";
	protected const string XP_AMOUNT_PROPERTY = "XpAmt";
	protected const string COMPLETE_PROPERTY = "IsComplete";
	protected const string COMPLETABLE_PROPERTY = "CompletableOrComplete";
		
	private const int REQUIRED_ARGUMENT_COUNT = 2;

	private Order _order;
	/// <summary>
	/// Starts at int.MaxValue so Toggle is false before Initialize sets a real index.
	/// </summary>
	private int _index = int.MaxValue;

	/// <summary>
	/// Index of the toggled cell across all instances; -1 means none.
	/// </summary>
	public static int _toggleIndex = -1;
	public static event System.Action ToggleButtonsChanged;
	public static void RaiseToggleButton()
	{
		if (ToggleButtonsChanged != null)
		{
			ToggleButtonsChanged();
		}
	}

	public SingleTaskCellViewModel()
	{

	}
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is Order) || models[0] == null)
		{
			return;
		}

		// Any cell initializing closes the toggle for every cell.
		_toggleIndex = -1;

		_order = models[0] as Order;
		// models[1] must be a boxed int; it is the order's slot on the board and is used in every
		// help query.
		_index = (int)models[1];
		NotifyPropertyChanged (BUTTON_TOGGLE);
		if (_order.Tasks != null && _order.Tasks.Count > 0)
		{
			// The base cell takes a task, so the first task replaces the order in models; only
			// that task is passed on.
			models[0] = _order.Tasks[0];
			base.Initialize(parent, models);
			NotifyPropertyChanged(COMPLETE_PROPERTY);
			NotifyPropertyChanged(COMPLETABLE_PROPERTY);
			// Removing before adding keeps a single subscription when Initialize runs again on the
			// same cell.
			SVEngineNotifications.ResourceChanged -= OnResourceChanged;
			SVEngineNotifications.ResourceChanged += OnResourceChanged;
		}
		SocialHelpManager.HelpRequestsChanged -= SocialHelpManager_HelpRequestsChanged;
		SocialHelpManager.HelpRequestsChanged += SocialHelpManager_HelpRequestsChanged;
		ToggleButtonsChanged -= Handle_ToggleButtonsChanged;
		ToggleButtonsChanged += Handle_ToggleButtonsChanged;
	}

	protected override void OnDestroy()
	{
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		SocialHelpManager.HelpRequestsChanged -= SocialHelpManager_HelpRequestsChanged;
		ToggleButtonsChanged -= Handle_ToggleButtonsChanged;
	}

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (inventoryName != null && inventoryName != "currency")
		{
			return;
		}

		// The cached amount is refreshed only for this task's item, yet every dependent property
		// is re-announced on any currency change.
		if (_task.ItemId == itemName)
		{
			_inventoryAmount = InventoryHelper.Currency.GetCount(_task.ItemId);
		}
		NotifyPropertyChanged(COMPLETE_PROPERTY);
		NotifyPropertyChanged(COMPLETABLE_PROPERTY);
		NotifyPropertyChanged(INVENTORY_AMT_PROPERTY);
		NotifyPropertyChanged(HAS_ENOUGH_PROPERTY);
		NotifyPropertyChanged(REQUEST_BUTTON_STATE);
		NotifyPropertyChanged(REQUEST_BACKGROUND_STATE);
	}
	
	private void SocialHelpManager_HelpRequestsChanged(string obj)
	{
		// Any help-request change can affect most getters, so all are refreshed.
		NotifyAllPropertiesChanged ();
	}

	private void Handle_ToggleButtonsChanged()
	{
		NotifyPropertyChanged (BUTTON_TOGGLE);
	}

	public bool Toggle
	{
		get
		{
			return _toggleIndex == _index;
		}
	}

	public SocialHelpButtonState BackgroundState
	{
		get
		{
			Dictionary<string, object> data = SocialHelpManager.Instance.IsRequestFulfilled (OrderboardId, _index);
			if (data != null)
			{
				// A fulfilled request maps to All when its stored type parses as All, and to Club
				// for any other type.
				if ((SocialHelpRequestType) Enum.Parse (typeof(SocialHelpRequestType), data[SocialHelpManager.kType].ToString()) == SocialHelpRequestType.All)
				{
					return SocialHelpButtonState.All;
				}
				else
				{
					return SocialHelpButtonState.Club;
				}
			}
			else
			{
				// With no fulfilled request, a complete order shows Fulfilled; otherwise the
				// player's own active request type for this slot decides.
				if (IsComplete)
				{
					return SocialHelpButtonState.Fulfilled;
				}
				else
				{
					SocialHelpRequestType type = SocialHelpManager.Instance.IsRequestActive (SVGameManager.PlayerID.ToStringInvariant(), _index);
					if (type == SocialHelpRequestType.All)
					{
						return SocialHelpButtonState.All;
					}
					else if (type == SocialHelpRequestType.Club)
					{
						return SocialHelpButtonState.Club;
					}
					else
					{
						return SocialHelpButtonState.None;
					}
				}
			}
		}	
	}
	
	public CellContentState ContentState
	{
		get
		{
			// Checked in priority order: a help fulfillment outranks completion, which outranks
			// simply holding the items.
			if (IsRequestFulfilled)
			{
				return CellContentState.Fulfilled_Help;
			}
			else if (IsComplete)
			{
				return CellContentState.Fulfilled;
			}
			else if (HasEnoughItems)
			{
				return CellContentState.Default_HasItems;
			}

			return CellContentState.Default;
		}
	}
	
	public SocialHelpButtonState RequestButtonState
	{
		get
		{
			SocialHelpRequestType type = SocialHelpManager.Instance.IsRequestActive (SVGameManager.PlayerID.ToStringInvariant(), _index);
			// An active request of either type shows Requested; while a response is awaited the
			// button shows Fulfilled; otherwise the next request type for the board decides.
			if (type == SocialHelpRequestType.All || type == SocialHelpRequestType.Club)
			{
				return SocialHelpButtonState.Requested;
			}
			else if (SocialHelpManager.Instance.IsWaitingForHelpRequestResponse())
			{
				return SocialHelpButtonState.Fulfilled;
			}
			else
			{
				SocialHelpRequestType nextType = SocialHelpManager.Instance.GetNextRequestType(OrderboardId);
				if (nextType == SocialHelpRequestType.All)
				{
					return SocialHelpButtonState.All;
				}
				else if (nextType == SocialHelpRequestType.Club)
				{
					return SocialHelpButtonState.Club;
				}
		
				return SocialHelpButtonState.None;
			}
		}
	}
	
	public bool IsRequestFulfilled 
	{
		get
		{
			// Any non-null fulfillment record counts as fulfilled.
			return ( null != SocialHelpManager.Instance.IsRequestFulfilled(OrderboardId, _index) );
		}
	}
	
	public bool IsGiftAvailable
	{
		get
		{
			return SocialHelpManager.Instance.IsGiftAvailable(OrderboardId, _index);
		}
	}
	
	public string AllianceIcon
	{
		get
		{
			if (AllianceManager.InAlliance)
			{
				return AllianceManager.CurrentAlliance.BannerIcon;
			}
			
			return DEFAULT_ALLIANCE_ICON;
		}
	}
	
	public Friend GetFriend
	{
		get
		{
			Dictionary<string, object> data = SocialHelpManager.Instance.IsRequestFulfilled(OrderboardId, _index);
			if (data != null)
			{
				// The friend is looked up by the id stored in the fulfillment record; no record
				// gives null.
				return SocialManager.Instance.GetFriendByPID(data[SocialHelpManager.kZid].ToString(), false);
			}
			
			return null;
		}
	}

	public string OrderboardId
	{
		get
		{
			// The board id comes from the parent, which must be a WholesalerBaseViewModel.
			return (_parent as WholesalerBaseViewModel).OrderboardId;
		}
	}
	
	public int CoinAmt
	{
		get
		{
			int amt = 0;
			if (_order != null)
			{
				amt = _order.CoinAmt;
			}
			return amt;
		}
	}
	public bool isCoinAmtBoosted
	{
		get
		{
			if (_order == null)
			{
				return false;
			}
			
			// Boosted when the paid amount exceeds the base: 150 coins against 100 unboosted gives
			// true.
			return _order.CoinAmt > _order.UnboostedCoinAmt;
		}
	}
	
	public int XpAmt
	{
		get
		{
			int amt = 0;
			if (_order != null)
			{
				amt = _order.XpAmt;
			}
			return amt;
		}
	}
	public bool isXPAmtBoosted
	{
		get
		{
			if (_order == null)
			{
				return false;
			}
			
			return _order.XpAmt > _order.UnboostedXpAmt;
		}
	}
	
	public bool IsComplete
	{
		get
		{
			bool complete = false;
			if (_order != null)
			{
				// An order that is no longer active counts as complete; with no order the result
				// is false.
				complete = !_order.IsActive;
			}
			return complete;
		}
	}
	
	public bool CompletableOrComplete
	{
		get
		{
			bool complete = false;
			if (_order != null)
			{
				complete = IsComplete || HasEnoughItems;
			}
			return complete;
		}
	}
	
	public void SellOrder()
	{
		if (_order != null && _parent is WholesalerBaseViewModel)
		{
			// Without enough items the player is offered a buythrough at the parent's cost for
			// this slot instead of a direct fill.
			if (!HasEnoughItems)
			{
				SVInventory inventory = InventoryHelper.Currency;
				Dictionary<string, int> requiredItems = _order.GetTaskCostDictionary();
				
				Dictionary<string, int> remainingItems = InventoryHelper.GetRemainingItems(requiredItems, inventory);
				int buythroughAmount = (_parent as WholesalerBaseViewModel).GetBuythroughCost(_index);
				string itemid = string.Empty;
				// itemid ends as the last key enumerated, so the dialog names one missing item and
				// its remaining amount.
				foreach(string key in remainingItems.Keys)
				{
					itemid = key;
				}
				
				ProtoInventoryItem proto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemid);
				
				string itemIcon = proto.icon;
				
				string title = OutOfResourceDialog.GetTitleText(proto.GetItemNameToken());
				string hintText = proto.GetHintText();
				
				OutOfResourceDialog.Open(title, 
				                         hintText, 
				                         proto.icon, 
				                         remainingItems[proto.id].ToStringInvariant(),
				                         ZLoc.T("App", "BuyEm", null), 
				                         buythroughAmount.ToStringInvariant(),
				                         () =>
				                         {
											// FinishSellOrder is handed to the manager as the
											// callback, so finishing runs from the buythrough
											// rather than here.
											OrderboardManager.Instance.BuythroughOrder(
												(_parent as WholesalerBaseViewModel).OrderboardId,
												_index,
												requiredItems,
												buythroughAmount,
												FinishSellOrder);
				                         },
				                         () =>
				                         {
				                         	// cancel
				                         });
			}
			else
			{
				// Only a fill the manager reports as successful runs the finishing steps.
				if (OrderboardManager.Instance.FillOrder((_parent as WholesalerBaseViewModel).OrderboardId, _index))
				{
					FinishSellOrder();
				}
			}
		}
	}

	private void FinishSellOrder()
	{
		// Cancels this slot's help request if active, calls DooberWithoutGrant for each reward
		// from the cell's position with its index i, then refreshes every property.
		SocialHelpManager.Instance.CancelRequestIfActive(SVGameManager.PlayerID.ToStringInvariant(), _index);
		for (int i = 0; i < _order.Rewards.Count; ++i)
		{
			_order.Rewards[i].DooberWithoutGrant(transform.position, i, false, 0f, 0f);
		}
		NotifyAllPropertiesChanged ();
	}
	
	public void AskForHelp()
	{
		// Only the All and Club states fall through to send a request; Fulfilled, None and
		// Requested return at once.
		switch (RequestButtonState)
		{
		case SocialHelpButtonState.Fulfilled:
		case SocialHelpButtonState.None:
		case SocialHelpButtonState.Requested:
		{
			return;
		}
		default:
		{
			// A request is refused once the sent count reaches the available total, e.g. 3 sent of
			// 3.
			if (SocialHelpManager.Instance.GetTotalRequestsSent() >= SocialHelpManager.Instance.GetTotalNumberofRequestsAvailable())
			{
				return;
			}
			
			if (_order != null && _parent is WholesalerBaseViewModel)
			{
				SocialHelpManager.Instance.AskForHelp((_parent as WholesalerBaseViewModel).OrderboardId, _index);
				NotifyPropertyChanged (REQUEST_BUTTON_STATE);
			}
			break;
		}			
		}
	}
	
	public void SendGift()
	{
		// Each precondition logs its failure with the board id and index and returns without
		// sending.
		if(_order == null)
		{
			SVDebugLog.SplunkLog("SingleTaskCellViewModel.SendGift failed! _order is null for orderboard:" + OrderboardId + " index:" + _index.ToString(), string.Empty, string.Empty);
			return;
		}
		
		if(!(_parent is WholesalerBaseViewModel))
		{
			SVDebugLog.SplunkLog("SingleTaskCellViewModel.SendGift failed! _parent is not a WholesalerBaseViewModel for orderboard:" + OrderboardId + " index:" + _index.ToString(), string.Empty, string.Empty);
			return;
		}
		
		
		if(!IsRequestFulfilled)
		{
			SVDebugLog.SplunkLog("SingleTaskCellViewModel.SendGift failed! IsRequestFulfilled not true for orderboard:" + OrderboardId + " index:" + _index.ToString(), string.Empty, string.Empty);
			return;
		}
		
		if(!IsGiftAvailable)
		{
			SVDebugLog.SplunkLog("SingleTaskCellViewModel.SendGift failed! IsGiftAvailable not true for orderboard:" + OrderboardId + " index:" + _index.ToString(), string.Empty, string.Empty);
			return;
		}
		
		if (_order != null && _parent is WholesalerBaseViewModel)
		{
			SocialHelpManager.Instance.SendGift((_parent as WholesalerBaseViewModel).OrderboardId, _index);
			NotifyPropertyChanged (REQUEST_BUTTON_STATE);
		}
	}
	public void ToggleButtons()
	{
		// Tapping the open cell closes it, and tapping another moves the toggle: with 2 open, cell
		// 3 makes it 3 and cell 2 makes it -1.
		if (_toggleIndex == _index)
		{
			_toggleIndex = -1;
		}
		else
		{
			_toggleIndex = _index;
		}

		// The static event makes every cell re-read Toggle, so the previously open one closes.
		RaiseToggleButton (); 
	}
}
