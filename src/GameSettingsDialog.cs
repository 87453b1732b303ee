using UnityEngine;

/// <summary>
/// The game settings dialog: the switch that asks for a second press before each gem spend (the
/// player's preference InventoryHelper.GEM_SPEND_CONFIRM_PREF_KEY), and the player support page.
/// ShowPlayerSupportPage opens the player support page, closing the open dialogs first when asked.
/// </summary>
public class GameSettingsDialog : MonoBehaviour
{
	public UIToggle GemSpendConfirmToggle;

	/// <summary>Whether the player asked to confirm gem spends.</summary>
	public static bool GemSpendConfirm
	{
		get { return PlayerPrefs.GetInt(InventoryHelper.GEM_SPEND_CONFIRM_PREF_KEY) == 1; }
		set
		{
			PlayerPrefs.SetInt(InventoryHelper.GEM_SPEND_CONFIRM_PREF_KEY, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	private void OnEnable()
	{
		if (GemSpendConfirmToggle != null)
		{
			GemSpendConfirmToggle.value = GemSpendConfirm;
		}
	}

	/// <summary>The switch's press (after the toggle has flipped): the preference follows it.</summary>
	private void OnGemSpendConfirmClick()
	{
		GemSpendConfirm = GemSpendConfirmToggle.value;
	}

	private void OnSupportClick()
	{
		ShowPlayerSupportPage(true);
	}

	public static void ShowPlayerSupportPage(bool closeDialogsFirst)
	{
		if (closeDialogsFirst && SVUIManager.Instance != null)
		{
			SVUIManager.Instance.CloseAllDialogs();
		}
		SVSystemMessageManager.ShowPlayerSupportPage();
	}
}
