/*
 * Picks which group of a storage toaster to show from the player's silo progress. Below the unlock
 * level a teaser names that level; at or above it without a placed silo, a build button opens the
 * market; with one placed, the meter shows the silo's item count and, when full, an upgrade button
 * opens the silo dialog.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

public class SiloToaster : StorageToaster
{
	public GameObject MeterGroup;

	public GameObject UpgradeGroup;

	public GameObject TeaserGroup;

	public GameObject BuildGroup;

	public SVButtonCallDelegate UpgradeButton;

	public SVButtonCallDelegate BuildButton;

	public UILabel TeaserLabel;

	protected override void Start()
	{
		MeterGroup.SetActive(value: false);
		if (SVLevelManager.Instance.Level >= SiloManager.SiloUnlockLevel())
		{
			if (SiloManager.Instance.isSiloPlaced())
			{
				MeterGroup.SetActive(value: true);
				_locKey = "Silo_ToasterTotal";
				if (!SiloManager.Instance.isSiloBuilt())
				{
					// A placed but unbuilt silo shows zero.
					_startValue = (_targetValue = 0);
				}
				else
				{
					// Counts come from storage only when no start or target value was set
					// beforehand.
					if (_startValue == 0 && _targetValue == 0)
					{
						_startValue = (_targetValue = FarmStorageManager.Instance.GetTotalItemsCount(FarmStorageType.Silo));
					}
					// At or above the limit, for example 500 of 500, the upgrade button appears;
					// each button clears its own handler after one use.
					if (_targetValue >= FarmStorageManager.Instance.CurrentItemLimit(FarmStorageType.Silo) && null != UpgradeGroup)
					{
						UpgradeGroup.SetActive(value: true);
						UpgradeButton.OnActivateMethod = delegate
						{
							SVUIManager.Instance.OpenDialogByName("Silo-New");
							SVGameNotifications.RaiseOpenStorageUI(FarmStorageType.Silo);
							UpgradeButton.OnActivateMethod = null;
							UpgradeGroup.SetActive(value: false);
						};
					}
				}
				// The base start runs only when the meter is shown.
				base.Start();
			}
			else
			{
				BuildGroup.SetActive(value: true);
				BuildButton.OnActivateMethod = delegate
				{
					// In visit mode the build button opens nothing but still clears its handler.
					if (!SVGameManager.VisitMode)
					{
						Market.OpenDialog("Silo_01");
					}
					BuildButton.OnActivateMethod = null;
				};
			}
		}
		else
		{
			TeaserGroup.SetActive(value: true);
			TeaserLabel.text = ZLoc.T2("Dialogs", "Silo_Toaster_Teaser", new object[]
			{
				"level", SiloManager.SiloUnlockLevel()
			});
		}
	}

	protected override int GetLimit()
	{
		if (null != FarmStorageManager.Instance)
		{
			return FarmStorageManager.Instance.CurrentItemLimit(FarmStorageType.Silo);
		}
		return 0;
	}

	public override void Setup(int start, int end)
	{
		base.Setup(start, end);
	}
}
