using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// View model of the window that picks a feed for a critter habitat. Each time it opens it builds,
/// from CellTemplate, one CritterHabitatFeedCell a feed of the habitat that
/// CritterHabitatDragController opened it for; the cell's CritterHabitatFeedTool is dropped on
/// that habitat.
/// </summary>
public class CritterHabitatFeedWindow : ViewModelBase
{
	public GameObject CellTemplate;

	public UIGrid Grid;

	private readonly List<GameObject> _cells = new List<GameObject>();

	public int FeedCount
	{
		get { return _cells.Count; }
	}

	public void Close()
	{
		CritterHabitatDragController.Instance.EndInteractionMode();
	}

	private void OnEnable()
	{
		foreach (GameObject cell in _cells)
		{
			NGUITools.Destroy(cell);
		}
		_cells.Clear();
		GameObject target = CritterHabitatDragController.Instance == null ? null : CritterHabitatDragController.Instance.CurrentTarget;
		CritterHabitat habitat = target == null ? null : target.GetComponent<CritterHabitat>();
		if (CellTemplate == null || habitat == null || habitat.Data == null || habitat.Data.feeds == null)
		{
			return;
		}
		List<string> feeds = new List<string>(habitat.Data.feeds.Keys);
		feeds.Sort(string.CompareOrdinal);
		foreach (string feedId in feeds)
		{
			GameObject cell = NGUITools.AddChild(Grid != null ? Grid.gameObject : gameObject, CellTemplate);
			cell.SetActive(true);
			_cells.Add(cell);
			CritterHabitatFeedCell feedCell = cell.GetComponent<CritterHabitatFeedCell>();
			feedCell.Initialize(this, feedId);
			// The dragged feed floats beside the window, so closing the window leaves it be.
			cell.GetComponentInChildren<CritterHabitatFeedTool>().Setup(feedId, feedCell, transform, target, false);
		}
		if (Grid != null)
		{
			Grid.Reposition();
		}
		Initialize(null);
	}
}
