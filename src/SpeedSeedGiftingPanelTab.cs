/*
 * Spawns the speed-seed gifting tab content. The unlocked prefab, or its 3x variant while the
 * SendGiftsPanel3X experiment is active, is used once the level gate is met and either Facebook is
 * authenticated or the graph service is available. Otherwise the locked prefab is spawned and set
 * up.
 */
using UnityEngine;

public class SpeedSeedGiftingPanelTab : GiftingPanelTab
{
	public GameObject TargetUnlockedPrefab3x;

	protected override void SpawnContent()
	{
		SVLevelManager levelManager = SVLevelManager.Instance;
		if((levelManager != null && levelManager.Level >= FacebookGiftingManager.LevelGate) &&
		   (SocialManager.IsFacebookAuthenticated || GraphManager.CheckGraphServiceAvailable() == true))
		{
			isLocked = false;

			if(SendGiftsPanel3X.experimentIsActive) {
				target = NGUITools.AddChild(targetPrefabParent, TargetUnlockedPrefab3x);
			} else {
				target = NGUITools.AddChild(targetPrefabParent, TargetUnlockedPrefab);
			}
		}
		else
		{
			target = NGUITools.AddChild(targetPrefabParent, TargetLockedPrefab);
			target.SetActive(true);
			target.GetComponent<GiftingPanelLocked>().Setup();
		}
	}
}
