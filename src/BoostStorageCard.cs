/*
 * Storage card for boost items. SetItem resolves the item's boost config, and that config then
 * drives the type icon, the rarity marker and the tooltip content. DoesApply admits only inventory
 * items that have a boost config.
 */
using UnityEngine;

public class BoostStorageCard : StorageCard
{
	public UISprite TypeIcon;
	public GameObject[] Rarities;

	public BoostConfig config;

	public override void SetItem(ProtoData itemInfo, int amount, FarmStorageType type)
	{
		config = DynamicBoostManager.Instance.GetConfigFromItem(itemInfo.id);

		if(config != null)
		{
			UIHelper.SetIcon(config.Data.icon, TypeIcon);
			if(Rarities != null)
			{
				for(int i = 0; i < Rarities.Length; i++)
				{
					// Only the object whose position equals the rarity value stays active; for
					// example, rarity 2 shows Rarities[2].
					Rarities[i].SetActive(i == (int)config.Data.rarity);
				}
			}
		}

		// When no config is found, the icon and rarity objects keep their previous state and
		// config is null.
		base.SetItem(itemInfo, amount, type);
	}

	public override void ShowTooltip()
	{
		HideTooltip();

		if (Item != null && TooltipPrefab != null && TooltipContainer != null && Dialog != null && !_ftueActive)
		{
			// The tooltip receives the boost config as its data, not the item.
			_tooltip = ViewModelTooltip.AddTooltip(TooltipContainer,
				TooltipPrefab.gameObject,
				null,
				config);

			// The first tooltip's offsets are cached as the baseline, and a stored value of zero
			// counts as not yet recorded.
			if (_toolTipInitX == 0)
				_toolTipInitX = _tooltip.offset.x;
			if (_toolTipInitY == 0)
				_toolTipInitY = _tooltip.offset.y;

			//first item in inventory
			if (this.transform.localPosition.x == 0)
				_tooltip.offset.x = _toolTipInitX + LeftToolTipOffset / ItemIcon.width;

			_tooltip.offset.y = _toolTipInitY + YToolTipOffset;
		}
	}

	public override bool DoesApply(int index, object data)
	{
		if(!(data is ProtoInventoryItem))
			return false;

		var boostConfig = DynamicBoostManager.Instance.GetConfigFromItem((data as ProtoInventoryItem).id);

		if(boostConfig == null)
			return false;

		return true;
	}
}
