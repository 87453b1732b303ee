using UnityEngine;

/// <summary>
/// A scroll panel that comes to rest with one item of its grid centred: SnapNow springs the
/// panel (Panel) to the item nearest its centre (where the panel is heading), along the rows
/// (Horizontal) or the columns, the other way keeping its course; setting SelectedItem springs to
/// that item. A snap to another item than the last is announced with
/// SVEngineNotifications.PanelSnapped. With TargetClampingEnabled the panel never scrolls past
/// the ends of its content.
/// </summary>
public class SVSnappedPanel : MonoBehaviour
{
	public GameObject Panel;

	public GameObject Grid;

	public bool Horizontal = true;

	public bool TargetClampingEnabled = true;

	public float Strength = 8f;

	private Transform _selected;

	public Transform SelectedItem
	{
		get { return _selected; }
		set { SnapTo(value); }
	}

	public void SnapNow()
	{
		SnapTo(Nearest());
	}

	private Vector3 ClipCenter(UIPanel panel)
	{
		Vector4 clip = panel.finalClipRegion;
		return new Vector3(clip.x, clip.y, 0f);
	}

	/// <summary>How far the panel has yet to go: to its spring's target while that runs.</summary>
	private Vector3 StillToGo(Transform t)
	{
		SpringPanel spring = Panel.GetComponent<SpringPanel>();
		return spring != null && spring.enabled ? spring.target - t.localPosition : Vector3.zero;
	}

	private Transform Nearest()
	{
		UIPanel panel = Panel != null ? Panel.GetComponent<UIPanel>() : null;
		if (panel == null || Grid == null)
		{
			return null;
		}
		Vector3 center = ClipCenter(panel) - StillToGo(panel.cachedTransform);
		Transform best = null;
		float bestDistance = float.MaxValue;
		foreach (Transform item in Grid.transform)
		{
			if (!item.gameObject.activeSelf)
			{
				continue;
			}
			Vector3 p = panel.cachedTransform.InverseTransformPoint(item.position);
			float d = new Vector2(p.x - center.x, p.y - center.y).sqrMagnitude;
			if (d < bestDistance)
			{
				bestDistance = d;
				best = item;
			}
		}
		return best;
	}

	private void SnapTo(Transform item)
	{
		UIPanel panel = Panel != null ? Panel.GetComponent<UIPanel>() : null;
		if (item == null || panel == null)
		{
			return;
		}
		Transform t = panel.cachedTransform;
		Vector3 offset = t.InverseTransformPoint(item.position) - ClipCenter(panel);
		Vector3 course = StillToGo(t);
		if (Horizontal)
		{
			offset.y = -course.y;
		}
		else
		{
			offset.x = -course.x;
		}
		offset.z = 0f;
		if (TargetClampingEnabled && Grid != null)
		{
			Bounds content = NGUIMath.CalculateRelativeWidgetBounds(t, Grid.transform);
			Vector4 clip = panel.finalClipRegion;
			Vector2 half = new Vector2(clip.z * 0.5f, clip.w * 0.5f);
			Vector2 min = new Vector2(clip.x + offset.x - half.x, clip.y + offset.y - half.y);
			Vector2 max = new Vector2(clip.x + offset.x + half.x, clip.y + offset.y + half.y);
			Vector3 keepInside = NGUIMath.ConstrainRect(min, max, content.min, content.max);
			offset += keepInside;
		}
		bool changed = _selected != item;
		_selected = item;
		SpringPanel.Begin(Panel, t.localPosition - offset, Strength);
		if (changed)
		{
			SVEngineNotifications.RaisePanelSnapped(Panel, item.gameObject);
		}
	}
}
