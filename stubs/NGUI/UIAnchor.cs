// A small replacement of the NGUI widget library's UIAnchor, written from its callers: keeps its object
// at one side (or corner, or the centre) of the screen, as seen by the UI camera of its layer.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center
	}

	public Camera uiCamera;
	public Side side = Side.Center;

	void Update()
	{
		if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		if (uiCamera == null) return;
		float x = 0.5f, y = 0.5f;
		if (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) x = 0f;
		else if (side == Side.BottomRight || side == Side.Right || side == Side.TopRight) x = 1f;
		if (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) y = 0f;
		else if (side == Side.TopLeft || side == Side.Top || side == Side.TopRight) y = 1f;
		Transform t = transform;
		Vector3 p = uiCamera.ViewportToWorldPoint(new Vector3(x, y, 0f));
		t.position = new Vector3(p.x, p.y, t.position.z);
	}
}
