/*
 * Grants the starting speed seeds when this dialog is destroyed, at most once. IsEligible requires
 * gifting to be unlocked and the speedSeedFTUE flag to still be 0, and the grant sets that flag to
 * 1.
 */
using UnityEngine;

public class SpeedSeedIntroDialog : MonoBehaviour
{
	private const string kFirstTimeSpeedSeed = "speedSeedFTUE";

	public Vector3 dooberSpawnPoint;

	private void OnDestroy()
	{
		if (IsEligible())
		{
			SVUIManager.Instance.SprayDoobersForResource(
				"speedseed", NumStartingSpeedSeeds, 1,
				dooberSpawnPoint, 0, 0, false, false, null);
			
			InventoryHelper.SetFlag(kFirstTimeSpeedSeed, 1);
		}
	}

	public static bool IsEligible()
	{
		return FacebookGiftingManager.IsUnlocked &&
			(InventoryHelper.GetFlag(kFirstTimeSpeedSeed) == 0);
	}

	static int NumStartingSpeedSeeds
	{
		get {
			// The grant size comes from the GiftingInitialSpeedSeedGrant setting, truncated to an
			// int.
			return (int)SVProtoDatabase.GetSetting("GiftingInitialSpeedSeedGrant");
		}
	}
}
