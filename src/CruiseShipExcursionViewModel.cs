/*
 * Backs the cruise ship excursion panel, exposing the visitor slots, active club members, timers,
 * order counts and bonus state as bindable properties. Initialize subscribes to static slot,
 * excursion and state-machine events and caches the manager's context in _context. OnDestroy
 * removes the same six handlers, so any subscription added in Initialize must also be removed
 * there. The handlers compute nothing themselves: they raise property-change notifications, and
 * the getters then recompute from the context on every read.
 */
using System;
using System.Collections.Generic;


public class CruiseShipExcursionViewModel : ViewModelBase
{
	/// <summary>
	/// Set in Initialize. Getters that check it for null fall back to -1, 0, false or an empty
	/// string until then.
	/// </summary>
	private CruiseShipContext _context = null;

	public CruiseShipExcursionViewModel()
	{
	}
	
	public override void Initialize (ViewModelBase parent, params object[] models)
	{
		base.Initialize (parent, models);
		CruiseShipContext.SlotAssigned += CruiseShipContext_SlotAssigned;
		CruiseShipContext.SlotBought += CruiseShipContext_SlotBought;
		CruiseShipActiveState.ExcursionEnded += CruiseShipActiveState_ExcursionEnded;

		CruiseShipActiveState.ExcursionStarted += CruiseShipActiveState_ExcursionStarted;
		CruiseShipActiveState.ActiveSubStateTransition += CruiseShipActiveState_ActiveSubStateTransition;
		CruiseShipManager.OnCruiseShipStateMachineTransition += CruiseShipManager_OnCruiseShipStateMachineTransition;

		_context = CruiseShipManager.Instance.MyContext;
	}

	private void CruiseShipManager_OnCruiseShipStateMachineTransition (CruiseShipContext arg1, Solid.State.ISolidState arg2)
	{
		// Oddly enough when the excursion timer runs out, if the alert is open, it can show a broken UI state.
		// Also, if the alert is open and you start an FTUE because you get a claimed ask, it also gets very broken.
		// So close any dialog that would be relevant till we are in active state again.
		SVUIManager.Instance.CloseAllDialogs();
	}

	/// <summary>
	/// The start and end of an excursion change nearly every value here, so all properties are
	/// re-notified.
	/// </summary>
	void CruiseShipActiveState_ExcursionEnded ()
	{
		NotifyAllPropertiesChanged();
	}

	private void CruiseShipActiveState_ActiveSubStateTransition (Solid.State.ISolidState obj)
	{
		NotifyPropertyChanged("AreOrdersLoaded");
	}

	void CruiseShipActiveState_ExcursionStarted ()
	{
		NotifyAllPropertiesChanged();
	}

	protected override void OnDestroy () {	
		base.OnDestroy ();

		if (_context != null && _context.Slots.Count > 0)
		{
			// Clears the flag on the last slot of the unsorted context list, not on the last entry
			// of the sorted Visitors list.
			_context.Slots [_context.Slots.Count - 1].WasRecentlyBuyable = false;
		}

		CruiseShipContext.SlotAssigned -= CruiseShipContext_SlotAssigned;
		CruiseShipContext.SlotBought -= CruiseShipContext_SlotBought;
		CruiseShipActiveState.ExcursionEnded -= CruiseShipActiveState_ExcursionEnded;
		CruiseShipActiveState.ExcursionStarted -= CruiseShipActiveState_ExcursionStarted;
		CruiseShipActiveState.ActiveSubStateTransition -= CruiseShipActiveState_ActiveSubStateTransition;
		CruiseShipManager.OnCruiseShipStateMachineTransition -= CruiseShipManager_OnCruiseShipStateMachineTransition;
	}

	private void CruiseShipContext_SlotBought (int obj)
	{
		// A purchase changes the slot list, so bound views re-read the sorted Visitors list.
		NotifyPropertyChanged("Visitors");
	}
	
	private void CruiseShipContext_SlotAssigned (VisitorSlotModel obj)
	{
		
	}
	
	/// <summary>
	/// Builds a fresh copy on each read, so sorting and removals never touch the context's own
	/// lists. During the intro tutorial the tutorial slots are used instead.
	/// </summary>
	public List<VisitorSlotModel> Visitors
	{
		get
		{
			List<VisitorSlotModel> slots;
			if (CruiseShipManager.Instance.IsIntroFtueState())
			{
				slots = new List<VisitorSlotModel>(_context.FtueSlots);
			}
			else
			{
				slots = new List<VisitorSlotModel>(_context.Slots);
			}
			
			slots.Sort((a, b) =>
			           {
				if (a == null || b == null)
				{
					CruiseShipManager.Error("One of the items in visitor list is null! Can't sort.");
					return 0;
				}
				
				// Slots are ordered first by the numeric value of their State, which puts slots of
				// the same state next to each other. For example, state values 2 and 0 give val 2,
				// so the second slot comes first.
				int val = (int)a.State - (int)b.State;
				if (val == 0 && a.State == VisitorSlotModel.VisitorSlotState.ACTIVE)
				{
					// ACTIVE slots with the same state go by market start timestamp, earliest
					// first.
					return (int)(a.MarketEntity.GetStartTimestamp() - b.MarketEntity.GetStartTimestamp());
				}
				else if (val == 0 && a.State == VisitorSlotModel.VisitorSlotState.EMPTY)
				{
					// EMPTY slots go by Index descending: indexes 1 and 4 give 3, so index 4 sorts
					// first.
					return (b.Index - a.Index);
				}
				
				return val;
			});

			// Keeps only the first LOCKED slot. The sort grouped them, so three locked slots
			// collapse to one. The i-- re-checks the element that RemoveAt shifted into position
			// i.
			bool foundLocked = false;
			for (int i=0; i<slots.Count; i++)
			{
				if (slots[i].State == VisitorSlotModel.VisitorSlotState.LOCKED)
				{
					if (foundLocked)
					{
						slots.RemoveAt(i);
						i--;
					}
					foundLocked = true;
				}
			}
			
			return slots;
		}
	}

	public bool InCooldown
	{
		get
		{
			// True only while the current state's name matches the cooldown state's type name.
			return (CruiseShipManager.Instance.GetStateName() == typeof(CruiseShipCooldownState).Name);
		}
	}

	public bool IsExcursionActive
	{
		get
		{
			// During the intro tutorial, the excursion counts as active whenever a current cruise
			// exists.
			return _context != null && _context.CurrentCruise != null && (_context.CurrentCruise.IsExcursionActive || IsFtueState);
		}
	}
	
	public List<CruiseShipActiveMemberModel> ClubMembers
	{
		get
		{
			List<CruiseShipActiveMemberModel> retVal = new List<CruiseShipActiveMemberModel>();
			
			// Entries that are not CruiseShipActiveMemberModel become null through as, and the
			// sort below logs an error for them.
			foreach (object obj in _context.GetCurrentActiveClubMembers().Values)
			{
				retVal.Add(obj as CruiseShipActiveMemberModel);
			}

			retVal.Sort((a, b) => 
			            {
				if (a == null || b == null)
				{
					CruiseShipManager.Error("One of the items in active guild member list is null! Can't sort.");
					return 0;
				}
				
				// Sorted by CurrentHappiness, highest first: happiness 30 and 50 give 20, so the
				// member with 50 comes first.
				return b.CurrentHappiness - a.CurrentHappiness;
			});
			
			return retVal;
		}
	}
	
	[Observe(ObserveFrequency.Second)]
	public long ExcursionTimeLeft
	{
		get
		{
			if (_context != null && _context.CurrentCruise != null)
			{
				return _context.CurrentCruise.ExcursionTimeRemaining;
			}
			
			return -1;
		}
	}
	
	[Observe(ObserveFrequency.Second)]
	public long TimeUntilNextExcursion
	{
		get
		{
			if (_context != null && _context.CurrentCruise != null)
			{
				// Returns 0 while an excursion runs. Otherwise it returns the server-time
				// difference to the next excursion start, which is not clamped.
				if (_context.CurrentCruise.IsExcursionActive)
				{
					return 0;
				}
				return (int)(_context.CurrentCruise.NextExcursionStartTimestamp - NetStatus.ServerTime);
			}
			
			return -1;
		}
	}

	public bool AreOrdersLoaded
	{
		get
		{
			// Tutorial orders count as loaded at once. Otherwise orders are loaded only when an
			// excursion is active and the active state has initialized its play state.
			if (IsFtueState)
			{
				return true;
			}

			if (_context == null || _context.CurrentCruise == null)
			{
				return false;
			}

			if (!_context.CurrentCruise.IsExcursionActive)
			{
				return false;
			}

			CruiseShipActiveState activeState = CruiseShipManager.Instance.GetState() as CruiseShipActiveState;

			if (activeState == null)
			{
				return false;
			}

			return activeState.IsPlayStateInitialized;
		}
	}

	public bool HasClubMembers
	{
		get
		{
			return this.ClubMembers.Count > 0;
		}
	}
	
	public int NumOrdersFilled
	{
		get
		{
			if (_context != null)
			{
				return _context.OrdersFulfilledThisExcursion;
			}
			
			return -1;
		}
	}
	
	public int PersonalGoal
	{
		get
		{
			if (_context != null && _context.MyData != null)
			{
				return _context.MyData.personalGoal;
			}
			
			return -1;
		}
	}
	
	public int BonusHappiness
	{
		get
		{
			// Only the first reward's quantity counts as bonus happiness. Null or empty rewards
			// yield 0.
			List<BaseReward> rewards = CruiseShipManager.Instance.GetExcursionCompleteReward();
			
			if (rewards != null)
			{
				if (rewards.Count > 0)
				{
					return rewards[0].Quantity;
				}
			}
			
			return 0;
		}
	}
	
	public bool IsFtueState
	{
		get
		{
			return CruiseShipManager.Instance.IsIntroFtueState();
		}
	}
	
	public string Title
	{
		get
		{
			if (_context != null && _context.CurrentCruise != null)
			{
				ProtoCruiseShipTheme theme = _context.CurrentCruise.ThemeData;
				
				return theme.GetItemName();
			}
			
			return string.Empty;
		}
	}
	
	public bool ReachedExcursionBonus
	{
		get
		{
			int ordersFulfilled = this.NumOrdersFilled;
			int personalGoal = this.PersonalGoal;
			
			// A goal of 0 never counts as reached. For example, 5 orders filled against a goal of
			// 4 returns true.
			if (personalGoal == 0)
			{
				return false;
			}
			
			return ordersFulfilled >= personalGoal;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public bool WaitingOnUpdate
	{
		get
		{
			// True once the next cruise's start time has passed or no next cruise is known, since
			// TimeUntilNextCruise clamps both cases to 0.
			return TimeUntilNextCruise <= 0;
		}
	}

	public bool ShouldShowActualTimer
	{
		get
		{
			// The cutoff is read from proto settings and defaults to 345600 when unset.
			return TimeUntilNextCruise <= SVProtoDatabase.GetSettingOrDefault("CruiseShipHideTimeCutoff", 345600);
		}
	}

	public bool ShouldShowEventTimer
	{
		get
		{
			return TimeUntilNextCruise > SVProtoDatabase.GetSettingOrDefault("CruiseShipEventTimeCutoff", 864000);
		}
	}

	[Observe(ObserveFrequency.Second)]
	public long TimeUntilNextCruise
	{
		get 
		{
			long remaining = 0;
			if (CruiseShipManager.Instance.MyCruiseShipDAO != null && CruiseShipManager.Instance.MyCruiseShipDAO.NextCruise != null)
			{
				// A ServerTime of -1 means no server time is available, so the local Unix clock is
				// used instead.
				if (NetStatus.ServerTime == -1)
				{
					remaining = CruiseShipManager.Instance.MyCruiseShipDAO.NextCruise.StartTimestamp - SVTime.CurrentUnix();
				}
				else
				{
					remaining = CruiseShipManager.Instance.MyCruiseShipDAO.NextCruise.StartTimestamp - NetStatus.ServerTime;
				}
			}
			// A start time already passed gives a negative difference, which is clamped to 0.
			return ((remaining >= 0) ? remaining : 0);
		}
	}
}
