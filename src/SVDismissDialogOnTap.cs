using UnityEngine;

/// <summary>
/// Put on a dialog's scrim: a tap on it dismisses Dialog (SVDialog.DismissByTap) while this
/// component is enabled. Dialog starts as the dialog above the scrim; null turns the dismissing
/// off.
/// </summary>
public class SVDismissDialogOnTap : MonoBehaviour
{
	public GameObject Dialog;

	private void Awake()
	{
		if (Dialog == null)
		{
			SVDialog above = NGUITools.FindInParents<SVDialog>(gameObject);
			if (above != null)
			{
				Dialog = above.gameObject;
			}
		}
	}

	private void OnClick()
	{
		if (!enabled || Dialog == null)
		{
			return;
		}
		SVDialog dialog = Dialog.GetComponent<SVDialog>();
		if (dialog != null)
		{
			dialog.DismissByTap();
		}
		else
		{
			SVUIManager.Instance.CloseDialog(Dialog);
		}
	}
}
