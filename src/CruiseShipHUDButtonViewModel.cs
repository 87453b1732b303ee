/*
 * Controls whether a HUD button leading to the cruise ship is shown. Active is false for players
 * marked as cheaters or without an alliance, and in any state other than intro or active. In those
 * two states the button shows until the main dialog first opens or the button is clicked this
 * session. After that it shows only while _show is set, which a transition into the intro state
 * sets again.
 */
using UnityEngine;

public class CruiseShipHUDButtonViewModel : ViewModelBase
{
	protected const string ACTIVE_PROPERTY = "Active";

	/// <summary>
	/// Until this flag is set, Active ignores _show, so the button stays visible in the intro and
	/// active states.
	/// </summary>
	protected bool _hasShownThisSession = false;
	protected bool _show = true;

	public CruiseShipHUDButtonViewModel()
	{
	}

	public override void Initialize (ViewModelBase parent, params object[] models)
	{
		base.Initialize (parent, models);

		CruiseShipManager.OnCruiseShipStateMachineTransition += CruiseShipManager_OnCruiseShipStateMachineTransition;
		CruiseShipMainViewModel.OnMainDialogOpen += CruiseShipMainViewModel_OnMainDialogOpen;
	}

	private void CruiseShipMainViewModel_OnMainDialogOpen ()
	{
		_show = false;
		_hasShownThisSession = true;
		NotifyPropertyChanged(ACTIVE_PROPERTY);
	}

	void Start()
	{
		// Lets the button work when nothing else initializes it, without initializing it twice.
		if (!IsInitialized) 
		{
			Initialize(null, null);
		}
	}

	protected override void OnDestroy () {	
		CruiseShipManager.OnCruiseShipStateMachineTransition -= CruiseShipManager_OnCruiseShipStateMachineTransition;
		CruiseShipMainViewModel.OnMainDialogOpen -= CruiseShipMainViewModel_OnMainDialogOpen;

		base.OnDestroy();
	}

	private void CruiseShipManager_OnCruiseShipStateMachineTransition (CruiseShipContext arg1, Solid.State.ISolidState arg2)
	{
		if (arg2 is CruiseShipIntroState)
		{
			_show = true;
		}

		NotifyPropertyChanged(ACTIVE_PROPERTY);
	}
	
	public bool Active
	{
		get
		{
			if (PlayerPurchaseTracker.IsMarkedAsCheater() || AllianceManager.CurrentAlliance == null)
			{
				return false;
			}

			Solid.State.ISolidState state = CruiseShipManager.Instance.GetState();

			if (state is CruiseShipIntroState || state is CruiseShipActiveState)
			{
				if (!_hasShownThisSession)
				{
					return true;
				}
				return _show;
			}

			return false;
		}
	}
	
	public void OnClick()
	{
		_show = false;
		_hasShownThisSession = true;
		NotifyPropertyChanged(ACTIVE_PROPERTY);

		SVEngineNotifications.RaiseSound("sndCruiseShipSail");

		// In the intro state the click is passed to the intro flow; in any other state the camera
		// pans to the ship.
		if (CruiseShipManager.Instance.GetState() is CruiseShipIntroState)
		{
			CruiseShipIntroState.RaiseHUDBUttonClicked();
		}
		else
		{
			CruiseShipManager.Instance.PanCameraToShip();
		}
	}
}
