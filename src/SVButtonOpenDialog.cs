using UnityEngine;

/// <summary>
/// A button that opens a dialog: dialogPrefab, queued behind open dialogs when isQueued is set.
/// Subclasses choose the dialog by overriding OpenDialog.
/// </summary>
public class SVButtonOpenDialog : SVButtonAction
{
	public SVDialog dialogPrefab;

	public bool isQueued;

	protected override void PerformAction()
	{
		base.PerformAction();
		OpenDialog();
	}

	protected virtual void OpenDialog()
	{
		if (dialogPrefab != null)
		{
			SVUIManager.Instance.QueueOrOpenDialog(dialogPrefab, isQueued);
		}
	}
}
