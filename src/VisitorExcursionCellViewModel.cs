/*
 * Binds one visitor slot model, taken from the first Initialize argument, to a cell and passes
 * slot, cooldown and visitor details to the UI. Any SlotAssigned event re-notifies every slot
 * property in every cell, and only the cell holding the assigned model is told to pulse. The
 * per-second cooldown read notifies State when the cooldown runs out. Buying, skipping and panning
 * go to the model only when the slot is in the matching state, so taps in any other state do
 * nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VisitorExcursionCellViewModel : ViewModelBase
{
	private VisitorSlotModel _model;
	/// <summary>
	/// Seconds left at the previous cooldown read; it starts at 0, so a cooldown that has already
	/// run out notifies State on the first read.
	/// </summary>
	private int _cachedTime;

	public override void Initialize (ViewModelBase parent, params object[] models) 
	{
		if(models != null && models.Length > 0)
		{
			_model = models[0] as VisitorSlotModel;
		}

		base.Initialize (parent, models);

		// Removing before adding keeps a single subscription if Initialize runs more than once.
		CruiseShipContext.SlotAssigned -= CruiseShipContext_SlotAssigned;
		CruiseShipContext.SlotAssigned += CruiseShipContext_SlotAssigned;
	}

	protected override void OnDestroy()
	{
		CruiseShipContext.SlotAssigned -= CruiseShipContext_SlotAssigned;
	}

	void CruiseShipContext_SlotAssigned (VisitorSlotModel obj)
	{
		NotifyPropertyChanged("State");
		NotifyPropertyChanged("HappinessReward");
		NotifyPropertyChanged("SlotCost");
		NotifyPropertyChanged("CooldownSkipCost");
		NotifyPropertyChanged("CooldownTimeLeft");
		NotifyPropertyChanged("VisitorName");
		NotifyPropertyChanged("VisitorHead");
		NotifyPropertyChanged("Tasks");
		NotifyPropertyChanged("SlotNumber");
		NotifyPropertyChanged("WasRecentlyBuyable");

		if(_model == obj) // Only Update the model for the connected one.  Ex Cruiseship Rewards get assigned first.
		{
			NotifyPropertyChanged("ShouldPlayPulseAnimation");
		}
	}

	public VisitorSlotModel.VisitorSlotState State
	{
		get
		{
			return _model.State;
		}
	}

	public int HappinessReward
	{
		get
		{
			return _model.HappinessReward;
		}
	}

	public int SlotCost
	{
		get
		{
			return CruiseShipManager.Instance.MyContext.SlotCost;
		}
	}
	
	public int CooldownSkipCost
	{
		get
		{
			// The cost comes from the live remaining seconds, so reading it also updates
			// _cachedTime.
			return SVFastFinish.GetFastFinishCost((int)CooldownTimeLeft);
		}
	}
	
	[Observe(ObserveFrequency.Second)]
	public int CooldownTimeLeft
	{
		get
		{
			int newTime = (int)SVTime.SecondsUntil(_model.CooldownEndTimestamp);

			// State is notified only when the count crosses from zero or above to below zero:
			// cached 1 then -1 notifies, while cached -1 then -2 does not.
			if(_cachedTime >= 0 && newTime < 0)
			{
				NotifyPropertyChanged("State");
			}

			_cachedTime = newTime;
			return _cachedTime;
		}
	}

	public string VisitorName
	{
		get
		{
			if(_model == null || _model.VisitorData == null || _model.VisitorData.visitorNames == null)
			{
				return string.Empty;
			}

			if(_model.VisitorData.visitorNames.Length == 0)
			{
				return string.Empty;
			}
			
			// Only the first of the visitor's names is shown; a missing or empty name array gives
			// an empty string.
			return _model.VisitorData.visitorNames[0];
		}
	}

	public GameObject VisitorHead
	{
		get
		{
			return _model.VisitorHeadVisual;
		}
	}

	public List<OrderTask> Tasks
	{
		get
		{
			return _model.Tasks;
		}
	}

	public bool IsFtueState
	{
		get
		{
			return CruiseShipManager.Instance.IsIntroFtueState();
		}
	}

	public string CruiseId
	{
		get
		{
			if(CruiseShipManager.Instance.MyContext == null || CruiseShipManager.Instance.MyContext.CurrentCruise == null)
			{
				return string.Empty;
			}

			return CruiseShipManager.Instance.MyContext.CurrentCruise.Id;
		}
	}

	public int SlotNumber
	{
		get
		{
			return _model.Index;
		}
	}

	public bool WasRecentlyBuyable
	{
		get
		{
			return _model.WasRecentlyBuyable;
		}
	}

	public bool ShouldPlayPulseAnimation
	{
		get { return true; }
	}

	public void PanToSelectedVisitor()
	{
		if(_model.State == VisitorSlotModel.VisitorSlotState.ACTIVE)
		{
			_model.PanToVisitor(false);
			SVUIManager.Instance.CloseAllDialogs();
		}
	}

	public void AddSlot()
	{
		if(_model.State == VisitorSlotModel.VisitorSlotState.LOCKED)
	   	{
			_model.BuySlot();
		}
	}

	public void SkipCooldown()
	{
		if(_model.State == VisitorSlotModel.VisitorSlotState.COOLDOWN)
		{
			_model.SkipCooldown();
		}
	}	
}
