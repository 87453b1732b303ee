using UnityEngine;
using Wellezo.Core.Util;

public class DragPanelOptimizer : MonoBehaviour
{
	public UIScrollView draggablePanel;
	public UIGrid uiGrid;
	
	private long _lastBoundsUpdateTime = -1;
	/// <summary>
	/// Bounds are timed in whole Unix seconds, so the refresh interval really falls between 4 and 5
	/// seconds.
	/// </summary>
	private const int BOUNDS_UPDATE_SECONDS = 5; // have to recalculate bounds periodically in case there are any vertical changes to the draggable panel
	
	private float _scrollAreaTop;
	private float _scrollAreaBottom;
	
	private Vector2 _cellSize = Vector3.zero;
	private Vector3 _cellCenterOffset;
	
	private void CalculateCellAndScrollAreaBounds(Transform cellTransform, bool forceRefresh = false)
	{
		// Assuming the cells are all of the same size, we do some calculations to prepare the following performance friendly method called every frame
		
		Bounds cellRelativeBounds = NGUIMath.CalculateRelativeWidgetBounds(draggablePanel.transform.parent, cellTransform);
		
		Vector4 panelClipRegion = draggablePanel.panel.baseClipRegion;
		
		float clipRegionCenterY = draggablePanel.transform.localPosition.y + panelClipRegion.y;
		
		// Top and bottom of the visible area come from the clip height w around its center, in the
		// panel parent's space.
		_scrollAreaTop = clipRegionCenterY + panelClipRegion.w / 2f;
		_scrollAreaBottom = clipRegionCenterY - panelClipRegion.w / 2f;
		
		// should always update these cell bounds on the first call to this method
		if (forceRefresh || (_cellSize.x < cellRelativeBounds.size.x && _cellSize.y < cellRelativeBounds.size.y))
		{
			_cellSize = cellRelativeBounds.size;
		
			// just store the cell's center offset somewhere
			Vector3 cellTransformRelativePosition = draggablePanel.transform.parent.InverseTransformPoint(cellTransform.position);
			// The offset from pivot to bounds center lets each cell's bounds be rebuilt every
			// frame without measuring widgets.
			_cellCenterOffset = cellRelativeBounds.center - cellTransformRelativePosition;
		}
	}
	
	void Update()
	{
		int childCount = uiGrid.transform.childCount;
		
		if (childCount == 0)
		{
			return;
		}
		
		long currentTime = SVTime.CurrentUnix();
		
		if (_lastBoundsUpdateTime == -1 || currentTime - _lastBoundsUpdateTime >= BOUNDS_UPDATE_SECONDS)
		{
			_lastBoundsUpdateTime = currentTime;
			
			// assuming the cells are all same size, we just have to calculate the widget bounds for the first cell
			Transform firstCellTransform = uiGrid.transform.GetChild(0);
			CalculateCellAndScrollAreaBounds(firstCellTransform);
		}
		
		Transform topTransform = null;
		Transform bottomTransform = null;
		
		for (int i=0; i < childCount; i++)
		{
			Transform cellTransform = uiGrid.transform.GetChild(i);
			
			if (i == 0)
			{
				// Set the starting reference transforms to the first child
				topTransform = cellTransform;
				bottomTransform = cellTransform;
			}
			
			if (cellTransform.localPosition.y > topTransform.localPosition.y)
			{
				topTransform = cellTransform;
			}
			
			if (cellTransform.localPosition.y < bottomTransform.localPosition.y)
			{
				bottomTransform = cellTransform;
			}
			
			// calculate cell min and max bounds
			Vector3 cellRelativePosition = draggablePanel.transform.parent.InverseTransformPoint(cellTransform.position);
			Vector3 cellAdjustedCenter = cellRelativePosition + _cellCenterOffset;
			float cellMaxY = cellAdjustedCenter.y + _cellSize.y / 2f;
			float cellMinY = cellAdjustedCenter.y - _cellSize.y / 2f;
			
			// A cell is deactivated only when it lies fully outside the area; partly visible cells
			// stay active.
			if (cellMinY > _scrollAreaTop || cellMaxY < _scrollAreaBottom)
			{
				// if cell is completely below scroll bounds or above scroll bounds
				cellTransform.gameObject.SetActive(false);
			}
			else
			{
				cellTransform.gameObject.SetActive(true);
			}
		}

		// The topmost and bottommost cells are always kept active, so the panel's scroll extent
		// never shrinks when they are culled.
		topTransform.gameObject.SetActive(true);
		bottomTransform.gameObject.SetActive(true);


	}
}
