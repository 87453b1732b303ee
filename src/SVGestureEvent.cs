using UnityEngine;

/// <summary>
/// A touch gesture handed to touch listeners: where it happened, its phase and the board object it
/// touched (null on open ground). A Gesture listener that takes the gesture for itself sets Handled,
/// and the object then does not get it.
/// </summary>
public class SVGestureEvent
{
	public GesturePhase Phase = GesturePhase.End;

	public Vector2 Position;

	public GameObject Target;

	public bool Handled;
}
