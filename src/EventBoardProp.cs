/*
 * Stores the event board manager's current event at start; on a tap, pans the camera to the event
 * board and opens its dialog when the pan completes, while other gestures pass through.
 */
using UnityEngine;

public class EventBoardProp : SVTouchBehavior {
	EventBoardEvent _event;
	
	void Start()
	{
		EventBoardManager inst = EventBoardManager.Instance;
		if(inst!=null){
			_event = inst.CurrentEvent;
		}
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (!(gesture is SVTapEvent)) 
		{
			return false;	//return the control to main OnTouch to propagate it
		}

		float distanceToEvent = SVRtsCameraController.GetNonNormalizedDistance(0.15f);
		GameActionUtils.PanCameraUninterrupted(EventBoard.Instance.transform.position, distanceToEvent, 
			() => EventBoard.Instance.SpawnDialog(), false, false);

		return true;
	}
}
