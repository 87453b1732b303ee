using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// View model of a crop harvest cell: it holds the harvest tool, which may be dropped on any grown
/// plot; CropName names what the plot it was opened for has grown.
/// </summary>
public class CropHarvestCell : ViewModelBase
{
	public CropHarvestTool _cellModel;

	private GameObject _target;

	public string CropName
	{
		get
		{
			GenericCropStage stage = _target == null ? null : _target.GetComponent<GenericCropStage>();
			ProtoCrop crop = stage == null ? null : SVProtoDatabase.GetDataByTypeAndId<ProtoCrop>(stage.GetCropId());
			return crop == null ? string.Empty : crop.GetItemName();
		}
	}

	public void Setup(GameObject target, HashSet<GameObject> mapObjects, Transform parent)
	{
		_target = target;
		_cellModel.Setup(parent, mapObjects, target);
		Initialize(null);
	}
}
