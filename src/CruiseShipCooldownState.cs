/// <summary>
/// Between cruises: the co-op waits for its next cruise, which starts the machine over.
/// </summary>
public class CruiseShipCooldownState : CruiseShipStateBase
{
	public override bool IsActiveForMeState
	{
		get { return false; }
	}

	public override bool IsActiveForAllState
	{
		get { return false; }
	}

	protected override void DoEntering()
	{
		// One check serves two sources: a cruise data update and the periodic tick, so a new
		// cruise is noticed either way.
		CruiseShipDAO.DAOUpdate += CheckForNextCruise;
		SVEngineNotifications.PeriodicUpdate3sec += CheckForNextCruise;
	}

	protected override void DoEnteringFromStorage()
	{
		DoEntering();
	}

	protected override void DoExiting()
	{
		// Both handlers come off on exit; otherwise they would keep calling the check after the
		// machine leaves this state.
		CruiseShipDAO.DAOUpdate -= CheckForNextCruise;
		SVEngineNotifications.PeriodicUpdate3sec -= CheckForNextCruise;
	}

	private void CheckForNextCruise()
	{
		if (_machine.CurrentState == this && CanDoStateChanges && _manager.MyCruiseShipDAO.CurrentCruise != null && _manager.CanParticipateInCruise(_manager.MyCruiseShipDAO.CurrentCruise))
		{
			// Reset leads to the not-started state, the only transition set up from cooldown.
			_machine.Trigger(CruiseShipTrigger.Reset);
		}
	}
}
