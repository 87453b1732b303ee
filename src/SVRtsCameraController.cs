using System;
using UnityEngine;

/// <summary>
/// The game board camera: it looks at a focus point from a distance along its own facing, moves
/// to a new focus and distance over a time (then runs the caller's callback), and can be moved by
/// hand: a finger's drag on the board pans it (Pan). Distances given normalized (0..1) map onto
/// MinDistance..MaxDistance. The focus stays in FocusBounds (when it has a size) unless a move
/// disables the bounds.
/// </summary>
public class SVRtsCameraController : MonoBehaviour
{
	public static SVRtsCameraController Instance { get; private set; }

	public float MinDistance = 10f;
	public float MaxDistance = 60f;
	public float Distance = 30f;
	public Bounds FocusBounds;

	private Vector3 _focus;
	private bool _hasFocus;

	private bool _moving;
	private Vector3 _fromFocus;
	private Vector3 _toFocus;
	private float _fromDistance;
	private float _toDistance;
	private float _moveTime;
	private float _elapsed;
	private bool _smooth;
	private bool _boundsDisabled;
	private Action _onComplete;

	private void Awake()
	{
		Instance = this;
		_focus = transform.position + (transform.rotation * Vector3.forward) * Distance;
		_hasFocus = true;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public static float GetNonNormalizedDistance(float normalized)
	{
		SVRtsCameraController c = Instance;
		return c == null ? 0f : Mathf.Lerp(c.MinDistance, c.MaxDistance, normalized);
	}

	/// <summary>Moves the camera to look at target; a distance of 0 keeps the present one.</summary>
	public static void FocusCameraAt(Vector3 target, float distance = 0f, Action onComplete = null, float time = 2f, bool disableBounds = false)
	{
		if (Instance != null)
		{
			Instance.FocusAtLocation(target, distance, onComplete, time, disableBounds);
		}
		else if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>Moves the focus by delta over time seconds (at once for 0).</summary>
	public static void ManualMove(Vector3 delta, float time)
	{
		SVRtsCameraController c = Instance;
		if (c != null)
		{
			c.FocusAtLocation(c.GetCameraFocus() + delta, 0f, time, false, null, false, false);
		}
	}

	/// <summary>
	/// Pans by a finger's drag on the board from one screen point to the next: the ground that was
	/// under the finger stays under it. A move under way is not disturbed.
	/// </summary>
	public static void Pan(Vector2 fromScreen, Vector2 toScreen)
	{
		SVRtsCameraController c = Instance;
		if (c != null && !c._moving)
		{
			ManualMove(SVTouchManager.GroundPositionFromScreen(fromScreen) - SVTouchManager.GroundPositionFromScreen(toScreen), 0f);
		}
	}

	public Vector3 GetCameraFocus(Vector3 fallback = default(Vector3))
	{
		return _hasFocus ? _focus : fallback;
	}

	public float GetPerspectiveDistance()
	{
		return Distance;
	}

	public void FocusAtLocation(Vector3 location, float distance, Action onComplete, float time = 2f, bool disableBounds = false)
	{
		FocusAtLocation(location, distance, time, true, onComplete, disableBounds, false);
	}

	/// <summary>
	/// Moves to location and distance (0 keeps the distance) over time seconds, eased when smooth;
	/// with keepDistance the distance stays whatever is given. onComplete runs on arrival.
	/// </summary>
	public void FocusAtLocation(Vector3 location, float distance, float time, bool smooth = true, Action onComplete = null, bool disableBounds = false, bool keepDistance = false)
	{
		_fromFocus = GetCameraFocus(location);
		_fromDistance = Distance;
		_toFocus = location;
		_toDistance = keepDistance || distance <= 0f ? Distance : distance;
		_moveTime = time;
		_elapsed = 0f;
		_smooth = smooth;
		_boundsDisabled = disableBounds;
		_onComplete = onComplete;
		_moving = true;
		if (time <= 0f)
		{
			Step(1f);
		}
	}

	private void Update()
	{
		if (!_moving)
		{
			return;
		}
		_elapsed += Time.deltaTime;
		Step(_moveTime > 0f ? Mathf.Clamp01(_elapsed / _moveTime) : 1f);
	}

	private void Step(float t)
	{
		float k = _smooth ? t * t * (3f - 2f * t) : t;
		_focus = Vector3.Lerp(_fromFocus, _toFocus, k);
		Distance = Mathf.Lerp(_fromDistance, _toDistance, k);
		if (!_boundsDisabled && FocusBounds.size != Vector3.zero)
		{
			_focus = Vector3.Max(FocusBounds.min, Vector3.Min(FocusBounds.max, _focus));
		}
		_hasFocus = true;
		transform.position = _focus - (transform.rotation * Vector3.forward) * Distance;
		if (t >= 1f)
		{
			_moving = false;
			Action done = _onComplete;
			_onComplete = null;
			if (done != null)
			{
				done();
			}
		}
	}
}
