using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game board's touch input: it follows the first finger that touches the board (not the UI)
/// and makes gestures of it while ProcessInput is on. A finger lifted where it went down is a tap; a
/// finger held still on an object for HoldSeconds is a hold; a moving finger enters and leaves
/// objects; every lift is a finger up; two fingers moving apart or together pinch. A finger that
/// moves on the board (not on an object held for placing, nor held still first) pans the board
/// camera with it (SVRtsCameraController.Pan). Each gesture is
/// raised on Gesture, then handed to the touch behaviours of the objects whose colliders the main
/// camera's ray hits, nearest first (each collider's object, then its parents), until one uses it;
/// the nearest is the gesture's Target. It also turns screen points
/// into points on the ground (the plane y = 0) as the main camera sees them.
/// </summary>
public class SVTouchManager : MonoBehaviour
{
	private const float HoldSeconds = 0.5f;
	private const float TapMoveTolerance = 20f;

	public static SVTouchManager Instance { get; private set; }

	/// <summary>Raised for every gesture the manager handles.</summary>
	public static event Action<SVGestureEvent> Gesture;

	public bool ProcessInput = true;

	private int _fingerId = -1;
	private bool _onUI;
	private Vector2 _downPosition;
	private float _downTime;
	private GameObject[] _downObjects = new GameObject[0];
	private GameObject _hoverObject;
	private bool _moved;
	private bool _held;
	private bool _pans;
	private Vector2 _panFrom;
	private float _pinchDistance = -1f;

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

	private void Update()
	{
		if (!ProcessInput)
		{
			_fingerId = -1;
			_pinchDistance = -1f;
			return;
		}
		if (Input.touchCount >= 2 && !_onUI)
		{
			Pinch(Input.GetTouch(0), Input.GetTouch(1));
		}
		else
		{
			_pinchDistance = -1f;
		}
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Began && _fingerId < 0)
			{
				FingerDown(touch);
			}
			else if (touch.fingerId == _fingerId)
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					FingerUp(touch);
				}
				else
				{
					FingerMoved(touch);
				}
			}
		}
	}

	private void FingerDown(Touch touch)
	{
		_fingerId = touch.fingerId;
		// A touch that lands on the UI is the UI's.
		_onUI = UICamera.Raycast(touch.position);
		_downPosition = touch.position;
		_downTime = Time.time;
		_downObjects = _onUI ? new GameObject[0] : ObjectsAt(touch.position);
		_hoverObject = Nearest(_downObjects);
		_moved = false;
		_held = false;
		// A finger on the object held for placing drags that object, not the camera.
		GameObject heldObject = EntityPlacementController.Instance != null ? EntityPlacementController.Instance.SelectedEntity : null;
		_pans = !_onUI && (heldObject == null || !Array.Exists(heldObject.GetComponentsInChildren<Collider>(), c => Array.IndexOf(_downObjects, c.gameObject) >= 0));
		_panFrom = touch.position;
	}

	private void FingerMoved(Touch touch)
	{
		if (_onUI)
		{
			return;
		}
		if ((touch.position - _downPosition).sqrMagnitude > TapMoveTolerance * TapMoveTolerance || Input.touchCount > 1)
		{
			_moved = true;
		}
		if (_moved && !_held && _pans && Input.touchCount == 1)
		{
			SVRtsCameraController.Pan(_panFrom, touch.position);
			_panFrom = touch.position;
		}
		GameObject[] under = ObjectsAt(touch.position);
		if (Nearest(under) != _hoverObject)
		{
			if (_hoverObject != null)
			{
				Send(new SVFingerHoverEvent { hoverPhase = HoverPhase.Exit, Phase = GesturePhase.Update, Position = touch.position }, new GameObject[] { _hoverObject });
			}
			if (under.Length > 0)
			{
				Send(new SVFingerHoverEvent { hoverPhase = HoverPhase.Enter, Phase = GesturePhase.Update, Position = touch.position }, under);
			}
			_hoverObject = Nearest(under);
		}
		if (!_moved && !_held && _downObjects.Length > 0 && Time.time - _downTime >= HoldSeconds)
		{
			_held = true;
			Send(new SVHoldEvent { Phase = GesturePhase.Begin, Position = touch.position }, _downObjects);
		}
	}

	private void FingerUp(Touch touch)
	{
		_fingerId = -1;
		if (_onUI)
		{
			_onUI = false;
			return;
		}
		GameObject[] under = ObjectsAt(touch.position);
		if (!_moved && !_held)
		{
			Send(new SVTapEvent(new TapGesture { Position = touch.position }), under);
		}
		Send(new SVFingerUpEvent { Position = touch.position }, under);
	}

	private void Pinch(Touch first, Touch second)
	{
		float distance = (first.position - second.position).sqrMagnitude;
		if (_pinchDistance >= 0f && distance != _pinchDistance)
		{
			Send(new SVPinchEvent { Phase = GesturePhase.Update, Position = (first.position + second.position) / 2f }, new GameObject[0]);
		}
		_pinchDistance = distance;
	}

	/// <summary>
	/// Raises the gesture, then hands it to the touch behaviours of the objects (and their parents)
	/// until one uses it; each behaviour gets it once.
	/// </summary>
	private static void Send(SVGestureEvent gesture, GameObject[] targets)
	{
		gesture.Target = Nearest(targets);
		if (Gesture != null)
		{
			Gesture(gesture);
		}
		if (gesture.Handled)
		{
			return;
		}
		HashSet<SVTouchBehavior> asked = new HashSet<SVTouchBehavior>();
		foreach (GameObject target in targets)
		{
			for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
			{
				foreach (SVTouchBehavior behavior in t.GetComponents<SVTouchBehavior>())
				{
					if (asked.Add(behavior) && behavior.isActiveAndEnabled && behavior.OnTouch(gesture))
					{
						return;
					}
				}
			}
		}
	}

	private static GameObject Nearest(GameObject[] objects)
	{
		return objects.Length > 0 ? objects[0] : null;
	}

	/// <summary>The board objects whose colliders the main camera's ray through the screen point hits, nearest first.</summary>
	private static GameObject[] ObjectsAt(Vector2 screenPosition)
	{
		Camera cam = Camera.main;
		if (cam == null)
		{
			return new GameObject[0];
		}
		RaycastHit[] hits = Physics.RaycastAll(cam.ScreenPointToRay(screenPosition), float.MaxValue, Physics.DefaultRaycastLayers & ~(1 << LayerMask.NameToLayer("UI")));
		Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
		return Array.ConvertAll(hits, hit => hit.collider.gameObject);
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
