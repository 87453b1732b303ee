using System;
using UnityEngine;

/// <summary>
/// The game board's touch input: Gesture reports the gestures it handles while ProcessInput is on.
/// It also turns screen points into points on the ground (the plane y = 0) as the main camera sees
/// them.
/// </summary>
public class SVTouchManager : MonoBehaviour
{
	public static SVTouchManager Instance { get; private set; }

	/// <summary>Raised for every gesture the manager handles.</summary>
	public static event Action<SVGestureEvent> Gesture;

	public bool ProcessInput = true;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>Where the main camera's ray through the screen point meets the ground.</summary>
	public static Vector3 GroundPositionFromScreen(Vector3 screenPosition)
	{
		Camera cam = Camera.main;
		if (cam == null)
		{
			return Vector3.zero;
		}
		Ray ray = cam.ScreenPointToRay(screenPosition);
		if (Mathf.Abs(ray.direction.y) < 1e-6f)
		{
			return new Vector3(ray.origin.x, 0f, ray.origin.z);
		}
		return ray.GetPoint(-ray.origin.y / ray.direction.y);
	}

	/// <summary>The ground point under the pointer.</summary>
	public static Vector3 PointerPositionOnGround
	{
		get { return GroundPositionFromScreen(Input.mousePosition); }
	}
}
