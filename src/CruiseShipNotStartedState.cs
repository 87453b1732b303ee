/// <summary>
/// No cruise for the player yet. Leaves as soon as the co-op's cruise can be joined: into the
/// intro tutorial the first time, else into the intro; or into cooldown while the co-op waits
/// for its next cruise.
/// </summary>
public class CruiseShipNotStartedState : CruiseShipStateBase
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
		CruiseShipDAO.DAOUpdate += CheckForStart;
		CruiseShipDAO.DAOInitialized += CheckForStart;
		SVEngineNotifications.PeriodicUpdate3sec += CheckForStart;
	}

	protected override void DoEnteringFromStorage()
	{
		DoEntering();
	}

	protected override void DoExiting()
	{
		CruiseShipDAO.DAOUpdate -= CheckForStart;
		SVEngineNotifications.PeriodicUpdate3sec -= CheckForStart;
		CruiseShipDAO.DAOInitialized -= CheckForStart;
	}

	private void CheckForStart()
	{
		if (_machine.CurrentState != this || !CanDoStateChanges || !CruiseShipManager.IsFeatureEnabled() || AllianceManager.CurrentAlliance == null)
		{
			return;
		}
		CruiseShip cruise = _manager.MyCruiseShipDAO.CurrentCruise;
		if (cruise != null && _manager.CanParticipateInCruise(cruise))
		{
			_context.CurrentCruise = cruise;
			_context.SetupSlots();
			if (!_manager.IsIntroFtueDone && cruise.Data != null && !string.IsNullOrEmpty(cruise.Data.introFtueId))
			{
				_machine.Trigger(CruiseShipTrigger.StartIntroFtue);
			}
			else
			{
				_machine.Trigger(CruiseShipTrigger.StartIntro);
			}
		}
		else if (_manager.MyCruiseShipDAO.NextCruise != null || _context.LastCruise != null)
		{
			_machine.Trigger(CruiseShipTrigger.Cooldown);
		}
	}
}
