/*
 * Sends a friend invite from a code typed into an input field and reports the outcome with
 * toasters. InviteFriend uppercases the code, sets IsBusy so further taps are ignored, and calls
 * the graph service. OnInviteComplete clears IsBusy, then closes the dialog on success or picks a
 * toaster from the error kind.
 */
using Wellezo.Zdk.Services.Graph;
using Legacy.Wellezo.Zdk.ZLocalization;
using System;
using UnityEngine;

public class EnterFriendCodeViewModel : ViewModelBase
{
	public SVDialog Dialog;

	public float ToastTimeout = 1f;

	public bool IsBusy
	{
		get;
		private set;
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog != null)
		{
			UIPanel scrimPanel = dialog.dialogScrim.GetComponent<UIPanel>();
			if (scrimPanel != null)
			{
				scrimPanel.depth = 50;
			}
		}
	}

	private void OnInviteComplete(bool success, SendInviteResult result)
	{
		IsBusy = false;
		NotifyPropertyChanged("IsBusy");
		if (success)
		{
			ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "InviteFriendsDialog_Success"), ToastTimeout);
			StatManager.Instance.TrackCount("hud_clicks", "social_center", "beach_buddies", "invite", "insert_code_success", 1);
			if (Dialog != null)
			{
				Dialog.CloseDialog();
			}
		}
		else
		{
			if (result != null && result.ErrorInfo != null)
			{
				// An unknown player id keeps its toaster twice as long, 2 seconds with the default
				// timeout of 1.
				if (result.ErrorInfo.Error == GraphServiceError.PlayerIdNotFound)
				{
					ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "InviteFriendsDialog_Nonexistant"), ToastTimeout * 2f);
					return;
				}
				// Failed-precondition errors are told apart by message, already friends versus
				// invite already sent; any other message falls through to the generic failure
				// toaster.
				if (result.ErrorInfo.Error == GraphServiceError.FailedPrecondition && result.ErrorInfo.Message == "IsFriend")
				{
					ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "InviteFriendsDialog_AlreadyFriends"), ToastTimeout);
					return;
				}
				if (result.ErrorInfo.Error == GraphServiceError.FailedPrecondition && result.ErrorInfo.Message == "AlreadyExists")
				{
					ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "InviteFriendsDialog_AlreadySent"), ToastTimeout);
					return;
				}
				// A cancelled invite ends quietly with no toaster.
				if (result.ErrorInfo.Error == GraphServiceError.Unknown && result.ErrorInfo.Message == "Cancel")
				{
					return;
				}
			}
			// Reached on failure with no error info or with an unmatched error.
			ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "InviteFriendsDialog_Fail"), ToastTimeout);
		}
	}

	public void InviteFriend(UIInput input)
	{
		// Ignored while a request is pending, when invites are not allowed, or without an input
		// field.
		if (GraphManager.VerifyAbleToSendInvites(null, "insert_code") && !IsBusy && !(input == null))
		{
			// Codes are sent uppercase, so ab12 goes out as AB12.
			string code = input.value.ToUpper();
			IsBusy = true;
			NotifyPropertyChanged("IsBusy");
			GraphManager.Instance.InviteFriendWithCode(code, OnInviteComplete);
		}
	}
}
