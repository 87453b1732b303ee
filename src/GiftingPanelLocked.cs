using UnityEngine;

/// <summary>
/// The gifting tab's locked panel: says at which level gifting opens and offers the Facebook
/// connect button while the player has no social connection.
/// </summary>
public class GiftingPanelLocked : MonoBehaviour
{
	public UILabel LevelLockedLabel;
	public UIButton ConnectButton;

	public void Setup()
	{
		SVLevelManager levelManager = SVLevelManager.Instance;
		int levelGate = FacebookGiftingManager.LevelGate;
		if (LevelLockedLabel != null)
		{
			if (levelManager != null && levelManager.Level >= levelGate)
			{
				LevelLockedLabel.gameObject.SetActive(false);
			}
			else
			{
				LevelLockedLabel.gameObject.SetActive(true);
				LevelLockedLabel.text = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "Gifting_Locked_UnlockLevel", "level", levelGate);
			}
		}
		if (ConnectButton != null)
		{
			bool connected = SocialManager.IsFacebookAuthenticated || GraphManager.CheckGraphServiceAvailable();
			ConnectButton.gameObject.SetActive(!connected);
		}
	}
}
