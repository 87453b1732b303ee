// A small replacement of the NGUI widget library's UITable, written from its callers: lays its
// children out in order, each in a cell as large as its widgets, columns to a row (0: one column).
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;

	void Start()
	{
		Reposition();
	}

	public void Reposition()
	{
		Transform t = transform;
		float x = 0f, y = 0f, rowHeight = 0f;
		int col = 0;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (hideInactive && !child.gameObject.activeSelf) continue;
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(child, child);
			// Place the child so that its bounds' top-left corner is at the cell's top-left corner.
			Vector3 pos = new Vector3(x - b.min.x + padding.x, y - b.max.y - padding.y, child.localPosition.z);
			child.localPosition = pos;
			x += b.size.x + padding.x * 2f;
			rowHeight = Mathf.Max(rowHeight, b.size.y + padding.y * 2f);
			if (columns > 0 && ++col >= columns)
			{
				col = 0;
				x = 0f;
				y -= rowHeight;
				rowHeight = 0f;
			}
			else if (columns <= 0)
			{
				x = 0f;
				y -= rowHeight;
				rowHeight = 0f;
			}
		}
	}
}
