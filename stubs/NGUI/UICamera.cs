// A small replacement of the NGUI widget library's UICamera, written from its callers: the event
// system of the UI. Each UICamera sits on a camera; the static side holds what the views read (the
// main UI camera, the camera and hit of the current event, the one click and drag handler).
// Nothing is rendered. The touches set on the engine's Input reach the UI as NGUI's do: the first
// UI camera casts each new touch through its camera onto the colliders of its eventReceiverMask
// layers, and the object hit (in the panel drawn in front) gets OnPress(true), OnDrag(delta) while
// the finger moves past the drag threshold, then OnPress(false) and, when it did not drag, OnClick.
// A touch that hits no UI object is left to the game board (SVTouchManager). A new touch also
// selects what it hits (none when it hits nothing): the object deselected gets OnSelect(false), the
// one selected OnSelect(true), as NGUI's selectedObject does.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	static readonly List<UICamera> list = new List<UICamera>();

	/// <summary>Called for every click, before the OnClick message.</summary>
	public static VoidDelegate onClick;

	/// <summary>Called for every drag, before the OnDrag message.</summary>
	public static VectorDelegate onDrag;

	/// <summary>The camera that saw the current (or last) event.</summary>
	public static Camera currentCamera;

	/// <summary>Where the current (or last) event hit its object.</summary>
	public static RaycastHit lastHit;

	/// <summary>The UI object under the last touch cast by Raycast, or null.</summary>
	public static GameObject hoveredObject;

	/// <summary>The layers whose objects this camera's events reach.</summary>
	public LayerMask eventReceiverMask = -1;

	/// <summary>How far (in pixels) a finger moves before its touch is a drag, not a click.</summary>
	public float touchDragThreshold = 40f;

	static int touchId = -1;
	static GameObject pressed;
	static GameObject selected;
	static Vector2 pressPosition;
	static bool dragging;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	/// <summary>The UI object that the last touch selected, or null.</summary>
	public static GameObject selectedObject
	{
		get { return selected; }
		set
		{
			if (selected == value) return;
			GameObject deselected = selected;
			selected = value;
			Notify(deselected, "OnSelect", false);
			Notify(selected, "OnSelect", true);
		}
	}

	/// <summary>The camera of the first UI camera that is switched on.</summary>
	public static Camera mainCamera
	{
		get
		{
			list.RemoveAll(c => c == null);
			return list.Count > 0 ? list[0].cachedCamera : null;
		}
	}

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	/// <summary>
	/// Casts the screen point through each UI camera onto its layers' colliders; true when one is
	/// hit, which hoveredObject and lastHit then hold. Of the colliders hit, the one in the panel
	/// drawn in front takes the touch (the highest depth of its nearest UIPanel; an object under no
	/// panel lies behind every panel), then the nearest.
	/// </summary>
	public static bool Raycast(Vector3 inPos)
	{
		hoveredObject = null;
		list.RemoveAll(c => c == null);
		foreach (UICamera uic in list)
		{
			Camera cam = uic.cachedCamera;
			if (cam == null || !cam.enabled)
			{
				continue;
			}
			RaycastHit[] hits = Physics.RaycastAll(cam.ScreenPointToRay(inPos), float.MaxValue, uic.eventReceiverMask);
			if (hits.Length == 0)
			{
				continue;
			}
			RaycastHit front = hits[0];
			foreach (RaycastHit hit in hits)
			{
				int depth = PanelDepth(hit.collider.gameObject), frontDepth = PanelDepth(front.collider.gameObject);
				if (depth > frontDepth || (depth == frontDepth && hit.distance < front.distance))
				{
					front = hit;
				}
			}
			hoveredObject = front.collider.gameObject;
			currentCamera = cam;
			lastHit = front;
			return true;
		}
		return false;
	}

	/// <summary>The depth of the nearest UIPanel at or above go; int.MinValue under none.</summary>
	static int PanelDepth(GameObject go)
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(go);
		return panel != null ? panel.depth : int.MinValue;
	}

	void Update()
	{
		if (list.Count == 0 || list[0] != this)
		{
			return;
		}
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Began && touchId < 0)
			{
				bool hit = Raycast(touch.position);
				selectedObject = hit ? hoveredObject : null;
				if (hit)
				{
					touchId = touch.fingerId;
					pressed = hoveredObject;
					pressPosition = touch.position;
					dragging = false;
					Notify(pressed, "OnPress", true);
				}
			}
			else if (touch.fingerId == touchId && touch.phase == TouchPhase.Moved)
			{
				dragging = dragging || (touch.position - pressPosition).sqrMagnitude > touchDragThreshold * touchDragThreshold;
				if (dragging)
				{
					Raycast(touch.position);
					if (onDrag != null) onDrag(pressed, touch.deltaPosition);
					Notify(pressed, "OnDrag", touch.deltaPosition);
				}
			}
			else if (touch.fingerId == touchId && (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled))
			{
				touchId = -1;
				Notify(pressed, "OnPress", false);
				if (!dragging)
				{
					if (onClick != null) onClick(pressed);
					Notify(pressed, "OnClick", null);
				}
			}
		}
	}

	/// <summary>The first UI camera whose events reach the layer, or null.</summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		list.RemoveAll(c => c == null);
		foreach (UICamera uic in list)
			if ((uic.eventReceiverMask & mask) != 0) return uic;
		return null;
	}

	/// <summary>Sends the event message to an active object.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
