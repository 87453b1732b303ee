/*
 * Shows a club chat tile for a hero-lend request or a social help notification, choosing its text
 * and button label by message type. For notifSocialRequest, Initialize takes the SocialHelpRequest
 * from the second model and looks up the sender as a friend, asking SocialManager to fetch that
 * player's data when none is cached. MarkAsAnswered stores the answering message, then either
 * refreshes the bound properties or hides the tile. OnButtonClicked sends requestHero to the
 * parent chat panel's lend handler and notifSocialRequest to a delayed neighbor visit.
 */
using UnityEngine;
using System.Collections.Generic;
using Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// Handles messages of type requestHero and notifSocialRequest.
/// </summary>
public class BeachClubHelpChatTile : BeachClubBaseChatTile
{
	private AllianceChatMessage _answeredMessage;

	private Friend _friend;
	private SocialHelpRequest _request;

	public bool IsAnswered { get; private set; }

	/// <summary>
	/// on initialization we need to check if this could be a Social Help request (notifSocialRequest)
	/// and extract the SocialHelpRequest from the arg as well as the Friend.
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="models">Models.</param>
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// Only social requests need the request object and the sender's friend record; requestHero
		// tiles skip this setup.
		if (_message != null && _message.Type == "notifSocialRequest")
		{
			if (models != null && models.Length > 1 && models[1] is SocialHelpRequest) {
				_request = (models[1]) as SocialHelpRequest;
			}

			// Get the Friend associated with the request
			_friend = SocialManager.Instance.GetFriendByPID(_message.FromPlayerId, false);

			// Retrieve new data (if needed)
			if (_friend == null) {
				// Runs only after the fetch succeeds and repeats the same lookup, so _friend is
				// filled in once the data has arrived.
				System.Action succAction = () => {
					_friend = SocialManager.Instance.GetFriendByPID(_message.FromPlayerId, false);
				};

				List<string> playerIdsToRetrieve = new List<string>(){_message.FromPlayerId};
				SocialManager.Instance.GetGameDataForFriends(playerIdsToRetrieve, succAction, null, false);
			}

			NotifyAllPropertiesChanged();
		}
	}

	public void MarkAsAnswered(AllianceChatMessage acm)
	{
		_answeredMessage = acm;
		IsAnswered = true;

		// If the acm is from somebody else then we need to hide our messages
		// otherwise we need to be notified of the change in text.
		if (acm.FromMyself || _message.FromMyself)
		{
			NotifyAllPropertiesChanged();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	private void LendHero()
	{
		if (_parentChatPanel != null)
		{
			_parentChatPanel.OnLendClicked(this);
		}
	}

	private void VisitPlayer()
	{
		if (_request != null)
		{
			// The visit is gated on _request, which is set only when Initialize received a
			// SocialHelpRequest as the second model.
			NeighborVisitManager.Instance.DelayedVisit(_friend, "club_chat");
			SVUIManager.Instance.CloseAllDialogs();
		}
	}

	public void OnButtonClicked()
	{
		if (_message != null)
		{
			switch (_message.Type)
			{
				case "requestHero":
					LendHero();
					break;

				case "notifSocialRequest":
					VisitPlayer();
					break;
			}
		}
	}
		
	public override string MessageText
	{
		get
		{
			string message = string.Empty;
			if (_message != null)
			{
				switch (_message.Type)
				{
					case "requestHero":
						if (IsAnswered)
						{
							// An answered request shows text only when the local player asked or
							// answered; otherwise the text stays empty, in line with
							// MarkAsAnswered hiding the tile for other players.
							if (FromSelf || (_answeredMessage != null && _answeredMessage.FromMyself))
							{
								string name = _message.PlayerName;

								// Compares the answering player's ID with the local player's ID as
								// an invariant string to choose the "you sent" or "other sent"
								// wording.
								if (_answeredMessage.FromPlayerId == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID))
								{
									message = ZLoc.T2("Dialogs", "AllianceChatPanel_YouSentKnight", "receiverName", name);
								}
								else
								{
									message = ZLoc.T2("Dialogs", "AllianceChatPanel_OtherSentKnight", "receiverName", name, "senderName", _answeredMessage.PlayerName);
								}
							}
						}
						else
						{
							message = ZLoc.T2("Dialogs", "AllianceChatPanel_NeedsAHero", "memberName", _message.PlayerName);

							// Reading this text also repositions any UITable on the tile.
							UITable table = GetComponent<UITable>();
							if (table != null)
							{
								table.Reposition();
							}
						}
						break;

					case "notifSocialRequest":
						// The same ID comparison picks the Player key when the local player sent
						// the notification.
						if (_message.FromPlayerId == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID))
						{
							message = ZLoc.T2("Dialogs", "Wholesaler_ClubChatDescription_Player", "memberName", _message.PlayerName);
						}
						else
						{
							message = ZLoc.T2("Dialogs", "Wholesaler_ClubChatDescription_Nonplayer", "memberName", _message.PlayerName);
						}
						break;
				}
			}

			return message;
		}
	}

	public string AvailableText
	{
		get
		{
			int maxCount = 0;
			int calculatedCount = 0;
			// calculatedCount starts at the total and drops once for each time already reached,
			// giving the times still ahead; for example, three times with one passed gives num 2
			// and max 3, and a null array gives 0 of 0.
			if (AllianceManager.EdictAvailableTimes != null)
			{
				maxCount = AllianceManager.EdictAvailableTimes.Length;
				calculatedCount = maxCount;
				for (int i = 0; i < maxCount; i++)
				{
					// Clamping to zero means any passed time hits the test below.
					float timeUntil = Mathf.Max(0, SVTime.SecondsUntil(AllianceManager.EdictAvailableTimes[i]));
					if (timeUntil <= 0)
					{
						calculatedCount--;
					}
				}
			}

			return ZLoc.T2("Dialogs", "AllianceChatPanel_KnightsRemaining", "num", calculatedCount.ToString(), "max", maxCount.ToString());
		}
	}

	public bool ShowButton
	{
		get
		{
			// The button appears only on other players' messages that are still unanswered.
			return (!FromSelf && !IsAnswered);
		}
	}

	public string ButtonText
	{
		get
		{
			string name = string.Empty;
			if (_message != null)
			{
				switch (_message.Type)
				{
					case "requestHero":
						name = ZLoc.T2("Dialogs", "AllianceChatPanel_SendHelp");
						break;

					case "notifSocialRequest":
						name = ZLoc.T2("Dialogs", "Wholesaler_ClubChatVisitButton");
						break;
				}
			}

			return name;
		}
	}
}
