using UnityEngine;

/// <summary>A recognized tap: where on the screen it landed.</summary>
public class TapGesture
{
	public Vector2 Position;
}
