/*
 * Drives the in-world wholesaler object: it initializes itself from _autoOrderboardId in Start and
 * chooses between the info, main and visit states. Static events for bulk completion, expiry,
 * cooldown, unlock, loading and visit mode are subscribed in Start and removed in OnDestroy. Each
 * one re-announces the bound properties it can affect. When a bulk order completes, the rewards
 * are gathered into the completion dialog, and confirming that dialog clears them. Closing the
 * info dialog marks the intro seen and, after a short coroutine delay, opens the dialog named by
 * _dialogName with this view as its parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WholesalerPhysicalViewModel : WholesalerBaseViewModel
{
	/// <summary>
	/// Values returned by ShowInfoDialog: INFO while the intro is unseen, VISIT in visit mode, MAIN
	/// otherwise.
	/// </summary>
	public enum WholeSalerDialogState
	{
		INFO,
		MAIN,
		VISIT
	}

	/// <summary>
	/// Board id passed to Initialize from Start; the base class ignores a null or non-string value.
	/// </summary>
	public string _autoOrderboardId;
	/// <summary>
	/// Name of the dialog opened by PopMerchantDialogAfterDelay once the intro dialog has closed.
	/// </summary>
	public string _dialogName;

	// Observed properties
	private const string UNLOCKED_PROPERTY = "IsUnlocked";
	private const string PENDING_REWARDS_PROPERTY = "HasPendingRewards";
	private const string SHOW_INFO_PROPERTY = "ShowInfoDialog";
	/// <summary>
	/// True only during the delay between closing the intro dialog and opening the follow-up
	/// dialog; exposed as DelayedOpen.
	/// </summary>
	private bool _delayedOpen = false;
	private const string DELAYED_OPEN_PROPERTY = "DelayedOpen";

	/// <summary>
	/// When false, a bulk completion still refreshes IsActive but does not open the completion
	/// dialog.
	/// </summary>
	public bool _showCompleteDialog = true;

	/// <summary>
	/// The parent is null. The subscriptions below are made even if Initialize returned early, so
	/// the handlers still compare against a possibly null OrderboardId.
	/// </summary>
	public void Start()
	{
		Initialize(null, _autoOrderboardId);

		TimedOrderboard.BulkOrderComplete += HandleBulkOrderComplete;
		TimedOrderboard.OrdersExpired += HandleStateChange;
		AbstractOrderboard.CooldownEnded += HandleStateChange;
		OrderboardManager.OrderboardsLoaded += OrderboardManager_OrderboardsLoaded;
		AbstractOrderboard.Unlocked += HandleUnlocked;
        SVEngineNotifications.GameDidLoad += HandleGameDidLoad;
		SVGameManager.VisitModeChanged += VisitModeChanged;
	}

	void OrderboardManager_OrderboardsLoaded()
	{
        NotifyPropertyChanged(IS_ACTIVE_PROPERTY);
        NotifyPropertyChanged(UNLOCKED_PROPERTY);
        NotifyPropertyChanged(SHOW_INFO_PROPERTY);
	}

	void VisitModeChanged(bool visitMode)
	{
		NotifyPropertyChanged(SHOW_INFO_PROPERTY);
	}

	void HandleGameDidLoad()
	{
		NotifyPropertyChanged(IS_ACTIVE_PROPERTY);
		NotifyPropertyChanged(UNLOCKED_PROPERTY);
		NotifyPropertyChanged(SHOW_INFO_PROPERTY);
		NotifyPropertyChanged(PENDING_REWARDS_PROPERTY);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		TimedOrderboard.BulkOrderComplete -= HandleBulkOrderComplete;
		TimedOrderboard.OrdersExpired -= HandleStateChange;
		AbstractOrderboard.CooldownEnded -= HandleStateChange;
		OrderboardManager.OrderboardsLoaded -= OrderboardManager_OrderboardsLoaded;
		AbstractOrderboard.Unlocked -= HandleUnlocked;
        SVEngineNotifications.GameDidLoad -= HandleGameDidLoad;
		SVGameManager.VisitModeChanged -= VisitModeChanged;
	}

	protected virtual void HandleBulkOrderComplete(string orderboardId)
	{
		if (orderboardId == OrderboardId)
		{
			if (_showCompleteDialog)
			{
				// The dialog is queued before IsActive is re-announced, so both run on the same
				// bulk-complete event.
				ShowCompleteDialog();
			}
			HandleStateChange(orderboardId);
		}
	}

	protected virtual void HandleStateChange(string orderboardId)
	{
		if (orderboardId == OrderboardId)
		{
			NotifyPropertyChanged(IS_ACTIVE_PROPERTY);
		}
	}

	private void HandleUnlocked(string orderboardId)
	{
		if (orderboardId == OrderboardId)
		{
			NotifyPropertyChanged(UNLOCKED_PROPERTY);
			NotifyPropertyChanged(SHOW_INFO_PROPERTY);
		}
	}

	public void ShowCompleteDialog()
	{
		// Every open dialog is closed first so the completion dialog is queued alone.
		SVUIManager.Instance.CloseAllDialogs();

		var rewards = OrderboardManager.Instance.GetPendingRewards(OrderboardId);
		var friends = OrderboardManager.Instance.GetOrderboard(OrderboardId).CachedHelpers;

		int xp = 0;
		string specialRewardId = null;
		List<KeyValuePair<string, int>> kvpRewards = new List<KeyValuePair<string, int>>(0);
		if (rewards != null)
		{
			// Xp rewards are summed, a special reward records the id from PeekSpecial (the last
			// one wins), and all others are listed. For example, xp 10, xp 5 and item "wood" x3
			// give wood 3, special 1, xp 15.
			for (int i = 0; i < rewards.Count; i++)
			{
				var reward = rewards[i];
				if (reward.IsXp)
				{
					xp += reward.Quantity;
				}
				else if (reward.IsSpecial)
				{
					specialRewardId = ItemReward.PeekSpecial();
				}
				else
				{
					kvpRewards.Add(new KeyValuePair<string, int>(reward.ItemId, reward.Quantity));
				}
			}
		}

		// Always show special
		kvpRewards.Add(new KeyValuePair<string, int>(specialRewardId, 1));

		// Added even when the sum is 0, so the dialog always receives an xp entry after the
		// special one.
		kvpRewards.Add(new KeyValuePair<string, int>("xp", xp));

		SVUIManager.Instance.QueueDialog(SVUIManager.Instance.GetCustomDialogPrefab<DragonMerchantCompleteDialog>(), (obj, data) =>
		{
			DragonMerchantCompleteDialog complete = obj.GetComponent<DragonMerchantCompleteDialog>();
			if (complete != null)
			{
				complete.Setup(kvpRewards, friends, () =>
				{
					// Confirming the dialog claims the special reward before the pending rewards
					// are cleared and HasPendingRewards is re-announced.
					ItemReward.GetSpecial();

					if (_orderboard != null)
					{
						OrderboardManager.Instance.ClearPendingRewards(OrderboardId);
						NotifyPropertyChanged(PENDING_REWARDS_PROPERTY);

						// notify OD object that we clicked reward
						_orderboard.RaiseOrderDismissedOrCollected();
					}
				});
			}
		});

		// Runs right after queuing, not on confirm; friends was read from the board before this
		// call.
		OrderboardManager.Instance.ClearFriends(OrderboardId);
	}

	public void ShowWholesalerInfoDialog()
	{
		StatManager.Instance.TrackCount("game_actions", "helicopter_orders", "view_intro", 1);

		SVUIManager.Instance.QueueDialog(SVUIManager.Instance.GetCustomDialogPrefab<WholesalerInfoDialog>(), (dialog, data) =>
		{
			WholesalerInfoDialog wholesalerInfoDialog = dialog.GetComponent<WholesalerInfoDialog>();
			if (wholesalerInfoDialog != null)
			{
				// Tells the info dialog to grant its rewards; the close handler below does the
				// follow-up work.
				wholesalerInfoDialog.grantRewards = true;

				wholesalerInfoDialog.OnCloseAction += () =>
				{
					StatManager.Instance.TrackCount("game_actions", "helicopter_orders", "unlock", 1);

					// Only a WholesaleOrderboard keeps an intro-seen flag; for other board types
					// ShowInfoDialog keeps returning MAIN.
					if (_orderboard is WholesaleOrderboard)
					{
						(_orderboard as WholesaleOrderboard).MarkIntroSeen();
					}

					NotifyPropertyChanged(SHOW_INFO_PROPERTY);

					// DelayedOpen is raised here and lowered in the coroutine, which covers the
					// one-second gap before the next dialog appears.
					_delayedOpen = true;
					NotifyPropertyChanged(DELAYED_OPEN_PROPERTY);
					StartCoroutine(PopMerchantDialogAfterDelay());
				};
			}
		});
	}

	private IEnumerator PopMerchantDialogAfterDelay(float delay = 1)
	{
		yield return new WaitForSeconds(delay);

		_delayedOpen = false;
		NotifyPropertyChanged(DELAYED_OPEN_PROPERTY);

		GameObject newDialog = SVUIManager.Instance.OpenDialogByName(_dialogName);

		ViewModelBase viewModel = null;
		if (newDialog != null)
		{
			viewModel = newDialog.GetComponent<ViewModelBase>();
		}
		if (viewModel != null)
		{
			// The opened dialog's view model gets this view as its parent and the board id as its
			// single string argument. This matches the argument check in
			// WholesalerBaseViewModel.Initialize.
			viewModel.Initialize(this, OrderboardId);
		}
	}

	/// <summary>
	/// Hides the base IsUnlocked rather than overriding it, so code holding a
	/// WholesalerBaseViewModel reference reads the base version; both return the same value.
	/// </summary>
	public bool IsUnlocked
	{
		get
		{
			if (_orderboard == null)
			{
				return false;
			}
			else
			{
				return _orderboard.IsUnlocked;
			}
		}
	}

	public bool HasPendingRewards
	{
		get
		{
			if (_orderboard != null)
			{
				// Null and empty pending-reward lists both count as having no rewards.
				var pendingRewards = _orderboard.GetPendingRewards();
				if (pendingRewards != null)
				{
					return pendingRewards.Count > 0;
				}
			}
			return false;
		}
	}

	public WholeSalerDialogState ShowInfoDialog
	{
		get
		{
			// Visit mode takes precedence over an unseen intro, so visitors never get the INFO
			// state.
			if (SVGameManager.VisitMode)
			{
				return WholeSalerDialogState.VISIT;
			}

			if (_orderboard is WholesaleOrderboard && !(_orderboard as WholesaleOrderboard).HasSeenIntro())
			{
				return WholeSalerDialogState.INFO;
			}

			return WholeSalerDialogState.MAIN;
		}
	}

	public bool DelayedOpen { get { return _delayedOpen; } }
}
