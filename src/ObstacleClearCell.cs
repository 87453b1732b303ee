using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// View model of one tool cell of the obstacle clearing window. Its bindable members are resolved by name through ViewModelCacheManager.
/// It offers one clearing part: the tool item it costs (Count held, Cost needed) and the
/// ObstacleClearTool that is dropped on the obstacle.
/// </summary>
public class ObstacleClearCell : ViewModelBase
{
	public ObstacleClearTool _cellModel;

	private ProtoObstacleClearingPart _part;

	public string ToolItem
	{
		get { return _part == null ? string.Empty : _part.costItem; }
	}

	public int Cost
	{
		get { return _part == null ? 0 : _part.costAmount; }
	}

	public int Count
	{
		get { return _part == null ? 0 : InventoryHelper.Currency.GetCount(_part.costItem); }
	}

	public bool HasEnough
	{
		get { return Count >= Cost; }
	}

	public void Setup(ProtoObstacleClearingPart part, HashSet<GameObject> mapObjects, GameObject target, Transform parent)
	{
		_part = part;
		_cellModel.Setup(part.costItem, parent, mapObjects, target);
		Initialize(null);
	}
}
