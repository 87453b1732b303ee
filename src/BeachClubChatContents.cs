/*
 * Runs the club chat panel. It reads new messages from a chat conversation and a notification
 * conversation through two cursors, turns each message into a tile under an NGUI table, and keeps
 * the message and tile lists trimmed. Update polls both cursors, and a conversation message event
 * triggers an extra poll. LateUpdate then applies the relayout and scroll reset that polling
 * flagged. Outbound actions (text chat, hero requests, hero lends, message-of-the-day edits)
 * report back in callbacks, and a lend is confirmed by watching later polling passes for its
 * reply, with a five-second timeout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Legacy.Wellezo.Zdk.GuildsV2;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

public class BeachClubChatContents : ViewModelBase
{
	private const string lsErrorTitle = "AllianceError_Title";

	private const string lsOK = "AllianceCommon_OK";

	private const string lsLentHero = "AllianceChatPanel_LentHero";

	/// <summary>
	/// Upper bound on chat plus notification tiles. RemoveOldMessages raises the allowance by one
	/// for each hero-request tile it skips, so those tiles can push the total past it.
	/// </summary>
	private static int ChatMessageLimit = 100;

	public UIScrollView draggablePanel;

	public UITable table;

	public UIInput InputField;

	public UIInput MotdInputField;

	public Transform DooberAnchor;

	public GameObject SystemMessagePrefab;

	public GameObject ChatPrefab;

	public GameObject SocialBuyPrefab;

	public GameObject SocialHelpPrefab;

	public GameObject NeedHeroPrefab;

	public GameObject GenericMessageTilePrefab;

	public GameObject Spinner;

	public GameObject YouAreAlone;

	/// <summary>
	/// Chat conversation and its cursor. Both stay null when Start finds the conversations invalid,
	/// which makes Update return early and CanSendMessages report false.
	/// </summary>
	private SVConversationInfo chatConversationInfo;

	private SVConversationMessageCursor chatMessageCursor;

	/// <summary>
	/// Notification conversation and its cursor, set in Start together with the chat pair.
	/// </summary>
	private SVConversationInfo notifConversationInfo;

	private SVConversationMessageCursor notifMessageCursor;

	/// <summary>
	/// True while a hero request is in flight. Update skips its CanRequestKnights notification
	/// until the send callback clears this flag.
	/// </summary>
	private bool _requestingKnight;

	/// <summary>
	/// Messages in arrival order, kept alongside the tiles in _chatTiles and _notifTiles.
	/// RemoveOldMessages trims each list up to the message of its oldest surviving tile.
	/// </summary>
	private List<AllianceChatMessage> _chatMessages;

	private List<AllianceChatMessage> _notifMessages;

	private List<BeachClubBaseChatTile> _chatTiles = new List<BeachClubBaseChatTile>(0);

	private List<BeachClubBaseChatTile> _notifTiles = new List<BeachClubBaseChatTile>(0);

	/// <summary>
	/// Request tile chosen in OnLendClicked. SendHelpingHand and the lend response handler read its
	/// message to build and match the reply.
	/// </summary>
	private BeachClubBaseChatTile _focusedKnightRequestTile;

	/// <summary>
	/// Waiting dialog for a pending lend. It is set to null once a result or error is shown, which
	/// tells the timeout coroutine that nothing is pending.
	/// </summary>
	private SVGenericMultifunctionDialog _knightSendWaitingDialog;

	/// <summary>
	/// Player who receives the lend, looked up when it is sent and used for the push notification
	/// on success.
	/// </summary>
	private Friend _lastEdictDestinationFriend;

	/// <summary>
	/// Set whenever tiles change. LateUpdate repositions the table once and clears the flag, so
	/// several changes in one frame cost one layout pass.
	/// </summary>
	private bool _isLayoutDirty;

	/// <summary>
	/// Set by any inbound message except a lend reply. LateUpdate resets the scroll view and clears
	/// it.
	/// </summary>
	private bool _shouldScrollToNewest;

	/// <summary>
	/// Starts false, so the first polling pass plays no receive sounds. Each UpdateMessages call
	/// ends by setting it true, and the first tile that plays a sound sets it false, so one call
	/// plays at most one receive sound.
	/// </summary>
	private bool playSoundsOnInboundMessages;

	/// <summary>
	/// Id of the newest message-of-the-day notice seen in this chat. ShowNewMotdBadge compares it
	/// with the last id the player viewed.
	/// </summary>
	private long _newestMotdMessageID;

	private bool _showMotdEdit;

	/// <summary>
	/// True between submitting edited text and the next RefreshMotdContents. While it is set, the
	/// author properties describe the local player instead of the stored author.
	/// </summary>
	private bool _changingMotd;

	/// <summary>
	/// Set once when the player is kicked. It stops Update and keeps the dialog from being closed
	/// twice.
	/// </summary>
	private bool closing;

	private Friend _motdLastAuthor;

	/// <summary>
	/// Shared counter for chat and notification tile names. It only grows.
	/// </summary>
	private int ChatTileCount;

	/// <summary>
	/// Raised after a polling pass adds at least one message. The lend flow subscribes to it to
	/// look for its reply.
	/// </summary>
	public event Action OnConversationUpdateComplete;

	/// <summary>
	/// These are static events, so OnDestroy removes the same four handlers. Without that, the
	/// events would keep calling into a destroyed panel.
	/// </summary>
	private void Awake()
	{
		AllianceManager.KickedFromAlliance += AllianceManager_KickedFromAlliance;
		AllianceKnightsManager.KnightReceived += AllianceKnightsManager_KnightReceived;
		AllianceChatController.ConversationChanged += OnConversationChanged;
		SVConversationInfo.OnConversationMessageReceived += SVConversationInfo_OnConversationMessageReceived;
	}

	/// <summary>
	/// After base setup, every bound property is pushed once.
	/// </summary>
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		NotifyAllPropertiesChanged();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		AllianceManager.KickedFromAlliance -= AllianceManager_KickedFromAlliance;
		AllianceKnightsManager.KnightReceived -= AllianceKnightsManager_KnightReceived;
		AllianceChatController.ConversationChanged -= OnConversationChanged;
		SVConversationInfo.OnConversationMessageReceived -= SVConversationInfo_OnConversationMessageReceived;
	}

	/// <summary>
	/// A received message triggers an immediate polling pass on top of the per-frame one. The
	/// argument is ignored because the cursors supply the message.
	/// </summary>
	private void SVConversationInfo_OnConversationMessageReceived(SVConversationMessage message)
	{
		Update();
	}

	private void AllianceManager_KickedFromAlliance()
	{
		if (!closing)
		{
			closing = true;
			CommunityDialog.Instance.Close();
		}
	}

	/// <summary>
	/// Uses the same sound gate as the tiles, so nothing plays before the first polling pass has
	/// finished.
	/// </summary>
	private void AllianceKnightsManager_KnightReceived(string heroProtoId, string senderId, string playerName)
	{
		if (playSoundsOnInboundMessages)
		{
			SVEngineNotifications.RaiseSound("sndCoopRecvHelpingHand");
		}
	}

	/// <summary>
	/// Only notification changes force a relayout here, since chat changes arrive through the
	/// cursor.
	/// </summary>
	private void OnConversationChanged(AllianceChatConversationType type)
	{
		if (type == AllianceChatConversationType.Notif)
		{
			_isLayoutDirty = true;
		}
	}

	/// <summary>
	/// Runs only in play mode. Lists and cursors are built only when every conversation is valid
	/// and a notification conversation exists. Otherwise they stay null, and Update and the send
	/// methods do nothing.
	/// </summary>
	private void Start()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		if (AllianceManager.CurrentAlliance != null)
		{
			AllianceManager.CurrentAlliance.Refresh();
		}
		if (AllianceChatManager.AllConversationsAreValid() && AllianceChatManager.NotifConversation != null)
		{
			_notifMessages = new List<AllianceChatMessage>(0);
			notifConversationInfo = AllianceChatManager.NotifConversation;
			notifMessageCursor = new SVSingleConversationMessageCursor(notifConversationInfo);
			_chatMessages = new List<AllianceChatMessage>(0);
			chatConversationInfo = AllianceChatManager.ChatConversation;
			chatMessageCursor = new SVSingleConversationMessageCursor(chatConversationInfo);
			if (InputField != null)
			{
				InputField.value = string.Empty;
				InputField.defaultText = ZLoc.T("Dialogs", "AllianceChatPanel_TypeHere");
			}
		}
		if (MotdInputField != null)
		{
			MotdInputField.value = string.Empty;
			MotdInputField.defaultText = ZLoc.T("Dialogs", "AllianceChatPanel_MOTD_Default");
		}
		// Loads the message-of-the-day text and author before Initialize sends its first round of
		// property notifications.
		RefreshMotdContents();
		Initialize(null, null);
		int newMessageCount = AllianceChatManager.GetNewMessageCount(AllianceChatConversationType.Notif);
	}

	public void OnMyAllianceButtonClicked()
	{
		CommunityDialog.Instance.Close();
		AllianceManager.OpenManagerOrLockedDialog(false, null, BeachClubDialog.ViewState.Join);
	}

	/// <summary>
	/// Checks run in order: play mode and closing, then conversation setup, then connectivity. A
	/// failed connectivity check closes the whole dialog and shows a toast.
	/// </summary>
	private void Update()
	{
		if (!Application.isPlaying || closing)
		{
			return;
		}
		if (!AllianceChatManager.AllConversationsAreValid() || chatMessageCursor == null)
		{
			return;
		}
		if (!SocialManager.FastConnectivityCheck())
		{
			CommunityDialog.Instance.Close();
			ToasterHelper.ShowMDSToaster(5f);
			return;
		}
		if (!_requestingKnight)
		{
			NotifyPropertyChanged("CanRequestKnights");
		}
		// The table is re-shown every pass. UpdateMessages hides it again while the player is the
		// club's only member.
		MessageAreaSetActive(visible: true);
		if (table != null && table.gameObject.activeSelf)
		{
			// Chat messages are marked read as they arrive. Notifications are not, because
			// HandleInboundMessage marks them read one by one.
			UpdateMessages(chatConversationInfo, chatMessageCursor, _chatMessages, autoMarkAsRead: true);
			UpdateMessages(notifConversationInfo, notifMessageCursor, _notifMessages, autoMarkAsRead: false);
			table.Reposition();
		}
	}

	/// <summary>
	/// Tiles are appended in arrival order, so the first hero-request tile in _chatTiles is the
	/// oldest. Notification tiles are not searched, and with no request the call does nothing.
	/// </summary>
	public void ScrollToOldestRequest()
	{
		BeachClubBaseChatTile tileToScrollTo = null;
		for (int j = 0; j < _chatTiles.Count; j++)
		{
			BeachClubBaseChatTile bechTile = _chatTiles[j];
			if (bechTile is BeachClubHelpChatTile)
			{
				tileToScrollTo = bechTile;
				break;
			}
		}
		ScrollToTile(tileToScrollTo);
	}

	/// <summary>
	/// Finds the tile's offset from the panel centre in the panel's local space, zeroes depth and
	/// any axis the scroll view cannot move along, then springs the panel at strength 8 by the
	/// opposite offset. Example: tile at local y -300 and centre at y -100 give delta y -200, so
	/// the panel target moves from y 0 to y 200.
	/// </summary>
	private void ScrollToTile(BeachClubBaseChatTile tile)
	{
		if (!(tile == null))
		{
			Transform thisT = draggablePanel.panel.cachedTransform;
			GameObject thisGo = tile.gameObject;
			Vector3[] corners = draggablePanel.panel.worldCorners;
			// The midpoint of two opposite corners is the panel centre.
			Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
			Vector3 pickedObjLocalPos = thisT.InverseTransformPoint(thisGo.transform.position);
			Vector3 panelCenterLocalPos = thisT.InverseTransformPoint(panelCenter);
			Vector3 delta = pickedObjLocalPos - panelCenterLocalPos;
			if (!draggablePanel.canMoveHorizontally)
			{
				delta.x = 0f;
			}
			if (!draggablePanel.canMoveVertically)
			{
				delta.y = 0f;
			}
			delta.z = 0f;
			SpringPanel.Begin(draggablePanel.panel.cachedGameObject, thisT.localPosition - delta, 8f);
		}
	}

	public bool CanSendMessages()
	{
		return chatConversationInfo != null;
	}

	/// <summary>
	/// Only the message's text and meta are sent. A missing callback is replaced by an empty one,
	/// so the conversation always gets a delegate. Without a chat conversation nothing is sent and
	/// the callback is never called.
	/// </summary>
	public void SendMessage(AllianceChatMessage acm, Action<string> callback = null)
	{
		if (chatConversationInfo != null)
		{
			chatConversationInfo.SendMessage(acm.Text, acm.Meta, callback ?? delegate(string errorMessage)
			{
			});
		}
	}

	private void MessageAreaSetActive(bool visible)
	{
		if (!(table == null) && table.gameObject.activeSelf != visible)
		{
			table.gameObject.SetActive(visible);
		}
	}

	/// <summary>
	/// Drains the cursor into the given list, creating tiles as messages arrive. If anything
	/// arrived, it flags a relayout, hides the spinner, raises OnConversationUpdateComplete and,
	/// for auto-read conversations, marks the last received id as read.
	/// </summary>
	private void UpdateMessages(SVConversationInfo conversationInfo, SVConversationMessageCursor messageCursor, List<AllianceChatMessage> messages, bool autoMarkAsRead)
	{
		bool newMessagesAdded = false;
		// Last message id of this pass. It stays 0 when nothing arrives, and in that case it is
		// never used.
		long id = 0L;
		if (AllianceManager.CurrentAlliance != null && !string.IsNullOrEmpty(AllianceManager.CurrentAlliance.Id) && YouAreAlone != null)
		{
			// With fewer than two members, the table is hidden and the method returns before
			// reading the cursor.
			if (AllianceManager.CurrentAlliance.MemberCount < 2)
			{
				MessageAreaSetActive(visible: false);
				if (!YouAreAlone.activeSelf)
				{
					YouAreAlone.SetActive(value: true);
					if (Spinner != null && Spinner.gameObject.activeSelf)
					{
						Spinner.gameObject.SetActive(value: false);
					}
				}
				return;
			}
			// Leaving the alone state shows the spinner again until the next message arrives.
			if (YouAreAlone.activeSelf)
			{
				YouAreAlone.SetActive(value: false);
				if (Spinner != null && !Spinner.gameObject.activeSelf)
				{
					Spinner.gameObject.SetActive(value: true);
				}
			}
		}
		// These lists live for one pass only. A join or hero request is therefore de-duplicated
		// only against earlier ones from the same sender in the same batch.
		List<AllianceChatMessage> uniqueJoins = new List<AllianceChatMessage>(0);
		List<AllianceChatMessage> uniqueHelps = new List<AllianceChatMessage>(0);
		foreach (SVConversationMessage inboundMessage in messageCursor.NextMessages)
		{
			if (inboundMessage != null)
			{
				AllianceChatMessage acm = new AllianceChatMessage(inboundMessage);
				if (acm.Type == "playerJoined")
				{
					RemoveDuplicateMessages(acm, ref messages, ref uniqueJoins);
				}
				if (acm.Type == "requestHero")
				{
					RemoveDuplicateMessages(acm, ref messages, ref uniqueHelps);
				}
				// The message is added before HandleInboundMessage runs, so lookups there, such as
				// ValidLendForKnightRequest, already see it.
				messages.Add(acm);
				HandleInboundMessage(acm, messages, conversationInfo);
				// Lend replies update an existing tile instead of adding one, so they do not reset
				// the view.
				if (acm.Type != "lendHero")
				{
					_shouldScrollToNewest = true;
				}
				newMessagesAdded = true;
				id = inboundMessage.MessageID;
			}
		}
		// The cap on foreign hero requests is applied to the given list after every pass, even
		// when nothing arrived.
		LimitMessages("requestHero", AllianceKnightsManager.MaxKnightRequests, ref messages);
		if (newMessagesAdded)
		{
			_isLayoutDirty = true;
			if (Spinner != null && Spinner.gameObject.activeSelf)
			{
				Spinner.gameObject.SetActive(value: false);
			}
			if (this.OnConversationUpdateComplete != null)
			{
				this.OnConversationUpdateComplete();
			}
			// The id marked read is that of the last non-null message in cursor order.
			if (conversationInfo != null && autoMarkAsRead)
			{
				conversationInfo.SetMarkedReadMessageID(id);
			}
		}
		playSoundsOnInboundMessages = true;
	}

	/// <summary>
	/// Keeps only the newest message per sender in unique. If the sender already has one there, the
	/// first tile in _chatTiles with that sender and type is destroyed, and the older message is
	/// removed from both lists before the new one is recorded. Example: two requests from one
	/// sender with ids 10 and 12 in one batch leave 12 and drop 10.
	/// </summary>
	private void RemoveDuplicateMessages(AllianceChatMessage acm, ref List<AllianceChatMessage> messages, ref List<AllianceChatMessage> unique)
	{
		AllianceChatMessage foundMsg = unique.Find((AllianceChatMessage x) => x.FromPlayerId == acm.FromPlayerId);
		if (foundMsg != null)
		{
			if (TryGetChatTileByPlayerAndType(acm.FromPlayerId, acm.Type, out var bct))
			{
				_chatTiles.RemoveAt(_chatTiles.IndexOf(bct));
				UnityEngine.Object.Destroy(bct.gameObject);
			}
			unique.Remove(foundMsg);
			messages.Remove(foundMsg);
		}
		unique.Add(acm);
	}

	/// <summary>
	/// Caps messages of one type from other players at limit. It removes the oldest in list order,
	/// each with the first tile found for that sender and type. The local player's own messages are
	/// never counted or removed. Example: limit 3 with five foreign requests removes the first two.
	/// </summary>
	private void LimitMessages(string typeName, int limit, ref List<AllianceChatMessage> messages)
	{
		string playerId = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
		List<AllianceChatMessage> foundMsgs = messages.FindAll((AllianceChatMessage x) => x.Type == typeName && x.FromPlayerId != playerId);
		if (foundMsgs == null || foundMsgs.Count <= limit)
		{
			return;
		}
		int removeCount = foundMsgs.Count - limit;
		for (int j = 0; j < removeCount; j++)
		{
			AllianceChatMessage acm = foundMsgs[j];
			if (TryGetChatTileByPlayerAndType(acm.FromPlayerId, acm.Type, out var bct))
			{
				_chatTiles.RemoveAt(_chatTiles.IndexOf(bct));
				UnityEngine.Object.Destroy(bct.gameObject);
			}
			messages.Remove(acm);
		}
	}

	/// <summary>
	/// Runs after the frame's Update calls, so repositioning and the scroll reset happen once even
	/// when polling ran several times.
	/// </summary>
	private void LateUpdate()
	{
		if (_isLayoutDirty && table != null)
		{
			table.Reposition();
			_isLayoutDirty = false;
		}
		if (_shouldScrollToNewest && draggablePanel != null)
		{
			draggablePanel.ResetPosition();
			_shouldScrollToNewest = false;
		}
	}

	/// <summary>
	/// Returns the earliest lend reply in _chatMessages that answers the given request id, or null
	/// if there is none. That first reply is the one treated as valid for the request.
	/// </summary>
	private AllianceChatMessage ValidLendForKnightRequest(long requestMessageId)
	{
		AllianceChatMessage returnMessage = null;
		for (int j = 0; j < _chatMessages.Count; j++)
		{
			AllianceChatMessage acm = _chatMessages[j];
			if (acm.Type == "lendHero" && acm.ReplyTo == requestMessageId)
			{
				returnMessage = acm;
				break;
			}
		}
		return returnMessage;
	}

	/// <summary>
	/// Only chat tiles are searched, and tiles with a null message are skipped.
	/// </summary>
	private bool TryGetChatTileById(long id, out BeachClubBaseChatTile foundTile)
	{
		foreach (BeachClubBaseChatTile chatTile in _chatTiles)
		{
			if (chatTile.Message != null && chatTile.Message.MessageID == id)
			{
				foundTile = chatTile;
				return true;
			}
		}
		foundTile = null;
		return false;
	}

	/// <summary>
	/// Returns the first match in list order, which is the oldest such tile.
	/// </summary>
	private bool TryGetChatTileByPlayerAndType(string playerId, string type, out BeachClubBaseChatTile foundTile)
	{
		foreach (BeachClubBaseChatTile chatTile in _chatTiles)
		{
			if (chatTile.Message != null && chatTile.Message.FromPlayerId == playerId && chatTile.Message.Type == type)
			{
				foundTile = chatTile;
				return true;
			}
		}
		foundTile = null;
		return false;
	}

	/// <summary>
	/// Destroys tiles until chat plus notification tiles fit within ChatMessageLimit. Scanning
	/// starts at the oldest chat tile. Each hero-request tile met is skipped and raises the
	/// allowance by one. When chat tiles run out at the scan index, the oldest notification tile
	/// goes instead. Example: limit 100, 99 chat tiles with a request first, plus 3 notification
	/// tiles. Tile 0 is skipped (allowance 101), tile 1 is destroyed, and 101 tiles remain.
	/// </summary>
	private void RemoveOldMessages()
	{
		int i = 0;
		while (_chatTiles.Count + _notifTiles.Count > ChatMessageLimit + i)
		{
			if (_chatTiles.Count > i)
			{
				BeachClubBaseChatTile bct = _chatTiles[i];
				if (bct is BeachClubHelpChatTile)
				{
					i++;
					continue;
				}
			}
			if (!PopTile(_chatTiles, i))
			{
				PopTile(_notifTiles);
			}
		}
		// The message of the oldest remaining chat tile marks where _chatMessages now starts, and
		// everything before it is dropped. With no chat tiles, chat messages are cleared and the
		// notification list is trimmed the same way, or also cleared if it has no tiles. If the
		// marker is not found by reference, nothing is trimmed.
		BeachClubBaseChatTile comparand = ((_chatTiles.Count > 0) ? _chatTiles[0] : null);
		List<AllianceChatMessage> targetMessages = _chatMessages;
		if (comparand == null)
		{
			_chatMessages.Clear();
			targetMessages = _notifMessages;
			comparand = ((_notifTiles.Count > 0) ? _notifTiles[0] : null);
			if (comparand == null)
			{
				_notifMessages.Clear();
				return;
			}
		}
		for (i = 0; i < targetMessages.Count; i++)
		{
			if (object.ReferenceEquals(targetMessages[i], comparand.Message))
			{
				targetMessages.RemoveRange(0, i);
				break;
			}
		}
	}

	/// <summary>
	/// Removes and destroys the tile at targetIndex. It returns false when the list is null or too
	/// short, which RemoveOldMessages uses to fall back to the notification list.
	/// </summary>
	private bool PopTile(List<BeachClubBaseChatTile> tiles, int targetIndex = 0)
	{
		if (tiles == null || tiles.Count <= targetIndex)
		{
			return false;
		}
		BeachClubBaseChatTile bct = tiles[targetIndex];
		tiles.RemoveAt(targetIndex);
		UnityEngine.Object.Destroy(bct.gameObject);
		return true;
	}

	private bool PopMessage(List<AllianceChatMessage> messages, int targetIndex = 0)
	{
		if (messages == null || messages.Count <= targetIndex)
		{
			return false;
		}
		messages.RemoveAt(targetIndex);
		return true;
	}

	/// <summary>
	/// Routes a message by its conversation's type. Chat messages may produce a tile. Notifications
	/// are cleaned up, and the player's own are dropped unless allowed. Only pending club requests
	/// get a tile; the rest are marked read. A dropped own notification or an unknown conversation
	/// type returns before RemoveOldMessages.
	/// </summary>
	private void HandleInboundMessage(AllianceChatMessage acm, List<AllianceChatMessage> messages, SVConversationInfo conversation)
	{
		AllianceChatConversationType type = AllianceChatManager.GetConversationType(conversation);
		BeachClubBaseChatTile bct = null;
		switch (type)
		{
		case AllianceChatConversationType.Chat:
			bct = CreateChatMessageTile(acm, messages);
			if (bct != null)
			{
				_chatTiles.Add(bct);
				// Names pad the counter to eight digits, with a_ for chat and b_ for
				// notifications. Example: count 42 gives a_chat_00000042. Compared as text, names
				// follow creation order, and chat names sort before notification names.
				bct.name = $"a_chat_{ChatTileCount:D8}";
				ChatTileCount++;
			}
			break;
		case AllianceChatConversationType.Notif:
			AllianceChatManager.CleanupNotif(acm);
			if (!AllianceChatManager.AllowSelfNotifications && acm.FromZid == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID))
			{
				return;
			}
			if (AllianceChatManager.IsClubRequestPending(acm))
			{
				bct = CreateNotifMessageTile(acm, messages);
			}
			else
			{
				AllianceChatManager.MarkNotificationAsRead(acm);
			}
			if (bct != null)
			{
				_notifTiles.Add(bct);
				bct.name = $"b_notif_{ChatTileCount:D8}";
				ChatTileCount++;
			}
			break;
		default:
			return;
		}
		RemoveOldMessages();
	}

	/// <summary>
	/// Lend replies, departures and message-of-the-day notices change state without creating a
	/// tile. Unknown types also return null.
	/// </summary>
	private BeachClubBaseChatTile CreateChatMessageTile(AllianceChatMessage acm, List<AllianceChatMessage> messages)
	{
		BeachClubBaseChatTile tile = null;
		switch (acm.Type)
		{
		case "chat":
			tile = CreateChatTile(acm);
			break;
		case "requestHero":
			tile = CreateHeroRequestTile(acm);
			break;
		case "guildBoost":
			tile = CreateBoostTile(acm);
			break;
		case "lendHero":
			HandleInboundMessage_LendHero(acm);
			break;
		case "playerJoined":
		case "playerKicked":
			tile = CreateSystemMessageTile(acm);
			break;
		case "playerLeft":
			break;
		case "newMotd":
			UpdateMotdFromMessage(acm);
			break;
		}
		return tile;
	}

	/// <summary>
	/// Returns null when notifications are disabled or this one is already read. Only social
	/// requests get a tile, and one that cannot be shown because the feature is off is marked read.
	/// </summary>
	private BeachClubBaseChatTile CreateNotifMessageTile(AllianceChatMessage acm, List<AllianceChatMessage> messages)
	{
		if (!AllianceChatManager.AllianceChatNotificationsEnabled() || AllianceChatManager.IsNotificationRead(acm))
		{
			return null;
		}
		BeachClubBaseChatTile bct = null;
		if (acm.Type == "notifSocialRequest")
		{
			if (SocialHelpManager.Instance.IsFeatureAvailable())
			{
				bct = CreateSocialRequestTile(acm);
			}
			else
			{
				AllianceChatManager.MarkNotificationAsRead(acm);
			}
		}
		return bct;
	}

	/// <summary>
	/// Only the first lend reply to a request marks its tile answered. The reply is already in
	/// _chatMessages, so the first one finds itself (same id) and goes on, while a second reply
	/// finds the earlier one and stops. Nothing happens when the request tile is gone.
	/// </summary>
	private void HandleInboundMessage_LendHero(AllianceChatMessage acm)
	{
		AllianceChatMessage existingLend = ValidLendForKnightRequest(acm.ReplyTo);
		if ((existingLend != null && existingLend.MessageID != acm.MessageID) || !TryGetChatTileById(acm.ReplyTo, out var source))
		{
			return;
		}
		if (source is BeachClubHelpChatTile)
		{
			((BeachClubHelpChatTile)source).MarkAsAnswered(acm);
		}
	}

	/// <summary>
	/// Each tile factory adds a prefab instance under the table and initialises its component.
	/// Messages from others play the receive sound, at most once per pass.
	/// </summary>
	private BeachClubChatTile CreateChatTile(AllianceChatMessage message)
	{
		GameObject go = NGUITools.AddChild(table.gameObject, ChatPrefab);
		BeachClubChatTile chatTile = go.GetComponent<BeachClubChatTile>();
		chatTile.Initialize(this, message);
		if (playSoundsOnInboundMessages && !message.FromMyself)
		{
			SVEngineNotifications.RaiseSound("sndCoopRecvMessage");
			playSoundsOnInboundMessages = false;
		}
		return chatTile;
	}

	/// <summary>
	/// System tiles play the sound even for the local player's own messages.
	/// </summary>
	private BeachClubSystemChatTile CreateSystemMessageTile(AllianceChatMessage acm)
	{
		GameObject go = NGUITools.AddChild(table.gameObject, SystemMessagePrefab);
		BeachClubSystemChatTile systemTile = go.GetComponent<BeachClubSystemChatTile>();
		systemTile.Initialize(this, acm);
		if (playSoundsOnInboundMessages)
		{
			SVEngineNotifications.RaiseSound("sndCoopRecvMessage");
			playSoundsOnInboundMessages = false;
		}
		return systemTile;
	}

	private AllianceChatSocialBuyTile CreateSocialBuyTile(AllianceChatMessage message)
	{
		GameObject go = NGUITools.AddChild(table.gameObject, SocialBuyPrefab);
		AllianceChatSocialBuyTile socialBuyTile = go.GetComponent<AllianceChatSocialBuyTile>();
		socialBuyTile.SetMessage(message);
		if (playSoundsOnInboundMessages && !message.FromMyself)
		{
			SVEngineNotifications.RaiseSound("sndCoopRecvMessage");
			playSoundsOnInboundMessages = false;
		}
		return socialBuyTile;
	}

	/// <summary>
	/// The payload is deserialised into the help request that the tile shows.
	/// </summary>
	private BeachClubHelpChatTile CreateSocialRequestTile(AllianceChatMessage message)
	{
		SocialHelpRequest helpData = new SocialHelpRequest();
		helpData.Deserialize(message.Payload);
		GameObject go = NGUITools.AddChild(table.gameObject, SocialHelpPrefab);
		BeachClubHelpChatTile socialReqTile = go.GetComponent<BeachClubHelpChatTile>();
		socialReqTile.Initialize(this, message, helpData);
		if (playSoundsOnInboundMessages && !message.FromMyself)
		{
			SVEngineNotifications.RaiseSound("sndCoopRecvMessage");
			playSoundsOnInboundMessages = false;
		}
		return socialReqTile;
	}

	/// <summary>
	/// The payload must name an inventory item in the proto database. Otherwise no tile is made,
	/// though the message stays in the list.
	/// </summary>
	private BeachClubSystemChatTile CreateBoostTile(AllianceChatMessage message)
	{
		ProtoInventoryItem powerupProto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(message.Payload);
		if (powerupProto != null)
		{
			GameObject go = NGUITools.AddChild(table.gameObject, SystemMessagePrefab);
			BeachClubSystemChatTile boostTile = go.GetComponent<BeachClubSystemChatTile>();
			boostTile.Initialize(this, message);
			if (playSoundsOnInboundMessages && !message.FromMyself)
			{
				SVEngineNotifications.RaiseSound("sndCoopRecvMessage");
				playSoundsOnInboundMessages = false;
			}
			return boostTile;
		}
		return null;
	}

	private BeachClubHelpChatTile CreateHeroRequestTile(AllianceChatMessage message)
	{
		GameObject go = NGUITools.AddChild(table.gameObject, NeedHeroPrefab);
		BeachClubHelpChatTile needHeroTile = go.GetComponent<BeachClubHelpChatTile>();
		needHeroTile.Initialize(this, message);
		if (playSoundsOnInboundMessages && !message.FromMyself)
		{
			SVEngineNotifications.RaiseSound("sndCoopRecvMessage");
			playSoundsOnInboundMessages = false;
		}
		return needHeroTile;
	}

	/// <summary>
	/// Requests only while the player holds fewer knights than allowed. SendKnightRequest adds the
	/// cooldown check.
	/// </summary>
	public void OnRequestKnightClicked()
	{
		if (AllianceKnightsManager.NumKnights < AllianceKnightsManager.MaxKnightsAllowed)
		{
			SendKnightRequest();
		}
	}

	/// <summary>
	/// The field is cleared only when a send was started.
	/// </summary>
	public void OnInputSubmitted()
	{
		if (!(InputField == null) && SendTextMessage(InputField.value))
		{
			InputField.value = string.Empty;
		}
	}

	public void OnChatButtonClicked()
	{
	}

	public void OnUnitySendChatFromDialog(string text)
	{
	}

	private void OpenAboutDialog()
	{
		HelpingHandDialog dialog = SVUIManager.Instance.OpenCustomDialog<HelpingHandDialog>();
		if (dialog != null)
		{
			dialog.Setup(this, unityTreatment: false);
		}
	}

	/// <summary>
	/// Returns true once the send starts, not when it succeeds. The field is cleared before sending
	/// and again in the callback.
	/// </summary>
	private bool SendTextMessage(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}
		if (chatConversationInfo != null)
		{
			AllianceChatMessage acm = new AllianceChatMessage("chat");
			acm.Text = text;
			if (InputField != null)
			{
				InputField.value = string.Empty;
			}
			SendMessage(acm, delegate(string errorMessage)
			{
				// The callback can run after the panel is destroyed. Unity's equality reports a
				// destroyed object as null, so the callback stops here.
				if (this == null)
				{
					return;
				}
				if (errorMessage != null)
				{
					ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "AllianceChatPanel_FailedToSendMessage"), 5f);
				}
				else
				{
					SVEngineNotifications.RaiseSound("sndCoopSendMessage");
				}
				// Reached on success and failure alike.
				AllianceManager.RaiseAllianceSendChat();
				if (InputField != null)
				{
					InputField.value = string.Empty;
				}
			});
			return true;
		}
		return false;
	}

	/// <summary>
	/// The request time is recorded before sending so the cooldown starts at once. It is reset if
	/// the send fails.
	/// </summary>
	private void SendKnightRequest()
	{
		if (chatConversationInfo != null && AllianceKnightsManager.CanRequestKnights)
		{
			AllianceChatMessage acm = new AllianceChatMessage("requestHero");
			_requestingKnight = true;
			AllianceKnightsManager.SetLastKnightRequestTime();
			SendMessage(acm, delegate(string errorMessage)
			{
				if (string.IsNullOrEmpty(errorMessage))
				{
					SVGameManager.RequestSaveUserBlob();
					SVEngineNotifications.RaiseSound("sndCoopSendMessage");
					AllianceManager.RaiseAllianceRequestHero();
				}
				else
				{
					AllianceKnightsManager.ReSetLastKnightRequestTime();
					ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "AllianceChatPanel_FailedToSendRequest"), 5f);
				}
				// Saving, sound and the manager event run even if the panel is gone; only the
				// panel's own fields are guarded.
				if (!(this == null))
				{
					_requestingKnight = false;
					NotifyPropertyChanged("CanRequestKnights");
					NotifyPropertyChanged("RequestKnightLabel");
				}
			});
		}
	}

	/// <summary>
	/// The tile is remembered so that SendHelpingHand can answer it.
	/// </summary>
	public void OnLendClicked(BeachClubBaseChatTile tile)
	{
		_focusedKnightRequestTile = tile;
		HelpingHandDialog dialog = SVUIManager.Instance.OpenCustomDialog<HelpingHandDialog>();
		if (dialog != null)
		{
			dialog.Setup(this, unityTreatment: true);
		}
	}

	/// <summary>
	/// Does nothing, and never calls callback, when no request is focused or the request already
	/// has a lend. Otherwise it builds a lend reply, opens a waiting dialog, subscribes the
	/// response handler and starts a five-second timeout. A matching response, a send error or the
	/// timeout ends the wait; once one has cleared the dialog field, the timeout coroutine does
	/// nothing.
	/// </summary>
	public void SendHelpingHand(string type, Action<string> callback = null)
	{
		if (!(_focusedKnightRequestTile != null) || ValidLendForKnightRequest(_focusedKnightRequestTile.Message.MessageID) != null)
		{
			return;
		}
		long timestamp = SVTime.CurrentUnix();
		AllianceManager.RaiseAllianceLendHero(_focusedKnightRequestTile.Message.FromPlayerId);
		AllianceChatMessage knightMessage = new AllianceChatMessage("lendHero");
		knightMessage.ReplyTo = _focusedKnightRequestTile.Message.MessageID;
		knightMessage.ToPlayerId = _focusedKnightRequestTile.Message.FromPlayerId;
		knightMessage.LendHeroId = type;
		knightMessage.LendTimestamp = timestamp;
		SocialManager manager = SocialManager.Instance;
		if (manager != null)
		{
			_lastEdictDestinationFriend = manager.GetFriendByPID(_focusedKnightRequestTile.Message.FromPlayerId);
		}
		// Subscribed before sending, so a reply seen in any later polling pass gets checked.
		this.OnConversationUpdateComplete += OnResponseReceivedAfterKnightLendSent;
		_knightSendWaitingDialog = SVGenericMultifunctionDialog.OpenLocalized("AllianceChatPanel_SendKnightWaitTitle", "AllianceChatPanel_SendKnightWaitBody", "AllianceChatPanel_SendKnightDone");
		_knightSendWaitingDialog.SwitchToWaiting();
		SendMessage(knightMessage, delegate(string errorMessage)
		{
			if (this == null)
			{
				return;
			}
			if (errorMessage != null)
			{
				SVDebugLog.SplunkLogSampled("SendHelpingHand error: " + errorMessage);
				DisplayKnightSendError();
			}
			else
			{
				SVEngineNotifications.RaiseSound("sndCoopSendHelpingHand");
			}
			callback?.Invoke(errorMessage);
		});
		StartCoroutine(KnightSendTimeoutCoroutine());
	}

	/// <summary>
	/// A dialog still waiting after five seconds counts the lend as failed. The handler is
	/// unsubscribed, so a late reply no longer updates the dialog.
	/// </summary>
	private IEnumerator KnightSendTimeoutCoroutine()
	{
		yield return new WaitForSeconds(5f);
		if (_knightSendWaitingDialog != null)
		{
			DisplayKnightSendError();
		}
	}

	/// <summary>
	/// Unsubscribes the handler and turns the waiting dialog into an error. Because the field is
	/// then cleared, later calls only unsubscribe.
	/// </summary>
	private void DisplayKnightSendError()
	{
		this.OnConversationUpdateComplete -= OnResponseReceivedAfterKnightLendSent;
		if (_knightSendWaitingDialog != null)
		{
			_knightSendWaitingDialog.SetLocKeys("AllianceChatPanel_SendKnightFailureTitle", "AllianceChatPanel_SendKnightErrorBody", "AllianceChatPanel_SendKnightDone");
			_knightSendWaitingDialog.SwitchToReady();
			_knightSendWaitingDialog = null;
			SVDebugLog.SplunkLogSampled("SendHelpingHand error: DisplayKnightSendError");
		}
	}

	/// <summary>
	/// Looks at the first lend reply to the focused request in _chatMessages. With no reply yet,
	/// the handler stays subscribed. If that first reply is the local player's, the lend succeeded
	/// and rewards, achievement flags, a push notification and a save follow. If another player
	/// answered first, the dialog shows failure.
	/// </summary>
	private void OnResponseReceivedAfterKnightLendSent()
	{
		AllianceChatMessage responseMessage = null;
		bool responseFound = false;
		foreach (AllianceChatMessage acm in _chatMessages)
		{
			if (acm.Type == "lendHero" && acm.ReplyTo == _focusedKnightRequestTile.Message.MessageID)
			{
				if (acm.FromPlayerId == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID))
				{
					responseMessage = acm;
				}
				responseFound = true;
				break;
			}
		}
		if (!responseFound)
		{
			return;
		}
		this.OnConversationUpdateComplete -= OnResponseReceivedAfterKnightLendSent;
		// The reply found above is the first lend for the request, so this id comparison holds
		// whenever responseMessage is set.
		if (responseMessage != null && ValidLendForKnightRequest(responseMessage.ReplyTo).MessageID == responseMessage.MessageID)
		{
			if (_knightSendWaitingDialog != null)
			{
				_knightSendWaitingDialog.SetLocKeys("AllianceChatPanel_SendKnightSuccessTitle", "AllianceChatPanel_SendKnightSuccessBody", "AllianceChatPanel_SendKnightDone");
			}
			PushNotificationManager manager = PushNotificationManager.Instance;
			if (manager != null && _lastEdictDestinationFriend != null)
			{
				SocialManager localInstance = SocialManager.Instance;
				if (localInstance != null && !string.IsNullOrEmpty(localInstance.FarmName))
				{
					// Sent only when the recipient was found as a friend and the local player has
					// a farm name, which fills the friendName parameter.
					manager.PushNotification(_lastEdictDestinationFriend.SNZID, 1403900831, _lastEdictDestinationFriend.LanguageLocale, "App", "knight_sent_notif", new Dictionary<string, object> { { "friendName", localInstance.FarmName } }, "co-op_farm_hand_sent");
				}
			}
			AllianceManager.TrackDonatedKnight(null);
			InventoryHelper.Flags.Add("donatedTotal", 1, "Achievements");
			// One counter tracks all donations and one tracks each hero id. Example: hero id h1
			// counts under donatedh1.
			InventoryHelper.Flags.Add("donated" + responseMessage.LendHeroId, 1, "Achievements");
			// Rewards spray from the request tile's screen position, projected to the ground.
			Vector3 screenTop = UICamera.currentCamera.WorldToScreenPoint(_focusedKnightRequestTile.transform.position);
			SVUIManager.Instance.SprayDoobersForResource("xp", 5, 1, SVTouchManager.GroundPositionFromScreen(screenTop), 0f, 0);
			SVGameManager.RequestSaveUserBlob();
			if (_knightSendWaitingDialog != null)
			{
				_knightSendWaitingDialog.Close();
			}
		}
		else if (_knightSendWaitingDialog != null)
		{
			_knightSendWaitingDialog.SetLocKeys("AllianceChatPanel_SendKnightFailureTitle", "AllianceChatPanel_SendKnightFailureBody", "AllianceChatPanel_SendKnightDone");
			_knightSendWaitingDialog.SwitchToReady();
		}
		_lastEdictDestinationFriend = null;
		_knightSendWaitingDialog = null;
	}

	/// <summary>
	/// Creates five single-xp doobers at the request tile, 0.1 seconds apart.
	/// </summary>
	private IEnumerator GrantHeroLendDoobers()
	{
		int rewardAmount = 5;
		for (int j = 0; j < rewardAmount; j++)
		{
			UIDoober.Create("xp", 1, _focusedKnightRequestTile.transform.position, "GuildLendReward");
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// The newest id drives the badge, and the player's own notice counts as seen at once. For
	/// another author's notice the club is refreshed. If the editor is open, a dialog says someone
	/// else changed the message, and its button closes the editor.
	/// </summary>
	private void UpdateMotdFromMessage(AllianceChatMessage acm)
	{
		// Notices older than the last one seen are ignored; one with the same id still passes.
		if (acm.MessageID < AllianceManager.LastSeenMotdMessageId)
		{
			return;
		}
		_newestMotdMessageID = acm.MessageID;
		if (acm.FromMyself)
		{
			AllianceManager.LastSeenMotdMessageId = _newestMotdMessageID;
		}
		else if (!(AllianceManager.CurrentAlliance == null))
		{
			AllianceManager.CurrentAlliance.Refresh(delegate(CallbackArgs res)
			{
				if (res.Result == Result.Success)
				{
					if (ShowMotdEdit)
					{
						SVGenericMultifunctionDialog mfd = SVGenericMultifunctionDialog.OpenLocalized("AllianceChatPanel_MOTD_Title", "AllianceChatPanel_MOTD_Updating");
						if (mfd != null)
						{
							mfd.SetLocKeys("AllianceChatPanel_MOTD_Title", "AllianceChatPanel_MOTD_OtherUpdate", "Okay");
							mfd.SetButtonCallbacks(delegate
							{
								mfd.Close();
								ToggleEditMotd();
							});
							mfd.SwitchToReady();
						}
					}
					NotifyPropertyChanged("ShowNewMotdBadge");
					NotifyPropertyChanged("CanShowMotdEdit");
				}
			});
		}
	}

	/// <summary>
	/// Opening the editor marks the newest notice as seen, which clears the badge. In both
	/// directions the field and author are reloaded.
	/// </summary>
	public void ToggleEditMotd()
	{
		ShowMotdEdit = !ShowMotdEdit;
		if (ShowMotdEdit)
		{
			AllianceManager.LastSeenMotdMessageId = _newestMotdMessageID;
			NotifyPropertyChanged("ShowNewMotdBadge");
		}
		RefreshMotdContents();
	}

	/// <summary>
	/// Only records a pending change when the text differs from the stored one, switching the
	/// author properties to the local player. Saving happens in OnMotdSave.
	/// </summary>
	public void OnMotdInputSubmit()
	{
		if (MotdInputField.value != AllianceManager.CurrentAlliance.Motd)
		{
			_changingMotd = true;
			NotifyPropertyChanged("BeachClubMotdAuthorAsFriend");
			NotifyPropertyChanged("BeachClubMotdAuthorName");
			NotifyPropertyChanged("BeachClubMotdAuthorRole");
			NotifyPropertyChanged("BeachClubMotdTimestamp");
		}
	}

	/// <summary>
	/// Clears the pending-change flag and reloads text and author from the club. An empty stored
	/// message leaves the field unchanged. The author is the local player or a known friend, or is
	/// fetched asynchronously, in which case the name properties are notified again when the fetch
	/// returns.
	/// </summary>
	public void RefreshMotdContents()
	{
		_changingMotd = false;
		if (AllianceManager.CurrentAlliance != null)
		{
			if (MotdInputField != null && !string.IsNullOrEmpty(AllianceManager.CurrentAlliance.MotdMessage))
			{
				MotdInputField.value = AllianceManager.CurrentAlliance.MotdMessage;
			}
			string motdAuthorId = AllianceManager.CurrentAlliance.MotdAuthorId;
			if (!string.IsNullOrEmpty(motdAuthorId))
			{
				if (motdAuthorId == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID))
				{
					_motdLastAuthor = SocialManager.Instance.PlayerAsFriend;
				}
				else
				{
					_motdLastAuthor = SocialManager.Instance.GetFriendByPID(motdAuthorId);
					if (_motdLastAuthor == null)
					{
						SocialManager.Instance.GetGameDataForFriends(new List<string> { motdAuthorId }, delegate
						{
							_motdLastAuthor = SocialManager.Instance.GetFriendByPID(motdAuthorId);
							NotifyPropertyChanged("BeachClubMotdAuthorAsFriend");
							NotifyPropertyChanged("BeachClubMotdAuthorName");
						});
					}
				}
				NotifyPropertyChanged("BeachClubMotdAuthorAsFriend");
				NotifyPropertyChanged("BeachClubMotdAuthorName");
				NotifyPropertyChanged("BeachClubMotdAuthorRole");
				NotifyPropertyChanged("BeachClubMotdTimestamp");
			}
		}
	}

	/// <summary>
	/// The stored string is the text with every '|' removed, followed by '|', the player id, '|'
	/// and the server time, so only the two appended separators remain. Example: "Hi|all" from
	/// player 7 at time 500 becomes "Hiall|7|500".
	/// </summary>
	public void OnMotdSave()
	{
		if (AllianceManager.CurrentAlliance == null || MotdInputField == null)
		{
			return;
		}
		string allianceId = AllianceManager.CurrentAlliance.Id;
		string motdMessage = MotdInputField.value;
		motdMessage = motdMessage.Replace("|", string.Empty);
		motdMessage += "|";
		motdMessage += SVGameManager.PlayerID;
		motdMessage += "|";
		motdMessage += NetStatus.ServerTime;
		SVGenericMultifunctionDialog localMfd = SVGenericMultifunctionDialog.OpenLocalized("AllianceChatPanel_MOTD_Title", "AllianceChatPanel_MOTD_Updating");
		localMfd.SwitchToWaiting();
		// On success the editor closes, a newMotd notice is sent to the club's chat, and the edit
		// is counted. The dialog then reports success or failure. The club id was read before the
		// call.
		AllianceManager.UpdateAllianceMotd(motdMessage, delegate(CallbackArgs<GuildDataModel> res)
		{
			bool success = res.Result == Result.Success;
			if (success)
			{
				ToggleEditMotd();
				AllianceManager.SendCustomMessageToChat(allianceId, new AllianceChatMessage("newMotd"));
				StatManager.Instance.TrackCount("hud_clicks", "social", "beach_club", "message_update", BeachClubMotdAuthorRole.ToLower());
			}
			if (localMfd != null)
			{
				localMfd.SetLocKeys("AllianceChatPanel_MOTD_Title", success ? "AllianceAR_Success" : "AllianceAR_Failure", "Okay");
				localMfd.SetButtonCallbacks(delegate
				{
					localMfd.Close();
				});
				localMfd.SwitchToReady();
			}
		});
	}

	public void OnMotdChanged()
	{
		NotifyPropertyChanged("SaveMotdButtonEnabled");
	}

	public string ClubName
	{
		get
		{
			if (AllianceManager.CurrentAlliance == null)
			{
				return string.Empty;
			}
			return AllianceManager.CurrentAlliance.Name;
		}
	}

	/// <summary>
	/// Falls back to a default flag icon when there is no club or the club has no banner.
	/// </summary>
	public string ClubIcon
	{
		get
		{
			string icon = "alliancesFlag_01_maxi";
			if (AllianceManager.CurrentAlliance != null && !string.IsNullOrEmpty(AllianceManager.CurrentAlliance.BannerIcon))
			{
				icon = AllianceManager.CurrentAlliance.BannerIcon;
			}
			return icon;
		}
	}

	public bool CanRequestKnights => AllianceKnightsManager.CanRequestKnights;

	public string ChatTitle => ZLoc.T2("Dialogs", "AllianceChatPanel_ClubNameTitle", "clubName", ClubName);

	/// <summary>
	/// Three states: the knight maximum is reached, the cooldown is running (its remaining seconds
	/// are formatted), or a request is possible.
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public string RequestKnightLabel
	{
		get
		{
			if (!CanRequestKnights)
			{
				if (AllianceKnightsManager.NumKnights >= AllianceKnightsManager.MaxKnightsAllowed)
				{
					return ZLoc.T2("Dialogs", "AllianceChatPanel_KnightRequestMax");
				}
				int knightCdTime = AllianceKnightsManager.SecondsUntilCanRequestKnights;
				return ZLoc.T2("Dialogs", "AllianceChatPanel_KnightCountdown", "time", SVTime.SecondsAsFormattedString(knightCdTime, 2, "dhms%"));
			}
			return ZLoc.T2("Dialogs", "AllianceChatPanel_RequestHero");
		}
	}

	public bool IsUnity => false;

	/// <summary>
	/// Notifies only when the value actually changes.
	/// </summary>
	public bool ShowMotdEdit
	{
		get
		{
			return _showMotdEdit;
		}
		set
		{
			if (_showMotdEdit != value)
			{
				_showMotdEdit = value;
				NotifyPropertyChanged("ShowMotdEdit");
			}
		}
	}

	/// <summary>
	/// Moderators and leaders always see the message section; other members see it only when a
	/// message exists.
	/// </summary>
	public bool CanShowMotdEdit => CanEditMotd || (AllianceManager.CurrentAlliance != null && !string.IsNullOrEmpty(AllianceManager.CurrentAlliance.MotdMessage));

	public string BeachClubMotdAuthorName
	{
		get
		{
			if (BeachClubMotdAuthorAsFriend != null)
			{
				return BeachClubMotdAuthorAsFriend.FarmName;
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// While a change is pending, the role is the local player's. Otherwise it is the stored
	/// author's role in the current club, and it is empty for ordinary members, authors who are not
	/// members, or when there is no club.
	/// </summary>
	public string BeachClubMotdAuthorRole
	{
		get
		{
			string roleStr = string.Empty;
			if (AllianceManager.CurrentAlliance == null)
			{
				return roleStr;
			}
			if (_changingMotd)
			{
				if (AllianceManager.CurrentAlliance.LocalPlayerIsLeader)
				{
					roleStr = ZLoc.T2("Dialogs", "RichProfile_Guild_Leader");
				}
				else if (AllianceManager.CurrentAlliance.LocalPlayerIsModerator)
				{
					roleStr = ZLoc.T2("Dialogs", "RichProfile_Guild_Moderator");
				}
			}
			else if (BeachClubMotdAuthorAsFriend != null)
			{
				AllianceMemberInfo info = AllianceManager.CurrentAlliance.GetMemberByPid(BeachClubMotdAuthorAsFriend.PlayerID);
				if (info != null)
				{
					if (info.IsLeader)
					{
						roleStr = ZLoc.T2("Dialogs", "RichProfile_Guild_Leader");
					}
					else if (info.IsModerator)
					{
						roleStr = ZLoc.T2("Dialogs", "RichProfile_Guild_Moderator");
					}
				}
			}
			return roleStr;
		}
	}

	public Friend BeachClubMotdAuthorAsFriend
	{
		get
		{
			if (_changingMotd)
			{
				return SocialManager.Instance.PlayerAsFriend;
			}
			return _motdLastAuthor;
		}
	}

	/// <summary>
	/// Empty while a change is pending or when there is no club.
	/// </summary>
	public string BeachClubMotdTimestamp
	{
		get
		{
			if (_changingMotd || AllianceManager.CurrentAlliance == null)
			{
				return string.Empty;
			}
			return AllianceManager.CurrentAlliance.MotdTimestamp;
		}
	}

	public bool CanEditMotd
	{
		get
		{
			if (AllianceManager.CurrentAlliance == null)
			{
				return false;
			}
			return AllianceManager.CurrentAlliance.LocalPlayerIsModerator || AllianceManager.CurrentAlliance.LocalPlayerIsLeader;
		}
	}

	/// <summary>
	/// True when a notice newer than the last one viewed has arrived in this panel.
	/// </summary>
	public bool ShowNewMotdBadge => _newestMotdMessageID > AllianceManager.LastSeenMotdMessageId;

	/// <summary>
	/// Saving is blocked only when both the field and the stored message are empty, so clearing an
	/// existing message can still be saved.
	/// </summary>
	public bool SaveMotdButtonEnabled
	{
		get
		{
			if (MotdInputField == null)
			{
				return false;
			}
			if (AllianceManager.CurrentAlliance == null)
			{
				return false;
			}
			if (string.IsNullOrEmpty(MotdInputField.value) && string.IsNullOrEmpty(AllianceManager.CurrentAlliance.MotdMessage))
			{
				return false;
			}
			return true;
		}
	}
}
