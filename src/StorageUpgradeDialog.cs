using System;
using UnityEngine;

/// <summary>
/// The dialog that shows what the next level of a storage building takes. OpenDialog is raised
/// with the building's type each time one opens.
/// </summary>
public class StorageUpgradeDialog : MonoBehaviour
{
	public static event Action<FarmStorageType> OpenDialog;

	public FarmStorageType StorageType = FarmStorageType.Barn;
	public BarnUpgradeGuide Guide;

	void Start()
	{
		if (Guide != null && FarmStorageManager.Instance != null)
		{
			Guide.Setup(FarmStorageManager.Instance.LevelUpRequirements(StorageType), StorageType);
		}
		if (OpenDialog != null)
		{
			OpenDialog(StorageType);
		}
	}
}
