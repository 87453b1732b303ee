using UnityEngine;

/// <summary>
/// Keeps a UI element over a world object: each frame it is placed where Target shows on the
/// screen, moved by UIOffsetX/UIOffsetY, and scaled from MaxScale (camera near) to MinScale
/// (camera far) by the board camera's zoom.
/// </summary>
public class SVUIFollowTarget : MonoBehaviour
{
	public Transform Target;

	public float UIOffsetX;

	public float UIOffsetY;

	public float MinScale = 1f;

	public float MaxScale = 1f;

	/// <summary>Where a world point shows on the UI: its place in the UI camera's space, at depth 0.</summary>
	public static Vector3 WorldToUITransform(Vector3 worldPosition)
	{
		Camera worldCamera = Camera.main;
		Camera uiCamera = UICamera.mainCamera;
		if (worldCamera == null || uiCamera == null)
		{
			return worldPosition;
		}
		Vector3 screen = worldCamera.WorldToScreenPoint(worldPosition);
		screen.z = uiCamera.nearClipPlane;
		Vector3 ui = uiCamera.ScreenToWorldPoint(screen);
		ui.z = 0f;
		return ui;
	}

	private void LateUpdate()
	{
		if (Target == null)
		{
			return;
		}
		Vector3 pos = WorldToUITransform(Target.position);
		transform.position = new Vector3(pos.x + UIOffsetX, pos.y + UIOffsetY, transform.position.z);
		SVRtsCameraController rts = SVRtsCameraController.Instance;
		if (rts != null && rts.MaxDistance > rts.MinDistance)
		{
			float zoom = Mathf.InverseLerp(rts.MinDistance, rts.MaxDistance, rts.GetPerspectiveDistance());
			float scale = Mathf.Lerp(MaxScale, MinScale, zoom);
			transform.localScale = new Vector3(scale, scale, 1f);
		}
	}
}
