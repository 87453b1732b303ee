using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// View model of the window that offers the tools to clear an obstacle. Its bindable members are resolved by name through ViewModelCacheManager.
/// Each time it opens it builds, from CellTemplate, one ObstacleClearCell a clearing part of the
/// obstacle that ObstacleDragController opened it for; their tools are dropped on that obstacle.
/// </summary>
public class ObstacleClearWindow : ViewModelBase
{
	public GameObject CellTemplate;

	public UIGrid Grid;

	private readonly List<GameObject> _cells = new List<GameObject>();

	public GameObject Target
	{
		get { return ObstacleDragController.Instance == null ? null : ObstacleDragController.Instance.CurrentTarget; }
	}

	public ProtoObstacleClearingPart[] ClearingParts
	{
		get
		{
			ProtoObstacles obstacle = ObstacleDragController.Instance == null ? null : ObstacleDragController.Instance.CurrentObstacle as ProtoObstacles;
			return obstacle == null || obstacle.clearingParts == null ? new ProtoObstacleClearingPart[0] : obstacle.clearingParts;
		}
	}

	public HashSet<GameObject> MapObjects
	{
		get { return new HashSet<GameObject> { Target }; }
	}

	public void Close()
	{
		ObstacleDragController.Instance.EndInteractionMode();
	}

	private void OnEnable()
	{
		foreach (GameObject cell in _cells)
		{
			NGUITools.Destroy(cell);
		}
		_cells.Clear();
		if (CellTemplate == null || Target == null)
		{
			return;
		}
		foreach (ProtoObstacleClearingPart part in ClearingParts)
		{
			GameObject cell = NGUITools.AddChild(Grid != null ? Grid.gameObject : gameObject, CellTemplate);
			cell.SetActive(true);
			_cells.Add(cell);
			// The dragged tool floats beside the window, so closing the window leaves it be.
			cell.GetComponent<ObstacleClearCell>().Setup(part, MapObjects, Target, transform);
		}
		if (Grid != null)
		{
			Grid.Reposition();
		}
		Initialize(null);
	}
}
