/*
 * Waits for the ship's arrival. A tap on the HUD button, passed in through RaiseHUDBUttonClicked,
 * marks the animation started and raises OnAnimationStarted once. The next periodic tick then
 * triggers Activate.
 */
using System;

/// <summary>
/// The cruise ship arrives: the player taps the ship's button, the arrival animation starts and
/// the cruise becomes active.
/// </summary>
public class CruiseShipIntroState : CruiseShipStateBase
{
	public static event Action OnAnimationStarted;
	private static event Action HUDButtonClicked;

	public static void RaiseHUDBUttonClicked()
	{
		if (HUDButtonClicked != null)
		{
			HUDButtonClicked();
		}
	}

	public bool AnimationStarted { get; private set; }

	public override bool IsActiveForMeState
	{
		get { return false; }
	}

	public override bool IsActiveForAllState
	{
		get { return true; }
	}

	protected override void DoEntering()
	{
		// Cleared on every entry, including from storage, so a restored session waits for a fresh
		// tap.
		AnimationStarted = false;
		HUDButtonClicked += OnHUDButtonClicked;
		SVEngineNotifications.PeriodicUpdate3sec += CheckAnimationDone;
	}

	protected override void DoEnteringFromStorage()
	{
		DoEntering();
	}

	protected override void DoExiting()
	{
		HUDButtonClicked -= OnHUDButtonClicked;
		SVEngineNotifications.PeriodicUpdate3sec -= CheckAnimationDone;
	}

	private void OnHUDButtonClicked()
	{
		if (AnimationStarted)
		{
			return;
		}
		AnimationStarted = true;
		if (OnAnimationStarted != null)
		{
			OnAnimationStarted();
		}
	}

	private void CheckAnimationDone()
	{
		// The animation's length is not tracked: activation follows on the first periodic tick
		// after the tap.
		if (AnimationStarted && _machine.CurrentState == this)
		{
			_machine.Trigger(CruiseShipTrigger.Activate);
		}
	}
}
