/// <summary>
/// Handed by reference to each IHardwareBackButtonHandler when the device's back button is
/// pressed. A handler clears a flag to stop the default handling: BackButtonEnabled for the back
/// press as a whole, CloseDialogInEngine for closing the top dialog.
/// </summary>
public struct BackButtonFlags
{
	public bool BackButtonEnabled;
	public bool CloseDialogInEngine;

	public BackButtonFlags(bool backButtonEnabled, bool closeDialogInEngine)
	{
		BackButtonEnabled = backButtonEnabled;
		CloseDialogInEngine = closeDialogInEngine;
	}
}
