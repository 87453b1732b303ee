using System;

/// <summary>
/// The wholesaler's intro dialog. OnCloseAction runs once as the dialog closes.
/// </summary>
public class WholesalerInfoDialog : ViewModelBase
{
	/// <summary>Set by the opener when the intro is the first-time one that unlocks the wholesaler.</summary>
	public bool grantRewards;

	public event Action OnCloseAction;

	void OnDialogClosing()
	{
		Action closeAction = OnCloseAction;
		OnCloseAction = null;
		if (closeAction != null)
		{
			closeAction();
		}
	}
}
