/*
 * Builds buttons on the SVContextMenu given at construction, and nothing is sent until a button is
 * pressed. A press on a report, block, promote or eject button hands
 * AllianceV2MemberCardAdmin.CommonAsyncProcess three loc keys, the fixed success and failure keys,
 * and an action that takes a done callback. Each action starts one service call and turns its
 * reply into the bool passed to done. Language buttons skip that path and call their callback
 * directly.
 */
using System;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// Fills a context menu with the co-op actions on a player, a co-op or a chat message: reports to
/// customer service, blocking and unblocking chat, promoting and ejecting members, and the
/// language choices of the co-op search. Each action asks to confirm and shows its outcome.
/// </summary>
public class AllianceContextMenus
{
	public SVContextMenu ContextMenu { get; private set; }

	public AllianceContextMenus(SVContextMenu contextMenu)
	{
		ContextMenu = contextMenu;
	}

	/// <summary>
	/// Sends a report on a player to customer service, under a category; the callback hears
	/// whether it was taken.
	/// </summary>
	public static void MakeCSReport(string playerId, string category, string reason, Action<bool> callWhenDone)
	{
		// The reply's data is not looked at: a null or empty errorMessage counts as taken, and any
		// text counts as a failure.
		WellezoConversationManager.ReportUser(category, playerId, reason, (data, errorMessage) =>
		{
			if (callWhenDone != null)
			{
				callWhenDone(string.IsNullOrEmpty(errorMessage));
			}
		});
	}

	private void AddButton(string locKey, Action onClick)
	{
		// Labels come from the Dialogs package, so every locKey must be a Dialogs key.
		ContextMenu.AddButton(ZLoc.T("Dialogs", locKey), onClick);
	}

	/// <summary>
	/// Every caller passes its button's label key as locTitle, so the confirmation title matches
	/// the pressed button; the success and failure keys are the same for every action.
	/// </summary>
	private static void Confirm(string locTitle, string locBody, string locWorking, Action<Action<bool>> action)
	{
		AllianceV2MemberCardAdmin.CommonAsyncProcess(locTitle, locBody, locWorking, "AllianceAR_Success", "AllianceAR_Failure", null, action);
	}

	public void AddReportPlayerNameButton(string playerId)
	{
		// The reason text is fixed English and is not localized.
		AddButton("AllianceAR_ReportPlayerName", () => Confirm("AllianceAR_ReportPlayerName", "AllianceAR_ReportPlayerName_AreYouSure", "AllianceAR_SendingReport",
			done => MakeCSReport(playerId, "guilds", "The player's name is offensive.", done)));
	}

	public void AddReportAllianceNameButton(string allianceId, string allianceName)
	{
		// The name is captured when the button is added, so the reason carries the name as it was
		// when the menu was built.
		AddButton("AllianceAR_ReportAllianceName", () => Confirm("AllianceAR_ReportAllianceName", "AllianceAR_ReportAllianceName_AreYouSure", "AllianceAR_SendingReport",
			done => MakeCSReport(allianceId, "guilds", "The co-op's name is offensive: " + allianceName, done)));
	}

	public void AddReportAllianceMottoButton(string allianceId, string motto)
	{
		AddButton("AllianceAR_ReportAllianceMotto", () => Confirm("AllianceAR_ReportAllianceMotto", "AllianceAR_ReportAllianceMotto_AreYouSure", "AllianceAR_SendingReport",
			done => MakeCSReport(allianceId, "guilds", "The co-op's motto is offensive: " + motto, done)));
	}

	public void AddReportMessageButton(SVConversationInfo conversation, AllianceChatMessage message)
	{
		// The message is identified by the conversation id plus its MessageID as a string; success
		// again means an empty errorMessage.
		AddButton("AllianceAR_ReportMessage", () => Confirm("AllianceAR_ReportMessage", "AllianceAR_ReportMessage_AreYouSure", "AllianceAR_SendingReport",
			done => WellezoConversationManager.ReportMessage(conversation.Id, message.MessageID.ToString(), "The message is offensive.",
				(data, errorMessage) => done(string.IsNullOrEmpty(errorMessage)))));
	}

	public void AddBlockPlayerButton(SVConversationInfo conversation, AllianceChatMessage message)
	{
		// The sender id is read once, when the button is added, not when it is pressed.
		string playerId = message.FromPlayerId;
		// The done callback goes straight to the conversation, which reports the outcome itself.
		AddButton("AllianceAR_BlockPlayer", () => Confirm("AllianceAR_BlockPlayer", "AllianceAR_BlockPlayer_AreYouSure", "AllianceAR_BlockingPlayer",
			done => conversation.HideMessagesByTheSender(playerId, done)));
	}

	public void AddUnblockPlayerButton(SVConversationInfo conversation, string playerId)
	{
		AddButton("AllianceAR_UnblockPlayer", () => Confirm("AllianceAR_UnblockPlayer", "AllianceAR_UnblockPlayer_AreYouSure", "AllianceAR_UnblockingPlayer",
			done => conversation.UnhideMessagesByTheSender(playerId, done)));
	}

	public void AddPromotePlayerButton(string playerId, string playerName, Action onDone)
	{
		// onDone runs through Finish, and only after a successful promotion.
		AddButton("AllianceAR_PromotePlayer", () => Confirm("AllianceAR_PromotePlayer", "AllianceAR_PromotePlayer_AreYouSure", "AllianceAR_PromotingPlayer",
			done => AllianceManager.CurrentAlliance.PromoteMemberToLeader(playerId, result => Finish(result, done, onDone))));
	}

	public void AddEjectPlayerButton(string playerId, string playerName, Action onDone)
	{
		AddButton("AllianceAR_EjectPlayer", () => Confirm("AllianceAR_EjectPlayer", "AllianceAR_EjectPlayer_AreYouSure", "AllianceAR_EjectingPlayer",
			done => AllianceManager.CurrentAlliance.KickMember(playerId, playerName, result => Finish(result, done, onDone))));
	}

	private static void Finish(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result, Action<bool> done, Action onDone)
	{
		// A null result counts as failure. done is called before onDone, so a successful kick
		// first reports success and then runs onDone.
		bool success = result != null && result.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success;
		done(success);
		if (success && onDone != null)
		{
			onDone();
		}
	}

	/// <summary>
	/// One language of the co-op search; choosing it hands the callback its locale and name.
	/// </summary>
	public void AddLanguageButton(string locale, string languageName, Action<string, string> onChosen, bool selected)
	{
		// The current language is shown in bold with NGUI [b] tags; the label is not localized and
		// there is no confirmation step.
		ContextMenu.AddButton(selected ? "[b]" + languageName + "[/b]" : languageName, () =>
		{
			if (onChosen != null)
			{
				onChosen(locale, languageName);
			}
		});
	}
}
