using UnityEngine;

/// <summary>
/// A tab of the gifting dialog whose content is made when the tab wakes: the unlocked panel, or
/// the locked one where a subclass says the feature is locked (isLocked).
/// </summary>
public class GiftingPanelTab : ToggleTab
{
	public GameObject TargetUnlockedPrefab;

	public GameObject TargetLockedPrefab;

	public GameObject targetPrefabParent;

	protected bool isLocked = true;

	private void Awake()
	{
		SetupContent();
	}

	public override void SetupContent()
	{
		base.SetupContent();
		if (target == null)
		{
			SpawnContent();
		}
	}

	protected virtual void SpawnContent()
	{
		isLocked = false;
		target = NGUITools.AddChild(targetPrefabParent, TargetUnlockedPrefab);
	}
}
