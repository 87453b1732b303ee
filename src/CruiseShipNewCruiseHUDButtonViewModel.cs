/*
 * A variant of the cruise ship HUD button whose visibility depends only on _show. An ending
 * excursion sets _show again, so the button reappears.
 */
using UnityEngine;

public class CruiseShipNewCruiseHUDButtonViewModel : CruiseShipHUDButtonViewModel
{
	public CruiseShipNewCruiseHUDButtonViewModel()
	{
	}

	public override void Initialize (ViewModelBase parent, params object[] models)
	{
		base.Initialize (parent, models);
		// Set after base.Initialize, so the base class's first-session rule never applies.
		_hasShownThisSession = true;

		CruiseShipActiveState.ExcursionEnded += CruiseShipActiveState_ExcursionEnded;
	}

	protected override void OnDestroy () {
		CruiseShipActiveState.ExcursionEnded -= CruiseShipActiveState_ExcursionEnded;
		base.OnDestroy();
	}

	private void CruiseShipActiveState_ExcursionEnded ()
	{
		_show = true;
		NotifyPropertyChanged(ACTIVE_PROPERTY);
	}
}
