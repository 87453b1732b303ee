using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drag tool of a clearing part: dropped on the obstacle it offers the part's cost item, and the
/// drag stops once the obstacle takes it. The obstacle checks and takes the payment.
/// </summary>
public class ObstacleClearTool : CropToolBase
{
	private string _itemId;

	public void Setup(string itemId, Transform parent, HashSet<GameObject> mapObjects, GameObject targetObject)
	{
		_itemId = itemId;
		ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
		if (item != null)
		{
			UIHelper.SetIcon(item.icon, ModelSprite);
		}
		_Setup(parent, mapObjects, targetObject, false);
	}

	protected override void OnEntityInteraction(IToolInteractDelegate interactDelegate, GameObject targetObject)
	{
		if (interactDelegate.OnInteract(_itemId))
		{
			shouldInterruptDrag = true;
		}
	}
}
