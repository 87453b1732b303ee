// A small replacement of the NGUI widget library's SpringPanel, written from its callers: moves a
// panel to a place by a spring, frame by frame, keeping its clip rectangle where it was on screen.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	UIPanel mPanel;

	void Update()
	{
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		Transform t = transform;
		Vector3 before = t.localPosition;
		Vector3 after = Vector3.Lerp(before, target, NGUIMath.SpringLerp(strength, Time.deltaTime));
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
		}
		t.localPosition = after;
		if (mPanel != null)
		{
			Vector3 moved = after - before;
			mPanel.clipOffset = new Vector2(mPanel.clipOffset.x - moved.x, mPanel.clipOffset.y - moved.y);
		}
	}

	/// <summary>Starts (or redirects) the spring of go towards the local position pos.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}
