using UnityEngine;

/// <summary>
/// The house that the farm's heroes live in. The camera frames it from CameraOffset (x and y, in
/// world units from the house) at CameraDistance.
/// </summary>
public class HeroHouse : MonoBehaviour
{
	public Vector2 CameraOffset;
	public float CameraDistance;
}
