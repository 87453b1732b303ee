
public class WholesalerActiveViewModel : WholesalerBaseViewModel
{
	// Observed properties
	private const string CAN_EXTEND_PROPERTY = "CanExtend";
	/// <summary>
	/// Names of bindable properties raised through NotifyPropertyChanged; they must match the
	/// property names below exactly.
	/// </summary>
	private const string HAS_EXTENDED_PROPERTY = "HasExtended";
	private const string CAN_SKIP_PROPERTY = "CanSkip";
	private const string FINISH_COST_PROPERTY = "FinishCost";
	private const string SHOW_INFO_TEXT_PROPERTY = "ShowInfoText";
	private const string NUM_REQUESTED_PROPERTY = "NumRequested";
	private const string NUM_AVAILABLE_PROPERTY = "NumAvailable";

	/// <summary>
	/// The info text shows until the first toggle-button change, and is never shown again for the
	/// life of this view.
	/// </summary>
	private bool _shouldShowInfoText = true;

	public virtual void Start()
	{
		AbstractOrderboard.OrderFilled += HandleOrderFilled;
		TimedOrderboard.OrdersExpired += HandleOrdersExpired;
		AbstractOrderboard.AllOrdersUpdated += HandleAllOrdersUpdated;
		AbstractOrderboard.CooldownEnded += HandleAllOrdersUpdated;

		SingleTaskCellViewModel.ToggleButtonsChanged += SingleTaskCellViewModel_ToggleButtonsChanged;
		SocialHelpManager.HelpRequestsChanged += SocialHelpManager_HelpRequestsChanged;

		_orderboard.MarkOrderSeen();
		// A value of -1 is written to the static toggle index on every open.
		SingleTaskCellViewModel._toggleIndex = -1;

		if (StatManager.Instance != null)
		{
			// The view event is logged with the remaining time before expiration as its value.
			StatManager.Instance.TrackCount("game_actions", "helicopter_orders", "view_dialog", string.Empty, WellezoConvert.ToStringInvariant(TimeUntilExpiration), string.Empty, 1);
		}

		// Called after the subscriptions above, so any fill event it raises is delivered to this
		// view.
		_orderboard.VerifyOrderFulfilled();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		AbstractOrderboard.OrderFilled -= HandleOrderFilled;
		TimedOrderboard.OrdersExpired -= HandleOrdersExpired;
		AbstractOrderboard.AllOrdersUpdated -= HandleAllOrdersUpdated;
		AbstractOrderboard.CooldownEnded -= HandleAllOrdersUpdated;

		SingleTaskCellViewModel.ToggleButtonsChanged -= SingleTaskCellViewModel_ToggleButtonsChanged;
		SocialHelpManager.HelpRequestsChanged -= SocialHelpManager_HelpRequestsChanged;
	}

	private void SingleTaskCellViewModel_ToggleButtonsChanged()
	{
		if (_shouldShowInfoText)
		{
			_shouldShowInfoText = false;
			NotifyPropertyChanged(SHOW_INFO_TEXT_PROPERTY);
		}
	}

	private void SocialHelpManager_HelpRequestsChanged(string obj)
	{
		NotifyPropertyChanged(NUM_REQUESTED_PROPERTY);
	}

	private void HandleOrderFilled(string orderboardId, Order order, int index)
	{
		NotifyPropertyChanged(FINISH_COST_PROPERTY);
		NotifyPropertyChanged(CAN_SKIP_PROPERTY);
	}

	private void HandleOrdersExpired(string orderboardId)
	{
		NotifyPropertyChanged(IS_AVAILABLE_PROPERTY);
		// Availability is refreshed for any board that expires, but the dialog closes only when it
		// is this board.
		if (orderboardId == OrderboardId)
		{
			CloseDialog();
		}
	}

	private void HandleAllOrdersUpdated(string orderboardId)
	{
		NotifyPropertyChanged(IS_AVAILABLE_PROPERTY);
	}

	[Observe(ObserveFrequency.Frame)]
	public float TimeUntilExpiration
	{
		get
		{
			if (_orderboard == null)
			{
				return 0f;
			}

			long endTimestamp = _orderboard.ExpirationTimestamp;
			return SVTime.SecondsUntil(endTimestamp);
		}
	}

	public long ExtensionDuration
	{
		get
		{
			if (_orderboard == null)
			{
				return 0L;
			}

			return _orderboard.ExtensionDurationSeconds;
		}
	}

	public int ExtensionCost
	{
		get
		{
			if (_orderboard == null)
			{
				return 0;
			}

			return _orderboard.ExtensionPremiumCost;
		}
	}

	public bool CanExtend
	{
		get { return ExtensionDuration > 0; }
	}

	public bool HasExtended
	{
		get
		{
			if (_orderboard == null)
			{
				return false;
			}

			return _orderboard.HasExtended;
		}
	}

	public bool CanSkip
	{
		get
		{
			if (_orderboard == null)
			{
				return false;
			}

			// Skipping is offered only while no order on the board has been completed yet.
			return _orderboard.NumCompletedOrders <= 0;
		}
	}

	public int FinishCost
	{
		get
		{
			if (_orderboard == null)
			{
				return 0;
			}

			return _orderboard.GetOrderBuythroughCost();
		}
	}

	public int BonusXp
	{
		get
		{
			// Bonus XP exists only on wholesale boards; other timed boards report zero.
			if (_orderboard == null || !(_orderboard is WholesaleOrderboard))
			{
				return 0;
			}

			return (_orderboard as WholesaleOrderboard).GetBonusXpAmount();
		}
	}

	public bool ShowInfoText
	{
		get { return _shouldShowInfoText; }
	}

	public int NumRequested
	{
		get
		{
			return SocialHelpManager.Instance.GetTotalRequestsSent();
		}
	}

	public int NumAvailable
	{
		get
		{
			return SocialHelpManager.Instance.GetTotalNumberofRequestsAvailable();
		}
	}

	public void SkipOrder()
	{
		OrderboardManager.Instance.SkipOrder(OrderboardId, 0);
	}

	public void ExtendTime()
	{
		OrderboardManager.Instance.GrantTimeExtensionForWholesale(OrderboardId, () =>
		{
			if (StatManager.Instance != null)
			{
				string statCategory = OrderboardId;
				string itemStat = OrderboardManager.Instance.GetOrderItemsStatString(OrderboardId);
				// Analytics for this board id go under the "helicopter_orders" category with the
				// reversed item string, while other boards use their own id.
				if (statCategory == "One_Eyed_Jack_Wholesaler")
				{
					statCategory = "helicopter_orders";
					itemStat = OrderboardManager.Instance.GetReversedOrderItemsStatString(OrderboardId);
				}

				StatManager.Instance.TrackCount("game_actions", statCategory, "timer_delay", _orderboard.GetTuning(
					"D") + ";" + itemStat, WellezoConvert.ToStringInvariant(TimeUntilExpiration), OrderboardManager.Instance.GetOrderAmountsStatString(OrderboardId), 1);
				// Help requests are extended only inside the stat-manager check, so they are not
				// extended when no StatManager exists.
				SocialHelpManager.Instance.ExtendCurrentRequests(OrderboardId);
			}

			// Runs only from the grant callback, so the button state refreshes after the extension
			// has been applied.
			NotifyPropertyChanged(CAN_EXTEND_PROPERTY);
		});
	}

	public void BuythroughFinish()
	{
		OrderboardManager.Instance.BuythroughOrdersForWholesale(OrderboardId, () =>
		{
			if (StatManager.Instance != null)
			{
				string statCategory = OrderboardId;
				string itemStat = OrderboardManager.Instance.GetOrderItemsStatString(OrderboardId);
				if (statCategory == "One_Eyed_Jack_Wholesaler")
				{
					statCategory = "helicopter_orders";
					itemStat = OrderboardManager.Instance.GetReversedOrderItemsStatString(OrderboardId);
				}

				StatManager.Instance.TrackCount("game_actions", statCategory, "buy_through", _orderboard.GetTuning(
					"D") + ";" + itemStat, WellezoConvert.ToStringInvariant(TimeUntilExpiration), OrderboardManager.Instance.GetOrderAmountsStatString(OrderboardId), 1);
				// Like the extension case, pending help requests are cancelled only when a
				// StatManager exists.
				SocialHelpManager.Instance.CancelRequestsForUser(OrderboardId);
			}

			CloseDialog();
		});
	}
}
