using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// The dialog that shows what the next level of a storage building takes. OpenDialog is raised
/// with the building's type each time one opens. Its button upgrades the building when the player
/// has what the level takes; otherwise the out-of-resources dialog offers to buy the rest with
/// premium currency and then upgrades. At the top level the button is hidden.
/// </summary>
public class StorageUpgradeDialog : MonoBehaviour
{
	public static event Action<FarmStorageType> OpenDialog;

	public FarmStorageType StorageType = FarmStorageType.Barn;
	public BarnUpgradeGuide Guide;
	public SVButtonCallDelegate UpgradeButton;
	public UILabel CapacityLabel;

	void Start()
	{
		Refresh();
		if (UpgradeButton != null)
		{
			UpgradeButton.OnActivateMethod = OnUpgrade;
		}
		if (OpenDialog != null)
		{
			OpenDialog(StorageType);
		}
	}

	private void Refresh()
	{
		FarmStorageManager storage = FarmStorageManager.Instance;
		if (storage == null)
		{
			return;
		}
		KeyValuePair<string, int>[] requirements = storage.LevelUpRequirements(StorageType);
		if (Guide != null)
		{
			Guide.Setup(requirements, StorageType);
		}
		if (UpgradeButton != null)
		{
			UpgradeButton.gameObject.SetActive(requirements != null);
		}
		if (CapacityLabel != null)
		{
			CapacityLabel.text = storage.GetTotalItemsCount(StorageType).ToStringInvariant() + "/" + storage.CurrentItemLimit(StorageType).ToStringInvariant();
		}
	}

	private void OnUpgrade(SVButtonCallDelegate button)
	{
		FarmStorageManager storage = FarmStorageManager.Instance;
		KeyValuePair<string, int>[] requirements = storage.LevelUpRequirements(StorageType);
		if (requirements == null)
		{
			return;
		}
		if (storage.Upgrade(StorageType))
		{
			Refresh();
			return;
		}
		Dictionary<string, int> missing = InventoryHelper.GetRemainingItems(requirements, InventoryHelper.Currency);
		int price = InventoryHelper.GetRemainingItemsCost(requirements, InventoryHelper.Currency);
		OutOfResourceDialog.Open(ZLoc.T("Dialogs", "Orderboard_OORMany_Title"), ZLoc.T("Dialogs", "Orderboard_OORMany_Description"),
			missing, ZLoc.T("App", "BuyEm"), price.ToStringInvariant(), () =>
			{
				if (storage.BuyAndUpgrade(StorageType))
				{
					Refresh();
				}
				else
				{
					SVEngineNotifications.RaiseNeedMorePremiumCurrency("storage_upgrade", StorageType.ToString(), price);
				}
			});
	}
}
