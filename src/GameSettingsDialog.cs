using UnityEngine;

/// <summary>
/// The game settings dialog. ShowPlayerSupportPage opens the player support page, closing the
/// open dialogs first when asked.
/// </summary>
public class GameSettingsDialog : MonoBehaviour
{
	public static void ShowPlayerSupportPage(bool closeDialogsFirst)
	{
		if (closeDialogsFirst && SVUIManager.Instance != null)
		{
			SVUIManager.Instance.CloseAllDialogs();
		}
		SVSystemMessageManager.ShowPlayerSupportPage();
	}
}
