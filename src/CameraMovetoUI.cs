/*
 * Pins a UI element to the screen position of a world target and then keeps it inside the screen
 * margins. After clamping, it pans the game camera by the ground offset that the clamp introduced.
 * Setting Target finds the UI camera, reparents the element under it and runs UpdatePosition once.
 */
using UnityEngine;

public class CameraMovetoUI : MonoBehaviour
{
	private Transform _target;

	/// <summary>
	/// Static, so all instances share it, and every Target assignment reassigns it.
	/// </summary>
	private static Camera _UICamera;

	private SVRtsCameraController _gameCamera;

	private Vector3 _position;

	private Transform _transform;

	private const int UI_SCREEN_WIDTH = 1280;

	private const int UI_SCREEN_HEIGHT = 768;

	private void UpdatePosition()
	{
		if (_gameCamera == null)
		{
			_gameCamera = Camera.main.GetComponent<SVRtsCameraController>();
		}
		// Maps the target through the main camera to screen space, then through the UI camera back
		// to UI world space.
		Vector3 position = Camera.main.WorldToScreenPoint(Target.position);
		position = _UICamera.ScreenToWorldPoint(position);
		position.z = 0f;
		// Keeps the element's own depth, since the repositioning below would otherwise change its
		// z.
		float z = _transform.position.z;
		_transform.localPosition = _transform.parent.InverseTransformPoint(position);
		_transform.position = new Vector3(_transform.position.x, _transform.position.y, z);
		Vector3 screenPos = _UICamera.WorldToScreenPoint(base.transform.position);
		// Ground point under the element before clamping, compared after the clamp to find how far
		// the camera must move.
		Vector3 vector = SVTouchManager.GroundPositionFromScreen(screenPos);
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(_UICamera.transform, _transform);
		float screenRatio = GetScreenRatio();
		Vector2 vMin = new Vector2(bounds.min.x, bounds.min.y);
		Vector2 vMax = new Vector2(bounds.max.x, bounds.max.y);
		// Half-extents in UI units, e.g. a 2048x1536 screen with activeHeight 768 gives ratio 0.5,
		// so half width is 512 and half height is 384.
		float halfWidth = (float)Screen.width * screenRatio / 2f;
		float halfHeight = (float)Screen.height * screenRatio / 2f;
		int margin = 50;
		// An extra 150 units are kept clear at the bottom while FTUE is active, on top of the
		// 50-unit margin on every side.
		int bottomMargin = FTUEManager.IsFTUEActive() ? 150 : 0;
		Vector2 minRect = new Vector2((0f - halfWidth) + margin, (0f - halfHeight) + margin + bottomMargin);
		Vector2 maxRect = new Vector2(halfWidth - margin, halfHeight - margin);
		Vector3 vector2 = NGUIMath.ConstrainRect(vMin, vMax, minRect, maxRect);
		vector2.z = 0f;
		_transform.localPosition += vector2;
		Vector3 screenPos2 = _UICamera.WorldToScreenPoint(base.transform.position);
		Vector3 vector3 = SVTouchManager.GroundPositionFromScreen(screenPos2);
		// A zero difference means no clamping happened, so the camera stays still.
		Vector3 vector4 = vector - vector3;
		if (vector4 != Vector3.zero)
		{
			SVRtsCameraController.ManualMove(vector4, 1f);
		}
	}

	public float GetScreenRatio()
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(base.gameObject);
		// Ratio of UI root units to screen pixels, used to size the clamp rectangle.
		return (float)root.activeHeight / (float)Screen.height;
	}

	public Transform Target
	{
		get
		{
			return _target;
		}
		set
		{
			_UICamera = NGUITools.FindCameraForLayer(base.gameObject.layer);
			_gameCamera = Camera.main.GetComponent<SVRtsCameraController>();
			_transform = base.transform;
			_transform.parent = _UICamera.transform;
			_target = value;
			UpdatePosition();
		}
	}
}
