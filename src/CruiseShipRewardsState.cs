/// <summary>
/// The cruise has ended: the rewards the co-op earned for the player are worked out and shown;
/// once their dialog closes the cruise is cleaned up.
/// </summary>
public class CruiseShipRewardsState : CruiseShipStateBase
{
	public override bool IsActiveForMeState
	{
		get { return true; }
	}

	public override bool IsActiveForAllState
	{
		get { return false; }
	}

	protected override void DoEntering()
	{
		CruiseShipRewardsViewModel.OnDialogClosed += OnRewardsDialogClosed;
		if (_context.CurrentCruise == null)
		{
			_machine.Trigger(CruiseShipTrigger.Cleanup);
			return;
		}
		_manager.SetupRewards(_context.CurrentCruise);
		if (_manager.RewardsEarned.Count == 0)
		{
			_machine.Trigger(CruiseShipTrigger.Cleanup);
			return;
		}
		SVUIManager.Instance.OpenCustomDialog<CruiseShipRewardsViewModel>();
	}

	protected override void DoEnteringFromStorage()
	{
		DoEntering();
	}

	protected override void DoExiting()
	{
		CruiseShipRewardsViewModel.OnDialogClosed -= OnRewardsDialogClosed;
	}

	private void OnRewardsDialogClosed()
	{
		_machine.Trigger(CruiseShipTrigger.Cleanup);
	}
}
