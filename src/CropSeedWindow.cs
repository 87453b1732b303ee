using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// View model of the window of seeds or crops shown beside a plot. CropWindowDestroyed tells the
/// tools dragged from it that it is gone.
/// Each time it opens it builds its cells for the plot that SeedDragController opened it for:
/// from CellTemplate, one CropSeedCell a crop of the content database (by unlock level), or one
/// CropHarvestCell when the template is a harvest cell. Their tools may be dropped on any plot.
/// </summary>
public class CropSeedWindow : ViewModelBase
{
	public static event Action CropWindowDestroyed;

	public GameObject CellTemplate;

	public UIGrid Grid;

	private readonly List<GameObject> _cells = new List<GameObject>();

	public bool IsHarvestWindow
	{
		get { return CellTemplate != null && CellTemplate.GetComponent<CropHarvestCell>() != null; }
	}

	public void Close()
	{
		SeedDragController.Instance.EndInteractionMode();
	}

	private void OnEnable()
	{
		BuildCells();
	}

	private void BuildCells()
	{
		foreach (GameObject cell in _cells)
		{
			NGUITools.Destroy(cell);
		}
		_cells.Clear();
		if (CellTemplate == null || SeedDragController.Instance == null)
		{
			return;
		}
		GameObject target = SeedDragController.Instance.CurrentTarget;
		HashSet<GameObject> plots = SVEntitiesManager.GetWorldEntitiesByGroupName(SeedDragController.CROP_GROUP);
		GameObject parent = Grid != null ? Grid.gameObject : gameObject;
		if (IsHarvestWindow)
		{
			AddCell(parent).GetComponent<CropHarvestCell>().Setup(target, plots, transform);
		}
		else
		{
			List<ProtoCrop> crops = new List<ProtoCrop>(SVProtoDatabase.GetDataByType<ProtoCrop>().Values);
			crops.Sort((a, b) => a.levelUnlock != b.levelUnlock ? a.levelUnlock - b.levelUnlock : string.CompareOrdinal(a.id, b.id));
			foreach (ProtoCrop crop in crops)
			{
				CropSeedCell cell = AddCell(parent).GetComponent<CropSeedCell>();
				// The dragged seed floats beside the window, so closing the window leaves it be.
				cell.Setup(crop, plots, target, transform, false);
			}
		}
		if (Grid != null)
		{
			Grid.Reposition();
		}
		Initialize(null);
	}

	private GameObject AddCell(GameObject parent)
	{
		GameObject cell = NGUITools.AddChild(parent, CellTemplate);
		cell.SetActive(true);
		_cells.Add(cell);
		return cell;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (CropWindowDestroyed != null)
		{
			CropWindowDestroyed();
		}
	}
}
