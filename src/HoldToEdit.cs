/*
 * Turns a long press on this object into entry to edit mode. A hold gesture starts a timer and a
 * meter on screen; CustomUpdate adds frame time until half a second passes, then clears the hold
 * and, only while the game is in PlayState, pushes the edit state and selects this object. An
 * early touch end, a hover exit or a pinch anywhere cancels through Reset. Static events let other
 * code react to hold start, cancel and edit start.
 */
using System;
using UnityEngine;

public class HoldToEdit : SVTouchBehavior, ICustomUpdate
{
	public int UIOffset;
	public GameObject HoldMeterPrefab;
	public static event Action<HoldToEdit> OnStartHold;
	public static void RaiseStartHold(HoldToEdit component) { if(OnStartHold != null) OnStartHold(component); }
	public static event Action<HoldToEdit> OnCancelHold;
	public static void RaiseCancelHold(HoldToEdit component) { if(OnCancelHold != null) OnCancelHold(component); }
	public static event Action<HoldToEdit> OnStartEdit;
	public static void RaiseStartEdit(HoldToEdit component) { if(OnStartEdit != null) OnStartEdit(component); }
	
	private const float HoldSeconds = 0.5f;
	private bool _holdActive;
	private float _timer;
	private GameObject _holdMeter;
	private Animation _arrowAnim;
	
	public bool SellEnabled = true;
	
	public override bool OnTouch(SVGestureEvent gesture)
	{
		if(SVGameManager.VisitMode || gesture == null)
			return false;
		
		if(gesture is SVHoldEvent)
		{
			RaiseStartHold(this);
			StartHoldMeter();
			_holdActive = true;
			// Removing before adding keeps the handler subscribed at most once across repeated
			// holds.
			SVTouchManager.Gesture -= GlobalGestureHandler;
			SVTouchManager.Gesture += GlobalGestureHandler;
			return true;
		}
		
		if(gesture.Phase == GesturePhase.End || 
			(gesture is SVFingerHoverEvent && (gesture as SVFingerHoverEvent).hoverPhase == HoverPhase.Exit)
		) {
			// Once 40% of the hold has passed (0.2 s of 0.5 s), an end or hover exit keeps the
			// hold running and claims the touch, so the timer can still complete; earlier, it
			// cancels.
			if(_holdActive && _timer >= HoldSeconds * 0.4f)
				return true;
			else
				Reset(false);
			return false;
		}
		
		// A finger up before completion cancels the hold; after completion the hold is already
		// cleared, so no cancel is raised.
		if(gesture is SVFingerUpEvent)
		{
			Reset(false);
			return true;
		}
		
		return false;
	}
	
	private void GlobalGestureHandler(SVGestureEvent e)
	{
		// The handler unsubscribes itself on a pinch, so it listens only while a hold is in
		// progress.
		if(e is SVPinchEvent)
		{
			SVTouchManager.Gesture -= GlobalGestureHandler;
			Reset(false);
		}
	}
	
	/// <summary>
	/// Acts only while a hold is active, so repeated calls raise at most one cancel; startedEdit
	/// true suppresses the cancel when the hold completed.
	/// </summary>
	private void Reset(bool startedEdit)
	{
		if(_holdActive)
		{
			_timer = 0.0f;
			_holdActive = false;
			ResetHoldMeter();
			if(!startedEdit)
				RaiseCancelHold(this);
		}
	}
	
	#region ICustomUpdate
	
	public void Awake()
	{
		RegisterForUpdate();
	}
	
	public void OnDestroy()
	{
		UnregisterForUpdate();
	}
	
	public void RegisterForUpdate()
	{
		GameUpdateBehaviour.RegisterForUpdate(CustomUpdate);
	}
	
	public void UnregisterForUpdate()
	{
		GameUpdateBehaviour.UnRegisterForUpdate(CustomUpdate);
	}
	
	public void CustomUpdate()
	{
		// While disabled or inactive the timer pauses rather than cancels.
		if(!enabled || !gameObject.activeInHierarchy)
			return;
		
		if(_holdActive)
		{
			_timer += Time.deltaTime;
			if(_timer >= HoldSeconds)
			{
				// Reset runs before the state check, so outside PlayState a completed hold is
				// cleared with neither a cancel nor an edit event.
				Reset(true);
				if(SVGameStateManager.Instance.CurrentState() is PlayState)
					StartEdit();
			}
		}
	}
	
	#endregion
	
	#region Hold Meter
	
	private void StartHoldMeter()
	{
		if(HoldMeterPrefab == null)
			return;
		
		// The meter is created once, follows this transform, and is then reused by toggling it
		// active.
		if(_holdMeter == null)
		{
			_holdMeter = SVUIManager.Instance.CreateUIElement(HoldMeterPrefab);
			_holdMeter.GetComponent<SVUIFollowTarget>().Target = transform;
			_arrowAnim = _holdMeter.GetComponentInChildren<Animation>();
			PlayArrowAnimation();
		}
		else
		{
			PlayArrowAnimation();
			_holdMeter.SetActive(true);
		}
	}
	
	private void PlayArrowAnimation()
	{
		foreach(AnimationState state in _arrowAnim)
			state.speed = 1.1f;
		_arrowAnim.Play();
	}

	private void ResetHoldMeter()
	{
		if(HoldMeterPrefab == null)
			return;
		
		if(_holdMeter != null)
		{
			_holdMeter.SetActive(false);
			_arrowAnim.Stop();
		}
	}
	
	#endregion
	
	private void StartEdit()
	{
		// Using push so that the proper transition/states happen when leaving edit state.  
		SVGameStateManager.Instance.PushGameState(EditState.Instance);
		EntityPlacementController.Instance.SelectEntity(gameObject, SellEnabled, true, UIOffset); //SELL
		RaiseStartEdit(this);
	}
}
