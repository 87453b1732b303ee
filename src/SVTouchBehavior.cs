using UnityEngine;

/// <summary>
/// The base of objects on the game board that answer touches: SVTouchManager hands each gesture
/// on the object to OnTouch, which returns whether it used it.
/// </summary>
public class SVTouchBehavior : MonoBehaviour
{
	public virtual bool OnTouch(SVGestureEvent gesture)
	{
		return false;
	}
}
