using UnityEngine;

/// <summary>A touch gesture handed to touch listeners: where it happened and its phase.</summary>
public class SVGestureEvent
{
	public GesturePhase Phase = GesturePhase.End;

	public Vector2 Position;
}
