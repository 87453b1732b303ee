/*
 * Collects chat text and forwards it to the parent chat panel set in Initialize, then closes the
 * dialog.
 */
using UnityEngine;


public class BeachClubChatInputDialogUnity : ViewModelBase
{
	public UIInput textInput;
	protected BeachClubChatContents chatPanel;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		this.chatPanel = parent as BeachClubChatContents;
	}

	public void OnSendClicked()
	{
		// Empty text or a missing panel leaves the dialog open.
		if (this.chatPanel != null && this.textInput != null && !string.IsNullOrEmpty(this.textInput.value))
		{
			this.chatPanel.OnUnitySendChatFromDialog(this.textInput.value);
			SVUIManager.Instance.CloseDialog(this.gameObject, false);
		}
	}
}
