/*
 * On spawn, optionally closes all dialogs and opens a custom MOTD card of cardType, passing the
 * text of the first bound property or null. It then adopts the opened dialog's child view model as
 * its own and binds.
 */
using UnityEngine;

public class MOTDSpawnBinder : ViewModelBinder
{
	public MotdCardType cardType;
	public bool closeAllDialogs;

	protected override void OnSpawn()
	{
		object prop = null;

		if (bindProperties != null && bindProperties.Length > 0)
			prop = Invoke (hostViewModel, bindProperties[0].property);

		if(closeAllDialogs && SVUIManager.Instance != null)
			SVUIManager.Instance.CloseAllDialogs();

		MotdMainDialog motdDialog = MotdMainDialog.OpenCustomMotd (cardType, true, false, false, prop == null ? null : prop.ToString());
		
		if(motdDialog != null)
			_viewModel = motdDialog.GetComponentInChildren<ViewModelBase>();
		
		CheckAndBind();
	}
}
