/*
 * Drives the main cruise ship dialog, which has a goal tab and an excursion tab. On opening it
 * announces itself through OnMainDialogOpen, and Initialize hooks both tabs and picks the starting
 * one. Pending CruiseShip alerts are cleared when the user leaves the goal tab, or when the dialog
 * closes while that tab is selected. A state-machine transition into the intro state closes the
 * dialog.
 */
using System;

using UnityEngine;

public class CruiseShipMainViewModel : CruiseShipViewModelBase
{
	public ToggleTab GoalTab;
	public ToggleTab ExcursionTab;

	private ToggleTab _lastSelectedTab = null;
	
	public CruiseShipMainViewModel()
	{
	}

	public static event Action OnMainDialogOpen;

	public void Start()
	{
		if (OnMainDialogOpen != null)
		{
			OnMainDialogOpen();
		}
	}
	
	public override void Initialize (ViewModelBase parent, params object[] models)
	{
		base.Initialize (parent, models);
		{
			if (ExcursionTab != null)
			{
				ExcursionTab.Selected += TabSelected;
			}

			if (GoalTab != null)
			{
				GoalTab.Selected += TabSelected;
			}
			
			// Pending CruiseShip alerts open the goal tab first; otherwise the excursion tab is
			// selected.
			if (SVAlertManager.NumAlertsForCategory("CruiseShip") > 0 && GoalTab != null)
			{
				GoalTab.Select();
			}
			else if (ExcursionTab != null)
			{
				ExcursionTab.Select();
			}
		}

		CruiseShipManager.OnCruiseShipStateMachineTransition += CheckForEndOfCooldownState;
	}


	private void CheckForEndOfCooldownState (CruiseShipContext arg1, Solid.State.ISolidState arg2)
	{
		if (arg2 is CruiseShipIntroState)
		{
			CloseCruiseShipMainDialog();
		}
	}


	public bool ShouldShowGoalTab
	{
		get
		{
			if (_context == null || CruiseShipManager.Instance == null)
			{
				return false;
			}
			
			if (CruiseShipManager.Instance.GetState() is CruiseShipCooldownState)
			{
				// In cooldown, the goal tab is hidden only when there is no last cruise to show.
				if (_context.LastCruise == null)
				{
					return false;
				}
			}
			
			return true;
		}
	}
	
	protected override void OnDestroy () {	
		base.OnDestroy();

		if (_lastSelectedTab == GoalTab)
		{
			SVAlertManager.RemoveAlertsByCategory("CruiseShip");
		}
		
		CruiseShipManager.OnCruiseShipStateMachineTransition -= CheckForEndOfCooldownState;
	}

	private void TabSelected (ToggleTab obj)
	{
		// Alerts are cleared only when the selection moves from the goal tab to another tab.
		if (_lastSelectedTab == GoalTab && obj != GoalTab)
		{
			SVAlertManager.RemoveAlertsByCategory("CruiseShip");
		}

		_lastSelectedTab = obj;
	}
	
	private void CloseCruiseShipMainDialog()
	{
		SVUIManager.Instance.CloseDialog(this.gameObject, false);
	}

	public void OpenExcursionTab()
	{
		if (ExcursionTab != null)
		{
			ExcursionTab.Select();
		}
	}
}
