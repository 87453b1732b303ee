using System;

/// <summary>A touch behaviour that hands the gestures on its object to a callback set by its owner.</summary>
public class SVTouchDelegate : SVTouchBehavior
{
	public Func<SVGestureEvent, bool> TouchHandler;

	public override bool OnTouch(SVGestureEvent gesture)
	{
		return TouchHandler != null && TouchHandler(gesture);
	}
}
