// A small replacement of the NGUI widget library's UICamera, written from its callers: the event
// system of the UI. Each UICamera sits on a camera; the static side holds what the views read (the
// main UI camera, the camera and hit of the current event, the one click and drag handler).
// Nothing is rendered or ray-cast, so the host (or a test) reports a tap or drag on an object with
// Click/Drag, and the messages go out as NGUI sends them: OnPress(true), OnPress(false), OnClick.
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

	/// <summary>The layers whose objects this camera's events reach.</summary>
	public LayerMask eventReceiverMask = -1;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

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

	/// <summary>
	/// A tap on go: pressed, released and clicked. Returns false when go cannot be hit (inactive,
	/// its collider off, or a switched-off UIButton), as a ray would then pass it by.
	/// </summary>
	public static bool Click(GameObject go)
	{
		if (!BeginEvent(go)) return false;
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		if (onClick != null) onClick(go);
		Notify(go, "OnClick", null);
		return true;
	}

	static bool BeginEvent(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return false;
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && !button.isEnabled) return false;
		UICamera uic = FindCameraForLayer(go.layer);
		currentCamera = uic != null ? uic.cachedCamera : mainCamera;
		RaycastHit hit = new RaycastHit();
		hit.point = go.transform.position;
		lastHit = hit;
		return true;
	}
}
