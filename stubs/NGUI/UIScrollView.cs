// A small replacement of the NGUI widget library's UIScrollView, written from its callers: a panel
// whose contents are scrolled by moving the panel while its clip rectangle stays in place.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted
	}

	public Movement movement = Movement.Horizontal;

	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	/// <summary>Scrolls by relative (in the panel's parent space); the clip rectangle stays in place.</summary>
	public void MoveRelative(Vector3 relative)
	{
		UIPanel p = panel;
		transform.localPosition = transform.localPosition + relative;
		if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
	}

	/// <summary>Scrolls back to the start: the contents' left and top edges meet the clip rectangle's.</summary>
	public void ResetPosition()
	{
		UIPanel p = panel;
		if (p == null) return;
		Transform t = transform;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, t);
		Vector4 clip = p.finalClipRegion;
		float dx = canMoveHorizontally ? clip.x - (b.min.x + clip.z * 0.5f) : 0f;
		float dy = canMoveVertically ? clip.y - (b.max.y - clip.w * 0.5f) : 0f;
		t.localPosition = t.localPosition + new Vector3(dx, dy, 0f);
		p.clipOffset = new Vector2(p.clipOffset.x - dx, p.clipOffset.y - dy);
	}
}
