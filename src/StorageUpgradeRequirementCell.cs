using UnityEngine;

/// <summary>
/// One requirement of a storage upgrade: the item's icon and how many the player owns out of the
/// number needed.
/// </summary>
public class StorageUpgradeRequirementCell : MonoBehaviour
{
	public UISprite ItemIcon;
	public UILabel CountLabel;
	/// <summary>Shown once the player owns enough of the item.</summary>
	public GameObject CheckMark;

	public void Setup(ProtoInventoryItem item, int required, FarmStorageType type)
	{
		int owned = item != null && InventoryHelper.Currency != null ? InventoryHelper.Currency.GetCount(item.id) : 0;
		if (item != null && ItemIcon != null)
		{
			UIHelper.SetIcon(item.Icon, ItemIcon);
		}
		if (CountLabel != null)
		{
			CountLabel.text = owned.ToStringInvariant() + "/" + required.ToStringInvariant();
		}
		if (CheckMark != null)
		{
			CheckMark.SetActive(owned >= required);
		}
	}
}
