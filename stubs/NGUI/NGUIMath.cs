// A small replacement of the NGUI widget library's NGUIMath, written from its callers: the bounds of
// the widgets under an object, the offset that keeps a rectangle inside an area, and the spring
// step that the scroll and spring helpers move by.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>
	/// The bounds of every active widget under content (content included), in relativeTo's local
	/// space. With no widget, an empty bounds at content's place.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			Transform wt = w.cachedTransform;
			foreach (Vector3 corner in w.localCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(wt.TransformPoint(corner));
				if (!any) { min = max = p; any = true; }
				else { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
			}
		}
		if (!any) return new Bounds(relativeTo.InverseTransformPoint(content.position), Vector3.zero);
		return new Bounds((min + max) * 0.5f, max - min);
	}

	/// <summary>
	/// The offset that moves the rectangle (minRect, maxRect) inside the area (minArea, maxArea);
	/// a rectangle larger than the area may stick out of it by the difference on either side.
	/// </summary>
	public static Vector3 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		Vector2 offset = Vector2.zero;
		float contentX = maxRect.x - minRect.x;
		float contentY = maxRect.y - minRect.y;
		float areaX = maxArea.x - minArea.x;
		float areaY = maxArea.y - minArea.y;

		if (contentX > areaX)
		{
			float diff = contentX - areaX;
			minArea.x -= diff;
			maxArea.x += diff;
		}
		if (contentY > areaY)
		{
			float diff = contentY - areaY;
			minArea.y -= diff;
			maxArea.y += diff;
		}

		if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
		if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
		if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
		if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
		return new Vector3(offset.x, offset.y, 0f);
	}

	/// <summary>How far along (0..1) a spring of the given strength moves in deltaTime.</summary>
	public static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		deltaTime = 0.001f * strength;
		float cumulative = 0f;
		for (int i = 0; i < ms; ++i) cumulative = Mathf.Lerp(cumulative, 1f, deltaTime);
		return cumulative;
	}
}
