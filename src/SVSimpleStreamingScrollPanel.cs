using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling list of cells: one copy of CellPrefab an item, laid out by Grid inside DragPanel.
/// With an ISVSimpleStreamingScrollPanel on the same object, it fetches all items from it when
/// it starts and has it fill each cell.
/// </summary>
public class SVSimpleStreamingScrollPanel : MonoBehaviour
{
	public UIScrollView DragPanel;

	public UIGrid Grid;

	public GameObject CellPrefab;

	/// <summary>The area whose drags scroll the list; cells forward their touches to it.</summary>
	public GameObject ScrollableHitZone;

	private readonly List<GameObject> _cells = new List<GameObject>();

	private void Start()
	{
		ISVSimpleStreamingScrollPanel source = GetComponent(typeof(ISVSimpleStreamingScrollPanel)) as ISVSimpleStreamingScrollPanel;
		if (source != null)
		{
			source.PerformFetch(delegate(List<object> items)
			{
				if (this != null)
				{
					AddCells(items, source.PopulateCell);
				}
			});
		}
	}

	/// <summary>Adds one cell an item after the present ones, filled by populate.</summary>
	public void AddCells(List<object> items, Action<GameObject, object> populate)
	{
		if (items == null || Grid == null || CellPrefab == null)
		{
			return;
		}
		foreach (object item in items)
		{
			GameObject cell = NGUITools.AddChild(Grid.gameObject, CellPrefab);
			_cells.Add(cell);
			if (populate != null)
			{
				populate(cell, item);
			}
		}
		Grid.Reposition();
	}

	public int CellCount
	{
		get { return _cells.Count; }
	}

	/// <summary>Removes every cell; with resetPosition the list scrolls back to its start.</summary>
	public void Clear(bool resetPosition = true)
	{
		foreach (GameObject cell in _cells)
		{
			if (cell != null)
			{
				NGUITools.Destroy(cell);
			}
		}
		_cells.Clear();
		if (resetPosition && DragPanel != null)
		{
			DragPanel.ResetPosition();
		}
	}

	/// <summary>Whether the last cell is inside the clip rectangle.</summary>
	public bool IsLastCellVisible()
	{
		return _cells.Count > 0 && GetVisibleCells().Contains(_cells[_cells.Count - 1]);
	}

	/// <summary>The cells whose place lies inside the scroll view's clip rectangle.</summary>
	public List<GameObject> GetVisibleCells()
	{
		List<GameObject> visible = new List<GameObject>();
		UIPanel panel = DragPanel != null ? DragPanel.panel : null;
		foreach (GameObject cell in _cells)
		{
			if (cell == null)
			{
				continue;
			}
			if (panel == null)
			{
				visible.Add(cell);
				continue;
			}
			Vector4 clip = panel.finalClipRegion;
			Vector3 p = panel.cachedTransform.InverseTransformPoint(cell.transform.position);
			if (Mathf.Abs(p.x - clip.x) <= clip.z * 0.5f && Mathf.Abs(p.y - clip.y) <= clip.w * 0.5f)
			{
				visible.Add(cell);
			}
		}
		return visible;
	}
}
