using UnityEngine;

/// <summary>
/// One item card of a storage dialog (barn or silo): the item's icon and amount. A tap hands the
/// item to the dialog's override action when it has one, and otherwise selects the item in the
/// dialog and shows its tooltip.
/// Subclasses show particular kinds of items; the dialog uses the first card prefab whose
/// DoesApply accepts an item.
/// </summary>
public class StorageCard : SVTouchGridCell
{
	public UISprite ItemIcon;
	public UILabel AmountLabel;
	public SVTooltip TooltipPrefab;
	public GameObject TooltipContainer;

	/// <summary>Tooltip offsets, in widget units, added to the prefab's own offset.</summary>
	public float LeftToolTipOffset;
	public float YToolTipOffset;

	public StorageDialog Dialog;

	protected bool _ftueActive;
	protected SVTooltip _tooltip;
	protected float _toolTipInitX;
	protected float _toolTipInitY;

	public ProtoData Item { get; private set; }
	public int Amount { get; private set; }

	public virtual void SetItem(ProtoData itemInfo, int amount, FarmStorageType type)
	{
		Item = itemInfo;
		Amount = amount;

		ProtoInventoryItem inventoryItem = itemInfo as ProtoInventoryItem;
		if (inventoryItem != null && ItemIcon != null)
		{
			UIHelper.SetIcon(inventoryItem.Icon, ItemIcon);
		}
		if (AmountLabel != null)
		{
			AmountLabel.text = amount.ToStringInvariant();
		}
	}

	/// <summary>Whether this card shows the data at index of the dialog's list.</summary>
	public virtual bool DoesApply(int index, object data)
	{
		return data is ProtoInventoryItem;
	}

	/// <summary>While the dialog's tutorial runs, taps select only and no tooltip opens.</summary>
	public void SetFTUEActive(bool active)
	{
		_ftueActive = active;
		if (active)
		{
			HideTooltip();
		}
	}

	public virtual void ShowTooltip()
	{
		HideTooltip();

		if (Item != null && TooltipPrefab != null && TooltipContainer != null && Dialog != null && !_ftueActive)
		{
			string text = Item.GetItemName() + "\n" + Item.GetItemDescription();
			_tooltip = SVTooltip.AddTooltip(TooltipContainer, TooltipPrefab.gameObject, text);
			if (_tooltip != null)
			{
				_tooltip.offset.y += YToolTipOffset;
			}
		}
	}

	public virtual void HideTooltip()
	{
		if (_tooltip != null)
		{
			_tooltip.Destroy();
			_tooltip = null;
		}
	}

	public override void OnClick()
	{
		if (Item == null)
		{
			return;
		}
		if (Dialog != null && Dialog.OverrideAction != null)
		{
			Dialog.OverrideAction(Item.id);
		}
		else
		{
			if (Dialog != null)
			{
				Dialog.Select(Item.id);
			}
			ShowTooltip();
		}
	}

	void OnDestroy()
	{
		HideTooltip();
	}
}
