using UnityEngine;

/// <summary>
/// A view model binder that opens a dialog when it first binds (a tap on the view, say) and hands
/// the values of its host view model's bound properties to the dialog's view model, as
/// MOTDSpawnBinder does for a card. Once the dialog is closed the next bind opens it again.
/// </summary>
public class DialogSpawnBinder : ViewModelBinder
{
	public SVDialog dialogPrefab;

	protected override void OnSpawn()
	{
		GameObject dialog = SVUIManager.Instance.OpenDialog(dialogPrefab);
		if (dialog != null)
		{
			_viewModel = dialog.GetComponentInChildren<ViewModelBase>();
			CheckAndBind();
		}
	}
}
