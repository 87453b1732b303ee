/*
 * A grid cell that shows one inventory item's icon, an unlock label while the player is below the
 * item's unlock level, and a name-and-description tooltip on release.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

public class SiloHelpDialogCard : SVTouchGridCell
{
	public GameObject IconContainer;

	public UILabel UnlockLabel;

	public GameObject TooltipContainer;

	public GameObject TooltipPrefab;

	private ProtoInventoryItem _item;

	private SVTooltip _tooltip;

	public void Setup(ProtoInventoryItem item)
	{
		_item = item;
		// The container's first child is hidden and a new sprite at the highest possible depth
		// carries the item icon.
		IconContainer.transform.GetChild(0).gameObject.SetActive(value: false);
		UISprite sprite = NGUITools.AddWidget<UISprite>(IconContainer, 2147483647);
		UIHelper.SetIcon(item.Icon, sprite, true);
		// For example, an item unlocking at level 12 viewed at level 10 shows the label with 12;
		// at level 12 or above the label is hidden.
		if (item.levelUnlock > SVLevelManager.Instance.Level)
		{
			UnlockLabel.gameObject.SetActive(value: true);
			UnlockLabel.text = ZLoc.T2("Dialogs", "Silo_Help_Card_Unlock", new object[]
			{
				"level", item.levelUnlock
			});
		}
		else
		{
			UnlockLabel.gameObject.SetActive(value: false);
		}
	}

	public void ShowTooltip()
	{
		if (_item != null && TooltipPrefab != null && TooltipContainer != null)
		{
			string text = ProtoExtensions.GetItemName(_item) + "\n" + ProtoExtensions.GetItemDescription(_item);
			_tooltip = SVTooltip.AddTooltip(TooltipContainer, TooltipPrefab.gameObject, text);
		}
	}

	public void HideTooltip()
	{
		if (_tooltip != null)
		{
			_tooltip.Hide();
		}
	}

	private void OnDestroy()
	{
		if (_tooltip != null)
		{
			_tooltip.Destroy();
		}
	}

	/// <summary>
	/// The tooltip appears on release rather than on press; held and click are overridden to do
	/// nothing.
	/// </summary>
	public override void OnPress(bool press)
	{
		if (!press)
		{
			ShowTooltip();
		}
	}

	public override void OnHeld()
	{
	}

	public override void OnClick()
	{
	}
}
