// A small replacement of the NGUI widget library's NGUITools, written from its callers: helpers that
// act on the object tree (add a child or widget, destroy, activate, set the layer, find a parent
// component, find the camera of a layer).
using UnityEngine;

public static class NGUITools
{
	/// <summary>A copy of prefab under parent, at the parent's origin and layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate<GameObject>(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	static GameObject AddChild(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>A new widget on a new child of go, drawn above the widgets already there.</summary>
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		return AddWidget<T>(go, CalculateNextDepth(go));
	}

	public static T AddWidget<T>(GameObject go, int depth) where T : UIWidget
	{
		GameObject child = AddChild(go, typeof(T).Name);
		T widget = child.AddComponent<T>();
		widget.depth = depth;
		return widget;
	}

	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName, int depth)
	{
		UISprite sprite = AddWidget<UISprite>(go, depth);
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
			depth = Mathf.Max(depth, w.depth);
		return depth + 1;
	}

	/// <summary>Destroys obj; an object is first taken from its parent, so the parent's child count drops at once.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static void DestroyChildren(Transform t)
	{
		while (t.childCount > 0) Destroy(t.GetChild(0).gameObject);
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	/// <summary>Puts go and everything under it on the layer.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i) SetLayer(t.GetChild(i).gameObject, layer);
	}

	/// <summary>Tells the widgets under go that their parent changed. A widget here keeps nothing of its
	/// panel (nothing is drawn), so there is nothing for it to look up again.</summary>
	public static void MarkParentAsChanged(GameObject go)
	{
	}

	public static T FindInParents<T>(GameObject go) where T : class
	{
		if (go == null) return null;
		return FindInParents<T>(go.transform);
	}

	/// <summary>The first T on t or above it, active or not.</summary>
	public static T FindInParents<T>(Transform t) where T : class
	{
		for (; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>The camera of the UI camera that serves the layer, else the main camera.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		UICamera uic = UICamera.FindCameraForLayer(layer);
		if (uic != null) return uic.cachedCamera;
		return Camera.main;
	}
}
