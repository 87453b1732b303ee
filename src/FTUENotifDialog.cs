using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// The tutorial speech bubble: a hero with a localized line. At most one is shown; showing a new
/// one closes the old, and HideDialog closes it.
/// </summary>
public class FTUENotifDialog : MonoBehaviour
{
	private const string kDefaultDialogName = "FTUE-dialog";

	public static FTUENotifDialog Instance { get; private set; }

	public UILabel TextLabel;
	public AttachHero Hero;

	public static void ShowDialog(string table, string locKey, string heroName)
	{
		ShowCustomDialog(table, locKey, heroName, true, kDefaultDialogName);
	}

	/// <summary>
	/// Opens the named bubble dialog; withScrim says whether its scrim blocks the screen behind.
	/// </summary>
	public static void ShowCustomDialog(string table, string locKey, string heroName, bool withScrim, string dialogName)
	{
		HideDialog();
		GameObject dialogObject = SVUIManager.Instance.OpenDialogByName(dialogName);
		if (dialogObject == null)
		{
			return;
		}
		Instance = dialogObject.GetComponent<FTUENotifDialog>();
		if (Instance != null)
		{
			Instance.Setup(ZLoc.T(table, locKey), heroName, withScrim);
		}
	}

	public static void HideDialog()
	{
		if (Instance != null)
		{
			FTUENotifDialog shown = Instance;
			Instance = null;
			SVUIManager.Instance.CloseDialog(shown.gameObject, false);
		}
	}

	private void Setup(string text, string heroName, bool withScrim)
	{
		if (TextLabel != null)
		{
			TextLabel.text = text;
		}
		if (Hero != null && !string.IsNullOrEmpty(heroName))
		{
			Hero.ChangeHero(heroName);
		}
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog != null && dialog.dialogScrim != null)
		{
			dialog.dialogScrim.SetActive(withScrim);
		}
	}

	public void AddOffset(Vector3 offset)
	{
		transform.localPosition += offset;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
