// A small replacement of the NGUI widget library's UIPanel, written from its callers: the holder of a
// group of widgets, with its depth among panels and the rectangle it clips its contents to.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public int depth;

	/// <summary>The clip rectangle: centre (x, y) and size (z, w), in the panel's local space.</summary>
	public Vector4 baseClipRegion;

	/// <summary>How far the clip rectangle is moved from baseClipRegion (scroll views move it).</summary>
	public Vector2 clipOffset;

	public Transform cachedTransform { get { return transform; } }
	public GameObject cachedGameObject { get { return gameObject; } }

	/// <summary>The clip rectangle with the offset applied.</summary>
	public Vector4 finalClipRegion
	{
		get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); }
	}

	/// <summary>Corners of the clip rectangle in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector4 cr = finalClipRegion;
			float x0 = cr.x - 0.5f * cr.z, y0 = cr.y - 0.5f * cr.w;
			float x1 = x0 + cr.z, y1 = y0 + cr.w;
			Transform t = cachedTransform;
			return new Vector3[]
			{
				t.TransformPoint(new Vector3(x0, y0)),
				t.TransformPoint(new Vector3(x0, y1)),
				t.TransformPoint(new Vector3(x1, y1)),
				t.TransformPoint(new Vector3(x1, y0))
			};
		}
	}
}
