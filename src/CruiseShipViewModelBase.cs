/*
 * Turns the cruise chosen from the cruise manager's context into bindable values for timers,
 * happiness scores, goal progress, milestones and rewards. Initialize picks the cruise through
 * RefreshContext and hooks static manager and excursion events, so later transitions pick it again
 * and bound values are re-notified. OnDestroy must remove those same handlers. Each getter reads
 * the cached fields or the manager singleton at call time, and the two formatted timers are polled
 * every second.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;
using UnityEngine;

public class CruiseShipViewModelBase : ViewModelBase
{
	/// <summary>
	/// The last context fetched from the manager; it keeps its old value when the manager or its
	/// context is missing.
	/// </summary>
	protected CruiseShipContext _context;
	/// <summary>
	/// The current cruise, or the context's last cruise when none is current; while it is null,
	/// most getters return 0, empty or false.
	/// </summary>
	protected CruiseShip _cruiseToShow;

	public override void Initialize(ViewModelBase parent, params object[] models) 
	{
		base.Initialize (parent, models);

		RefreshContext();

		// These events are static, so OnDestroy has to remove each handler or the manager would
		// keep calling a destroyed view model. Session start shares the transition handler because
		// both only need the cruise picked again.
		CruiseShipManager.OnCruiseShipStateMachineTransition += CruiseShipManager_OnCruiseShipStateMachineTransition;
		CruiseShipManager.OnCruiseShipStateMachineSessionStart += CruiseShipManager_OnCruiseShipStateMachineTransition;
		CruiseShipActiveState.ExcursionEnded += CruiseShipActiveState_ExcursionEnded;
	}

	protected override void OnDestroy() 
	{
		CruiseShipManager.OnCruiseShipStateMachineTransition -= CruiseShipManager_OnCruiseShipStateMachineTransition;
		CruiseShipManager.OnCruiseShipStateMachineSessionStart -= CruiseShipManager_OnCruiseShipStateMachineTransition;
		CruiseShipActiveState.ExcursionEnded -= CruiseShipActiveState_ExcursionEnded;
	}

	private void CruiseShipManager_OnCruiseShipStateMachineTransition(CruiseShipContext arg1, Solid.State.ISolidState arg2)
	{
		RefreshContext();
	}

	private void CruiseShipActiveState_ExcursionEnded()
	{
		RefreshProperties();
	}

	private void RefreshContext()
	{
		if(CruiseShipManager.Instance != null && CruiseShipManager.Instance.GetContext() != null)
		{
			_context = CruiseShipManager.Instance.GetContext();

			if(_context != null)
			{
				_cruiseToShow = _context.CurrentCruise;

				if(_cruiseToShow == null)
				{
					_cruiseToShow = _context.LastCruise; // if there is no current, then show the last one.
				}
			}
		}

		// This runs even when no context was found, so bindings re-read whatever the fields
		// already held.
		RefreshProperties();
	}	

	protected virtual void RefreshProperties()
	{
		NotifyPropertyChanged("GetGuildHappiness");
		NotifyPropertyChanged("GetPlayerHappiness");		
		
		NotifyPropertyChanged("IsCruiseActive");
	}

	public string GetCruiseId
	{
		get
		{
			if(_cruiseToShow == null)
			{
				return string.Empty;
			}

			return _cruiseToShow.Id;
		}
	}

	public string GetGuildId
	{
		get
		{
			if(AllianceManager.CurrentAlliance == null)
			{
				return string.Empty;
			}

			return AllianceManager.CurrentAlliance.Id;
		}
	}
	
	public long GetCurrentExcursionEndTime
	{
		get 
		{
			if(_cruiseToShow == null)
			{
				return 0;
			}
			
			return _cruiseToShow.CurrentExcursionEndTimestamp;
		}
	}
	
	public int GetCurrentExcursionSecondsRemaining
	{
		get
		{
			if(_cruiseToShow == null)
			{
				return 0;
			}

			return _cruiseToShow.ExcursionTimeRemaining;
		}
	}
	
	public long GetCruiseShipEndTime
	{
		get
		{
			if(_cruiseToShow == null)
			{
				return 0;
			}
			
			return _cruiseToShow.EndTimestamp;
		}
	}
	
	public long GetCurrentCruiseSecondsRemaining
	{
		get
		{
			// Seconds from now until the end timestamp, e.g. end 1000 and now 400 gives 600.
			return GetCruiseShipEndTime - SVTime.CurrentUnix();
		} 
	}

	public bool IsIntroFtueState
	{
		get
		{
			return CruiseShipManager.Instance.IsIntroFtueState();
		}
	}

	public bool IsIntroFtueInProgress
	{
		get
		{
			return CruiseShipManager.Instance.IsIntroFtueInProgress();
		}
	}

	public string GetManagerState
	{
		get
		{
			return CruiseShipManager.Instance.GetStateName();
		}
	}

	public CruiseShip GetCurrentCruise
	{
		get
		{
			return _cruiseToShow;
		}
	}
	
	[Observe(ObserveFrequency.Second)]
	public string GetCurrentCruiseRemainingTimeFormatted
	{
		get
		{
			long totalCruiseSeconds = GetCurrentCruiseSecondsRemaining;

			// The long is narrowed to int first; the excursion timer passes int.MaxValue where
			// this passes 2.
			return SVTime.SecondsAsFormattedString((int)totalCruiseSeconds, 2, "dhms%");
		}
	}
	
	[Observe(ObserveFrequency.Second)]
	public string GetCurrentExcursionRemainingTimeFormatted
	{
		get
		{
			long totalCruiseSeconds = GetCurrentExcursionSecondsRemaining;

			return SVTime.SecondsAsFormattedString((int)totalCruiseSeconds, int.MaxValue, "dhms%");
		}
	}
	
	public int GetGuildHappiness
	{
		get
		{
			if(_cruiseToShow == null)
			{
				return 0;
			}

			return (int)_cruiseToShow.GuildScore;
		}
	}

	public virtual string GuildHappinessWithLeadingZeroes
	{ 
		get
		{ 
			// "D8" pads to eight digits, e.g. 1234 becomes "00001234".
			return GetGuildHappiness.ToString("D8"); 
		} 
	}

	public int GetPlayerHappiness
	{			
		get
		{
			if(_cruiseToShow == null)
			{
				return 0;
			}

			LeaderboardPlayerData data = _cruiseToShow.MyContribution;

			if(data == null)
			{
				return 0;
			}

			return (int)data.Score;
		}	
	}
	
	public int GetTotalOrdersFulfilled
	{
		get
		{	
			if(_context == null)
			{
				return 0;
			}
			
			return _context.TotalOrdersFulfilled;
		}
	}
	
	public int GetOrdersFulfilled
	{
		get
		{
			if(_context == null)
			{
				return 0;
			}
			
			return _context.OrdersFulfilledThisExcursion;
		}
	}

	public bool IsCruiseActive
	{
		get
		{
			if(_cruiseToShow == null)
			{
				return false;
			}

			return _cruiseToShow.IsActive();
		}
	}

	public bool IsExcursionActive
	{
		get
		{	
			return IsCruiseActive;
		}
	}
		
	public float GuildProgress
	{
		get
		{
			// A zero goal gives an empty bar instead of a division by zero; otherwise happiness
			// 500 of goal 2000 gives 0.25.
			if(GetGuildHappinessGoal == 0)
			{
				return 0.0f;
			}
			
			return (float)GetGuildHappiness / (float)GetGuildHappinessGoal;
		}
	}

	public int GetGuildHappinessGoal
	{
		get
		{
			if(_cruiseToShow == null)
			{
				return 0;
			}

			return _cruiseToShow.Goal;
		}
	}

	public List<ItemReward> Rewards
	{
		get
		{
			List<ItemReward> rewards = new List<ItemReward>();

			// A new list is built on each read, one ItemReward per earned grantable with 0 as the
			// third argument.
			foreach(IGrantableReward grantable in CruiseShipManager.Instance.RewardsEarned)
			{
				rewards.Add(new ItemReward(grantable.ItemId, grantable.Quantity, 0));
			}

			return rewards;
		}
	}

	public int MilestoneGoalAmount1
	{
		get 
		{
			// Each milestone is the goal times one percent entry, rounded down: goal 1000 with
			// 0.25 gives 250, with 0.333 gives 333. The five properties read entries 0 to 4.
			return Mathf.FloorToInt(GetGuildHappinessGoal * CruiseShipManager.Instance.MilestoneGoalPercents[0]);
		}
	}
	public int MilestoneGoalAmount2
	{
		get 
		{
			return Mathf.FloorToInt(GetGuildHappinessGoal * CruiseShipManager.Instance.MilestoneGoalPercents[1]);
		}
	}
	public int MilestoneGoalAmount3
	{
		get 
		{
			return Mathf.FloorToInt(GetGuildHappinessGoal * CruiseShipManager.Instance.MilestoneGoalPercents[2]);
		}
	}
	public int MilestoneGoalAmount4
	{
		get 
		{
			return Mathf.FloorToInt(GetGuildHappinessGoal * CruiseShipManager.Instance.MilestoneGoalPercents[3]);
		}
	}	
	public int MilestoneGoalAmount5
	{
		get 
		{
			return Mathf.FloorToInt(GetGuildHappinessGoal * CruiseShipManager.Instance.MilestoneGoalPercents[4]);
		}
	}

	public List<KeyValuePair<ItemReward, bool>> AllRewards
	{
		get
		{
			// The manager's reward and milestone-met pairs are copied, so Reverse below reorders
			// only this list and callers get them in the opposite order.
			List<KeyValuePair<ItemReward, bool>> rewardDictionary = new List<KeyValuePair<ItemReward, bool>>(CruiseShipManager.Instance.GetAllRewardsAndMilestonesMet(_cruiseToShow));
			
			rewardDictionary.Reverse();
			
			return rewardDictionary;
		}
	}
}
