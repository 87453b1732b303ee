using UnityEngine;

/// <summary>
/// Put on a dialog's scrim: a tap on it dismisses the dialog above (SVDialog.DismissByTap) while
/// this component is enabled.
/// </summary>
public class SVDismissDialogOnTap : MonoBehaviour
{
	private void OnClick()
	{
		if (!enabled)
		{
			return;
		}
		SVDialog dialog = NGUITools.FindInParents<SVDialog>(gameObject);
		if (dialog != null)
		{
			dialog.DismissByTap();
		}
	}
}
