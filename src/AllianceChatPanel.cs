/*
 * Shows an alliance's chat and notification conversations as tiles in one scrolling NGUI table,
 * and sends chat text, hero requests and hero lends from it. Start builds one cursor for each
 * conversation. Each frame, Update reads new messages from both cursors through UpdateMessages.
 * That method wraps each message, drops repeats, builds a tile by message type, trims old tiles
 * and marks the layout dirty, and LateUpdate then repositions and scrolls the table. The message
 * lists (_chatMessages, _notifMessages) run alongside the tile lists (_chatTiles, _notifTiles),
 * but some message types get no tile. Sends are asynchronous and their callbacks restore the UI.
 * The lend flow ends when OnConversationUpdateComplete shows the player's own lend reply, or when
 * a 5 second timeout fires.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Wellezo.Core.Util;
using Legacy.Wellezo.Zdk.ZLocalization;


/// <summary>
/// Awake subscribes to four static events and OnDestroy removes the same four, so a destroyed panel
/// gets no further callbacks.
/// </summary>
public class AllianceChatPanel : SVDialog
{
	public UIScrollView draggablePanel;
	public UITable table;
	public UIInput InputField;
	/// <summary>
	/// ShiftDraggablePanelPosition adds this value to the scroll view's local y while coopEventInfo
	/// is active; with the default 10, y = 40 becomes 50.
	/// </summary>
	public float draggablePanelOffset = 10;
	public Transform DooberAnchor;
	public GameObject SendMessageContainer;
	public GameObject SendingMessageContainer;
	public Transform FarmHandAnchor_Centered;
	public Transform FarmHandAnchor_Right;
	public Transform FarmHandButtonContainer;
	public GameObject sendingRequestContainer;
	public UIButton requestKnightButton;
	public SVLocLabel requestKnightButtonLabel;
	public GameObject coopEventInfo;
	public UISprite requestKnightSprite;
	public SVButtonCallDelegate RequestHeroDelegate;
	public SVButtonCallDelegate SendMessageDelegate;
	public SVButtonCallDelegate GoToMyAlliance;
	public GameObject SystemMessagePrefab;
	public GameObject ChatPrefab;
	public GameObject SocialBuyPrefab;
	public GameObject SocialHelpPrefab;
	public GameObject NeedHeroPrefab;
	public GameObject GenericMessageTilePrefab;
	public GameObject ContextMenuAnchor;
	public GameObject ContextMenuPrefab;
	public GameObject Spinner;
	public GameObject YouAreAlone;

	
	private const string lsErrorTitle = "AllianceError_Title";
	private const string lsOK = "AllianceCommon_OK";
	private const string lsLentHero = "AllianceChatPanel_LentHero";
	/// <summary>
	/// Cap on chat and notification tiles counted together, enforced by RemoveOldMessages; hero
	/// request tiles are skipped when trimming, so each one lets the total go one past the cap.
	/// </summary>
	private static int ChatMessageLimit = 100;
		
	/// <summary>
	/// The two conversation/cursor pairs are assigned only in Start, and only when every
	/// conversation is valid; while chatMessageCursor is null, Update returns early and the panel
	/// stays inert.
	/// </summary>
	private SVConversationInfo chatConversationInfo;
	private SVConversationMessageCursor chatMessageCursor;
	private SVConversationInfo notifConversationInfo;
	private SVConversationMessageCursor notifMessageCursor;
	
	/// <summary>
	/// Availability seen on the last check; UpdateKnightRequestButton compares it with the live
	/// value to notice a switch.
	/// </summary>
	private bool _isKnightRequestAvailable = true;
	/// <summary>
	/// True while a hero request is in flight; Update skips the button refresh so the hidden button
	/// is not changed under the sending indicator.
	/// </summary>
	private bool _requestingKnight = false;

	/// <summary>
	/// Both lists stay null until Start and hold messages in arrival order; lendHero and playerLeft
	/// messages are kept here but get no tile.
	/// </summary>
	private List<AllianceChatMessage> _chatMessages = null;
	private List<AllianceChatMessage> _notifMessages = null;

	/// <summary>
	/// The request tile whose lend button was pressed last; SendHelpingHand and
	/// OnResponseReceivedAfterKnightLendSent both read its message.
	/// </summary>
	private AllianceChatTile _focusedKnightRequestTile = null;	
	
	/// <summary>
	/// Non-null only while a lend waits for confirmation; whichever of error, timeout or response
	/// handles it first sets it to null, so the others then do nothing with it.
	/// </summary>
	private SVGenericMultifunctionDialog _knightSendWaitingDialog = null;

	private Friend _lastEdictDestinationFriend = null;
	
	/// <summary>
	/// Set when tiles change and cleared in LateUpdate, so the table repositions once per frame
	/// after all of that frame's tiles exist.
	/// </summary>
	private bool _isLayoutDirty = false;
	
	private bool _shouldScrollToNewest = false;
	/// <summary>
	/// Starts false so the first UpdateMessages pass loads its backlog silently; each pass sets it
	/// true at its end, and each tile factory clears it after raising a sound, so one batch raises
	/// at most one receive sound.
	/// </summary>
	private bool playSoundsOnInboundMessages = false;
	/// <summary>
	/// Set when the player is kicked; Update stops doing work from then on.
	/// </summary>
	private bool closing = false;
	/// <summary>
	/// One counter shared by chat and notification tiles and zero-padded to eight digits, so tile
	/// 12 is named "a_chat_00000012" and names within a prefix sort in arrival order.
	/// </summary>
	private int ChatTileCount;
	private List<AllianceChatTile> _chatTiles = new List<AllianceChatTile>(0);
	private List<AllianceChatTile> _notifTiles = new List<AllianceChatTile>(0);
	
	/// <summary>
	/// Raised once for each UpdateMessages pass that added at least one message; the lend flow
	/// subscribes to it for a short time.
	/// </summary>
	public event Action OnConversationUpdateComplete;
	
	public override void Awake()
	{
		base.Awake();
		
		AllianceManager.KickedFromAlliance += new System.Action(AllianceManager_KickedFromAlliance);
		AllianceKnightsManager.KnightReceived += new AllianceKnightsManager.KnightReceivedHandler(AllianceKnightsManager_KnightReceived);
		AllianceChatController.ConversationChanged += new Action<AllianceChatConversationType>(OnConversationChanged);
		SVConversationInfo.OnConversationMessageReceived += new SVConversationInfo.ConversationMessageReceived(SVConversationInfo_OnConversationMessageReceived);
	}

	/// <summary>
	/// Runs Update at once when a message arrives instead of waiting for the next frame; Update's
	/// guards still apply.
	/// </summary>
	private void SVConversationInfo_OnConversationMessageReceived(SVConversationMessage message)
	{
		Update();
	}
	
	/// <summary>
	/// The closing flag makes repeated kick events close the community dialog only once.
	/// </summary>
	private void AllianceManager_KickedFromAlliance()
	{
		if (this.closing)
		{
			return;
		}
		this.closing = true;
		CommunityDialog.Instance.Close();
	}
	
	private void AllianceKnightsManager_KnightReceived(string heroProtoId, string senderId, string playerName)
	{
		if (this.playSoundsOnInboundMessages)
		{
			SVEngineNotifications.RaiseSound("sndCoopRecvHelpingHand", null);
		}
	}

	protected override void OnDestroy()
	{
		AllianceManager.KickedFromAlliance -= new System.Action(AllianceManager_KickedFromAlliance);
		AllianceKnightsManager.KnightReceived -= new AllianceKnightsManager.KnightReceivedHandler(AllianceKnightsManager_KnightReceived);
		AllianceChatController.ConversationChanged -= new Action<AllianceChatConversationType>(OnConversationChanged);
		SVConversationInfo.OnConversationMessageReceived -= new SVConversationInfo.ConversationMessageReceived(SVConversationInfo_OnConversationMessageReceived);
		base.OnDestroy();
	}
	
	/// <summary>
	/// Only notification changes mark the layout dirty here; chat messages come in through the
	/// cursor in Update.
	/// </summary>
	private void OnConversationChanged(AllianceChatConversationType type)
	{
		if (type == AllianceChatConversationType.Notif)
		{
			_isLayoutDirty = true;
		}
	}

	private void Start()
	{
		// Skips setup outside play mode.
		if (!Application.isPlaying)
		{
			return;
		}
		
		// Asks the current alliance to refresh; the alone check in UpdateMessages reads its
		// MemberCount.
		if (AllianceManager.CurrentAlliance != null)
		{
			AllianceManager.CurrentAlliance.Refresh(null);
		}

		if (sendingRequestContainer != null)
		{
			sendingRequestContainer.SetActive(false);
		}

		// Cursors, input text and button handlers are set up only when every conversation is valid
		// and a notification conversation exists; otherwise the panel shows nothing from the
		// conversations.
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
			if (RequestHeroDelegate != null)
			{
				RequestHeroDelegate.OnActivateMethod += new SVButtonCallDelegate.OnActivate(this.OnRequestKnightClicked);
			}
			if (SendMessageDelegate != null)
			{
				SendMessageDelegate.OnActivateMethod += new SVButtonCallDelegate.OnActivate(this.OnSendClicked);
			}
			if (GoToMyAlliance != null)
			{
				GoToMyAlliance.Clicked += new SVButtonCallDelegate.OnActivate(this.GoToMyAlliance_Clicked);
			}
			ToggleRequestKnightButton(_isKnightRequestAvailable);
			// Starts in the idle send state, with the send UI shown, the sending indicator hidden
			// and the input empty.
			SetSendMessageState(false);
		}
		
		// Reads the notification count during Start; the notification pass never marks messages
		// read, so this count is not reduced by this panel.
		int newMessageCount = AllianceChatManager.GetNewMessageCount(AllianceChatConversationType.Notif);
		StatManager.Instance.TrackCount("hud_clicks", "social", "socialbuy_claim", "view", newMessageCount);
		
		if (FarmHandButtonContainer != null)
		{
			// When social buy is active the lend button container moves to the right anchor,
			// otherwise to the centred one; zeroing localPosition places it exactly on that
			// anchor.
			Transform containerAnchor = SocialBuyManager.IsSocialBuyActive() ? FarmHandAnchor_Right : FarmHandAnchor_Centered;
			
			if (containerAnchor != null)
			{
				FarmHandButtonContainer.parent = containerAnchor;
				FarmHandButtonContainer.localPosition = Vector3.zero;
			}
		}
	}

	private void GoToMyAlliance_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		// Closes this dialog before opening the alliance manager in its Join view.
		CloseDialog(false, false);
		AllianceManager.OpenManagerOrLockedDialog(false, null, BeachClubDialog.ViewState.Join);
	}
	
	/// <summary>
	/// Guards run in order: play mode, closing, valid conversations and cursor, then connectivity.
	/// Losing connectivity closes the community dialog and shows a toaster for 5 seconds.
	/// </summary>
	private void Update()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		
		if (closing)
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
			ToasterHelper.ShowMDSToaster(5.0f);
			return;
		}

		// Refreshes the request button only when all three widgets exist and no request is being
		// sent.
		if (this.requestKnightButton != null && this.requestKnightButtonLabel != null && this.requestKnightSprite != null && !_requestingKnight)
		{
			UpdateKnightRequestButton(false);
		}
		
		
		// Shows the message area every frame; UpdateMessages hides it again while the alliance has
		// fewer than two members.
		MessageAreaSetActive(true);
		if (table != null && table.gameObject.activeSelf)
		{
			// The chat pass marks messages read up to the last one it received; the notification
			// pass does not.
			UpdateMessages(chatConversationInfo, chatMessageCursor, _chatMessages, true);
			UpdateMessages(notifConversationInfo, notifMessageCursor, _notifMessages, false);
		}
	}
	
	/// <summary>
	/// _chatTiles is in arrival order, so the first hero tile found is the oldest request; with
	/// none found, ScrollToTile returns without scrolling.
	/// </summary>
	public void ScrollToOldestRequest()
	{
		AllianceChatTile requestTile = null;
		for (int i = 0; i < _chatTiles.Count; i++)
		{
			AllianceChatTile tile = _chatTiles[i];
			AllianceChatHeroTile heroTile = tile as AllianceChatHeroTile;
			if(heroTile == null)
			{
				continue;
			}
			requestTile = tile;
			break;
		}
		ScrollToTile(requestTile);
	}
	
	/// <summary>
	/// Moves the scroll view so the tile's centre lands on the view's centre. Both points are taken
	/// into the panel's local space and the panel springs to its position minus their difference.
	/// For example, a tile 120 units below centre gives offset y = -120, so the panel moves up by
	/// 120.
	/// </summary>
	private void ScrollToTile(AllianceChatTile tile)
	{
		if (tile == null)
		{
			return;
		}
		Transform panelTransform = draggablePanel.panel.cachedTransform;
		GameObject kTile = tile.gameObject;
		Vector3[] corners = draggablePanel.panel.worldCorners;
		// Calculate the offset between the center of the scroll view and the target tile.
		Vector3 scrollCenter = (corners[2] + corners[0]) * 0.5f;
		Vector3 tileCenter = panelTransform.InverseTransformPoint(kTile.transform.position);
		Vector3 targetCenter = panelTransform.InverseTransformPoint(scrollCenter);
		Vector3 offset = tileCenter - targetCenter;

		// Axes the scroll view cannot move along are zeroed so the spring only moves along
		// scrollable axes.
		if (draggablePanel.canMoveHorizontally == false) offset.x = 0.0f;
		if (draggablePanel.canMoveVertically == false) offset.y = 0.0f;
		offset.z = 0f;
		
		SpringPanel.Begin(draggablePanel.panel.cachedGameObject, 
			panelTransform.localPosition - offset, 8.0f);
	}
	
	/// <summary>
	/// True only once Start has found valid conversations.
	/// </summary>
	public bool CanSendMessages()
	{
		return chatConversationInfo != null;
	}
	
	/// <summary>
	/// Passes an empty callback when none is given, so the conversation always gets a non-null
	/// callback; without a conversation nothing is sent and the callback is never called.
	/// </summary>
	public void SendMessage(AllianceChatMessage acm, Action<string> callback = null)
	{
		if (chatConversationInfo != null)
		{
			chatConversationInfo.SendMessage(acm.Text, acm.Meta, callback != null ? callback : (string errorMessage) => {});
		}
	}
	
	/// <summary>
	/// Calls SetActive only when the state actually changes.
	/// </summary>
	private void MessageAreaSetActive (bool visible)
	{
		if(SendMessageContainer != null && SendMessageContainer.activeSelf != visible)
		{
			SendMessageContainer.SetActive(visible);
		}
		if(FarmHandButtonContainer != null && FarmHandButtonContainer.gameObject.activeSelf != visible)
		{
			FarmHandButtonContainer.gameObject.SetActive(visible);
		}
		if(table != null && table.gameObject.activeSelf != visible)
		{
			table.gameObject.SetActive(visible);
		}
	}
	
	/// <summary>
	/// Reads the cursor's new messages for one conversation, wraps each one, collapses repeated
	/// joins and hero requests from the same player, appends it, builds its tile and trims old
	/// tiles. It then caps foreign hero requests and, when anything arrived, flags layout, hides
	/// the spinner, raises OnConversationUpdateComplete and optionally marks messages read.
	/// </summary>
	private void UpdateMessages(SVConversationInfo conversationInfo, SVConversationMessageCursor messageCursor, List<AllianceChatMessage> messages, bool autoMarkAsRead)
	{
		// Track whether we added any messages.
		bool receivedMessage = false;
		long newIndex = 0;
				
		// With fewer than two members the message area is hidden and "you are alone" is shown. The
		// method returns before reading the cursor, so the spinner and alone view swap back only
		// once a second member exists.
		if (AllianceManager.CurrentAlliance != null && !String.IsNullOrEmpty(AllianceManager.CurrentAlliance.Id) && this.YouAreAlone != null)
		{
			if (AllianceManager.CurrentAlliance.MemberCount < 2)
			{
				MessageAreaSetActive(false);
				if (!this.YouAreAlone.activeSelf)
				{
					this.YouAreAlone.SetActive(true);
					if (this.Spinner != null && this.Spinner.gameObject.activeSelf)
					{
						this.Spinner.gameObject.SetActive(false);
					}
				}
				return;
			}
			else if (this.YouAreAlone.activeSelf)
			{
				this.YouAreAlone.SetActive(false);
				if (this.Spinner != null && !this.Spinner.gameObject.activeSelf)
				{
					this.Spinner.gameObject.SetActive(true);
				}
			}
		}
		
		// These lists are local to the pass, so only messages from the same batch are collapsed as
		// duplicates.
		List<AllianceChatMessage> uniqueMemberMessages = new List<AllianceChatMessage>(0);
		List<AllianceChatMessage> uniqueHeroMessages = new List<AllianceChatMessage>(0);
		
		foreach (SVConversationMessage svcm in messageCursor.NextMessages) 
		{
			// Transform SVConversationMessage into AllianceConversationMessage
			if (svcm == null)
			{
				continue;
			}
					
			AllianceChatMessage acm = new AllianceChatMessage(svcm);

			// Keeps one playerJoined message for each player within the batch, so the latest one
			// replaces an earlier one.
			if (acm.Type == "playerJoined")
			{
				this.RemoveDuplicateMessages(acm, ref messages, ref uniqueMemberMessages);
			}
			
			if (acm.Type == "requestHero")
			{
				this.RemoveDuplicateMessages(acm, ref messages, ref uniqueHeroMessages);
			}
			
						
			// Add the message to our AC
			messages.Add(acm);
			
			// Take appropriate action
			HandleInboundMessage(acm, messages, conversationInfo);

			// A lend only updates an existing request tile, so it does not scroll the view to the
			// newest message.
			if (acm.Type != "lendHero")
			{
				_shouldScrollToNewest = true;
			}
			
			receivedMessage = true;
			// Ends as the ID of the last message read in this pass, which is the point marked read
			// below.
			newIndex = svcm.MessageID;
		}
		
		
		// Runs after every pass, on whichever list was updated, so other players' hero requests
		// never exceed MaxKnightRequests at the end of a pass.
		LimitMessages("requestHero", AllianceKnightsManager.MaxKnightRequests, ref messages);
		
		//
		// Do UI updates
		//
		
		// If messages were added, mark that we need to reposition.
		if (receivedMessage)
		{
			_isLayoutDirty = true;

			if (this.Spinner != null && this.Spinner.gameObject.activeSelf)
			{
				this.Spinner.gameObject.SetActive(false);
			}

			if (this.OnConversationUpdateComplete != null)
			{
				this.OnConversationUpdateComplete();
			}
			
			if(conversationInfo != null && autoMarkAsRead)
			{
				conversationInfo.SetMarkedReadMessageID(newIndex);
			}
		}
		
		// From here on, tile factories may raise receive sounds.
		this.playSoundsOnInboundMessages = true;
	}
	
	/// <summary>
	/// If the unique list already holds a message from the same player, that player's first tile of
	/// this type is destroyed, and the old message leaves both lists before the new one is
	/// recorded. Example: joins from one player with IDs 1 then 5 leave only 5 in unique and in
	/// messages.
	/// </summary>
	private void RemoveDuplicateMessages(AllianceChatMessage acm, ref List<AllianceChatMessage> messages, ref List<AllianceChatMessage> unique)
	{
		AllianceChatMessage am = unique.Find(delegate(AllianceChatMessage x) { return x.FromPlayerId == acm.FromPlayerId; }); 
		if (am != null)
		{
			AllianceChatTile tile;
			if (TryGetChatTileByPlayerAndType(acm.FromPlayerId, acm.Type, out tile))
			{
				this._chatTiles.RemoveAt(this._chatTiles.IndexOf(tile));
				Destroy(tile.gameObject);
			}
			
			unique.Remove(am);
			messages.Remove(am);
		}
		
		unique.Add(acm);
	}
	
	/// <summary>
	/// Drops the oldest messages of a type beyond a limit, leaving out the local player's own. With
	/// a limit of 3 and five foreign requests, the first two in list order are removed with their
	/// tiles. Tiles are found by player and type, so the first matching tile for that player is the
	/// one destroyed.
	/// </summary>
	private void LimitMessages(string typeName, int limit, ref List<AllianceChatMessage> messages)
	{
		string localPlayerId = SVGameManager.PlayerID.ToStringInvariant();
		List<AllianceChatMessage> requestMessages = messages.FindAll(delegate(AllianceChatMessage x) {
			return x.Type == typeName && x.FromPlayerId != localPlayerId; 
		});
		if (requestMessages != null && requestMessages.Count > limit)
		{
			int count = requestMessages.Count - limit;
			for (int i = 0; i < count; i++)
			{
				AllianceChatMessage m = requestMessages[i];
				
				AllianceChatTile tile;
				if (TryGetChatTileByPlayerAndType(m.FromPlayerId, m.Type, out tile))
				{
					this._chatTiles.RemoveAt(this._chatTiles.IndexOf(tile));
					Destroy(tile.gameObject);
				}
				
				messages.Remove(m);				
			}
		}
	}
		
	/// <summary>
	/// When availability flips, or when forced, an available state resets the label and enables the
	/// button. While unavailable, the button stays disabled every call and shows either the max
	/// label at the cap or a countdown label filled with the remaining seconds.
	/// </summary>
	private void UpdateKnightRequestButton(bool forceUpdate = false)
	{
		bool isAvailable = AllianceKnightsManager.CanRequestKnights;
		
		// If our availability switched and we don't have a countdown, reset the button.
		if (_isKnightRequestAvailable != isAvailable || forceUpdate)
		{
			_isKnightRequestAvailable = isAvailable;
			if (_isKnightRequestAvailable)
			{
				requestKnightButtonLabel.LocKey = "AllianceChatPanel_RequestHero";
				requestKnightButtonLabel.Localize();
				ToggleRequestKnightButton(true);
			}
		}
		
		// Show/hide countdown timer.
		if (!_isKnightRequestAvailable)
		{
			if (AllianceKnightsManager.NumKnights >= AllianceKnightsManager.MaxKnightsAllowed)
			{
				ToggleRequestKnightButton(false);
				requestKnightButtonLabel.LocKey = "AllianceChatPanel_KnightRequestMax";
				requestKnightButtonLabel.Localize();
			}
			else // If the player is not at the knight cap, show the countdown
			{
				ToggleRequestKnightButton(false);
				int seconds = AllianceKnightsManager.SecondsUntilCanRequestKnights;
				requestKnightButtonLabel.Localize(new object[] { "time", SVTime.SecondsAsFormattedString(seconds) });
				requestKnightButtonLabel.LocKey = "AllianceChatPanel_KnightCountdown";
			}
		}
	}
	
	private void ToggleRequestKnightButton(bool on)
	{
		if (requestKnightButton != null)
		{
			requestKnightButton.isEnabled = on;
		}
		if (requestKnightSprite != null)
		{
			requestKnightSprite.gameObject.SetActive(on);
		}
	}
	
	/// <summary>
	/// Each call adds the offset again, so repeated calls move the panel further.
	/// </summary>
	private void ShiftDraggablePanelPosition ()
	{
		if(coopEventInfo != null && coopEventInfo.activeSelf)
		{
			Vector3 pos = draggablePanel.transform.localPosition;
			Vector3 shiftedPos = new Vector3(pos.x, pos.y + draggablePanelOffset, pos.z);
			draggablePanel.transform.localPosition = shiftedPos;
		}
	}
	
	/// <summary>
	/// Runs after Update, so tiles created this frame are in place before the table repositions and
	/// the scroll view resets.
	/// </summary>
	private void LateUpdate()
	{
		if (_isLayoutDirty && table != null)
		{
			table.Reposition();
			_isLayoutDirty = false;
		}
		
		if(_shouldScrollToNewest && draggablePanel != null)
		{
			draggablePanel.ResetPosition();
			_shouldScrollToNewest = false;
		}
	}
	
	/// <summary>
	/// Returns the first lendHero reply to the given request in arrival order, or null; the
	/// earliest lend is the one that counts.
	/// </summary>
	private AllianceChatMessage ValidLendForKnightRequest (long requestMessageId)
	{
		AllianceChatMessage validLend = null;
		for (int i = 0; i < _chatMessages.Count; i++)
		{
			AllianceChatMessage m = _chatMessages[i];
			if (m.Type == "lendHero" && m.ReplyTo == requestMessageId)
			{
				validLend = m;
				break;
			}
		}
		return validLend;
	}

	/// <summary>
	/// A linear scan that returns the first tile whose message has this ID; tiles without a message
	/// are skipped.
	/// </summary>
	private bool TryGetChatTileById(long id, out AllianceChatTile foundTile)
	{
		foreach (AllianceChatTile tile in this._chatTiles)
		{
			if (tile.Message == null)
			{
				continue;
			}
			if (tile.Message.MessageID == id)
			{
				foundTile = tile;
				return true;
			}
		}
		foundTile = null;
		return false;
	}
	
	/// <summary>
	/// Returns the first tile matching both player and type; tiles with no message attached, such
	/// as kick notices, never match.
	/// </summary>
	private bool TryGetChatTileByPlayerAndType(string playerId, string type, out AllianceChatTile foundTile)
	{
		foreach (AllianceChatTile tile in this._chatTiles)
		{
			if (tile.Message == null)
			{
				continue;
			}
			if (tile.Message.FromPlayerId == playerId && tile.Message.Type == type)
			{
				foundTile = tile;
				return true;
			}
		}
		foundTile = null;
		return false;
	}

	/// <summary>
	/// Pops tiles until the total fits the cap, skipping hero tiles at the front of the chat list
	/// by raising offsetIndex, which also raises the cap. Example: 99 chat plus 3 notification
	/// tiles with chat[0] a hero tile gives offset 1 and pops chat[1], leaving 101. The method then
	/// drops messages older than the oldest tile still shown.
	/// </summary>
	private void RemoveOldMessages()
	{		
		int offsetIndex = 0;
		while ((this._chatTiles.Count + this._notifTiles.Count) > (AllianceChatPanel.ChatMessageLimit + offsetIndex))
		{
			if (this._chatTiles.Count > offsetIndex)
			{
				// HeroTiles cannot be popped. Increment the offset and pop the next one.
				AllianceChatTile tile = this._chatTiles[offsetIndex];
				if (tile as AllianceChatHeroTile)
				{
					offsetIndex++;
					continue;
				}
			}

			// When no chat tile is left at the offset, the oldest notification tile is popped
			// instead.
			if (!this.PopTile(this._chatTiles, offsetIndex))
			{
				this.PopTile(this._notifTiles);
			}
		}
		
		AllianceChatTile oldestDisplayedTile = this._chatTiles.Count > 0 ? this._chatTiles[0] : null;
		List<AllianceChatMessage> messages = this._chatMessages;
		// Without chat tiles the chat message list is cleared and the notification list is trimmed
		// instead; with no tiles at all both lists are cleared.
		if (oldestDisplayedTile == null) // If we don't have a chat tile to reference, try notif
		{
			this._chatMessages.Clear();
			messages = this._notifMessages; // Switch to notif list
			oldestDisplayedTile = this._notifTiles.Count > 0 ? this._notifTiles[0] : null;
			if (oldestDisplayedTile == null)
			{
				// For some reason, there are no displayed tiles
				this._notifMessages.Clear();
				return;
			}
		}
		for (int i = 0; i < messages.Count; i++)
		{
			AllianceChatMessage message = messages[i];
			if (message == oldestDisplayedTile.Message)
			{
				// Removes everything before the oldest shown tile's message; if no message
				// matches, nothing is removed.
				messages.RemoveRange(0, i);
				break;
			}
		}
	}

	/// <summary>
	/// Returns false when the index is out of range, so a caller can fall back to another list.
	/// </summary>
	private bool PopTile(List<AllianceChatTile> tiles, int targetIndex = 0)
	{
		if (tiles == null || tiles.Count <= targetIndex)
		{
			return false;
		}
		AllianceChatTile tile = tiles[targetIndex];
		tiles.RemoveAt(targetIndex);
		Destroy(tile.gameObject);
		return true;
	}

	/// <summary>
	/// Removes the message at targetIndex, or returns false when the list is null or too short.
	/// </summary>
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
	/// The conversation decides which factory and tile list to use. Each created tile gets a
	/// prefixed, counted name, and RemoveOldMessages runs after every message, even one that made
	/// no tile.
	/// </summary>
	private void HandleInboundMessage(AllianceChatMessage acm, List<AllianceChatMessage> messages, SVConversationInfo conversation)
	{
		AllianceChatConversationType type = AllianceChatManager.GetConversationType(conversation);
		AllianceChatTile tile = null;
		switch (type)
		{
			case AllianceChatConversationType.Chat:
				tile = this.CreateChatMessageTile(acm, messages);
				
				if (null != tile)
				{
					this._chatTiles.Add(tile);
					tile.name = string.Format("a_chat_{0:D8}", this.ChatTileCount);
					this.ChatTileCount++;
				}
				break;
			case AllianceChatConversationType.Notif:
				AllianceChatManager.CleanupNotif(acm);
				// The notification is cleaned up first; own notifications are then dropped unless
				// self notifications are allowed, and the early return also skips trimming.
				if (!AllianceChatManager.AllowSelfNotifications && acm.FromZid == SVGameManager.PlayerID.ToStringInvariant())
				{
					return;
				}
				
				tile = this.CreateNotifMessageTile(acm, messages);
				
				if (null != tile)
				{
					this._notifTiles.Add(tile);
					tile.name = string.Format("b_notif_{0:D8}", this.ChatTileCount);
					this.ChatTileCount++;
				}
				break;
			default:
				return;
		}
		this.RemoveOldMessages();
	}

	/// <summary>
	/// Picks a tile by message type: lendHero only updates its request tile, and playerLeft and
	/// unknown types return null. The join tile gets its message attached so duplicate joins can
	/// find it by player and type.
	/// </summary>
	private AllianceChatTile CreateChatMessageTile (AllianceChatMessage acm, List<AllianceChatMessage> messages)
	{
		AllianceChatTile tile = null;
		switch (acm.Type)
		{
			case "chat":
				tile = this.CreateChatTile(acm);
				break;
			case "requestHero":
				tile = this.CreateHeroRequestTile(acm);
				break;
			case "guildBoost":
				tile = this.CreateBoostTile(acm);
				break;
			case "lendHero":
				this.HandleInboundMessage_LendHero(acm);
				break;
			case "playerJoined":
				string memberName = (string.IsNullOrEmpty(acm.PlayerName)) ? ZLoc.T("Dialogs", "UnknownPlayer") : acm.PlayerName;
				tile = this.CreateSystemMessageTile("AllianceChatPanel_PlayerJoined", new object[] { "memberName", memberName });
				tile.SetMessage(acm);
				break;
			case "playerLeft":
				break;
			case "playerKicked":
				tile = this.CreateSystemMessageTile("AllianceChatPanel_PlayerKicked", new object[] { "kickerName", acm.PlayerName, "kickedName", acm.KickedName });
				break;
		}
		return tile;
	}

	/// <summary>
	/// Returns null when notifications are off or this one was already read. Social requests are
	/// marked read when the feature is unavailable, while social buy notifications are just skipped
	/// while inactive.
	/// </summary>
	private AllianceChatTile CreateNotifMessageTile (AllianceChatMessage acm, List<AllianceChatMessage> messages)
	{
		if (!AllianceChatManager.AllianceChatNotificationsEnabled() || AllianceChatManager.IsNotificationRead(acm))
		{
			return null;
		}
		AllianceChatTile tile = null;
		
		switch (acm.Type)
		{
			case "notifSocialBuy":
				if (SocialBuyManager.IsSocialBuyActive())
				{
					tile = this.CreateSocialBuyTile(acm);
				}
				break;
			case "notifSocialRequest":
				if (SocialHelpManager.Instance.IsFeatureAvailable())
				{
					tile = this.CreateSocialRequestTile(acm);
				}
				else
				{
					AllianceChatManager.MarkNotificationAsRead(acm);
				}
				break;
		}
		return tile;
	}

	/// <summary>
	/// The lend is already in _chatMessages, so the lookup returns either an earlier lend or this
	/// one. Only the first lend marks the request tile answered. Example: lends 7 then 9 for
	/// request 3 mark the tile with 7, and 9 is ignored.
	/// </summary>
	private void HandleInboundMessage_LendHero (AllianceChatMessage acm)
	{
		// If we have recieved at least one lend, peel off any
		// subsequent lends and do not include them in the list.
		AllianceChatMessage validLend = this.ValidLendForKnightRequest(acm.ReplyTo);
		if (validLend == null || validLend.MessageID == acm.MessageID)
		{
			AllianceChatTile requestTile;
			if (this.TryGetChatTileById(acm.ReplyTo, out requestTile))
			{
				if (requestTile is AllianceChatHeroTile)
					((AllianceChatHeroTile)requestTile).MarkAsAnswered(acm);
			}
		}
	}

	/// <summary>
	/// Unlike the other factories, this sound does not check the sender.
	/// </summary>
	private AllianceChatSystemTile CreateSystemMessageTile(string messageLocKey, params object[] replacements)
	{
		AllianceChatSystemTile tile = NGUITools.AddChild(this.table.gameObject, this.SystemMessagePrefab).GetComponent<AllianceChatSystemTile>();
		tile.description = ZLoc.T2("Dialogs", messageLocKey, replacements);

		if (playSoundsOnInboundMessages)
		{
			SVEngineNotifications.RaiseSound("sndCoopRecvMessage");
			playSoundsOnInboundMessages = false;
		}

		return tile;
	}

	private AllianceChatMessageTile CreateChatTile(AllianceChatMessage message)
	{
		AllianceChatMessageTile tile = NGUITools.AddChild(this.table.gameObject, this.ChatPrefab).GetComponent<AllianceChatMessageTile>();
		tile.SetMessage(message);
		tile.MoreOptionsClicked += OnChatTileMoreOptionsClicked;

		if (playSoundsOnInboundMessages && !message.FromMyself)
		{
			SVEngineNotifications.RaiseSound("sndCoopRecvMessage");
			playSoundsOnInboundMessages = false;
		}

		return tile;
	}

	private AllianceChatSocialBuyTile CreateSocialBuyTile(AllianceChatMessage message)
	{
		AllianceChatSocialBuyTile tile = NGUITools.AddChild(this.table.gameObject, this.SocialBuyPrefab).GetComponent<AllianceChatSocialBuyTile>();
		tile.SetMessage(message);

		if (playSoundsOnInboundMessages && !message.FromMyself)
		{
			SVEngineNotifications.RaiseSound("sndCoopRecvMessage");
			playSoundsOnInboundMessages = false;
		}

		return tile;
	}

	/// <summary>
	/// The help request is built from the message payload before the tile is created.
	/// </summary>
	private AllianceChatHelpRequest CreateSocialRequestTile(AllianceChatMessage message)
	{
		SocialHelpRequest request = new SocialHelpRequest();
		request.Deserialize(message.Payload);
		AllianceChatHelpRequest tile = NGUITools.AddChild(this.table.gameObject, this.SocialHelpPrefab).GetComponent<AllianceChatHelpRequest>();
		tile.SetMessage(message, request);

		if (playSoundsOnInboundMessages && !message.FromMyself)
		{
			SVEngineNotifications.RaiseSound("sndCoopRecvMessage");
			playSoundsOnInboundMessages = false;
		}

		return tile;
	}

	/// <summary>
	/// Reporting the player name is always offered. Reporting the message is offered unless its
	/// meta "csOP" equals "removed", and block or unblock depends on whether that player's messages
	/// are hidden.
	/// </summary>
	private void OnChatTileMoreOptionsClicked(object sender, AllianceChatMessage message, Transform buttonTransform)
	{
		GameObject go = NGUITools.AddChild(this.ContextMenuAnchor, this.ContextMenuPrefab);
		SVContextMenu contextMenu = go.GetComponent<SVContextMenu>();
		AllianceContextMenus menus = new AllianceContextMenus(contextMenu);
		
		// We can always report the player name.
		menus.AddReportPlayerNameButton(message.FromPlayerId);
		
		if(WellezoUtil.GetOrDefault(message.Meta, "csOP", string.Empty) != "removed")
		{
			menus.AddReportMessageButton(chatConversationInfo, message);
		}
		
		if (chatConversationInfo.ArePlayerIdMessagesHidden(message.FromPlayerId))
		{
			menus.AddUnblockPlayerButton(chatConversationInfo, message.FromPlayerId);
		}
		else
		{
			menus.AddBlockPlayerButton(chatConversationInfo, message);
		}
		
		menus.ContextMenu.Show(buttonTransform, SVContextMenu.AnchorPosition.Center);
	}

	/// <summary>
	/// Builds a tile only when the payload names a known inventory item, and returns null
	/// otherwise. The time field is the age in seconds, so a message created 3600 seconds ago gives
	/// 3600.
	/// </summary>
	private AllianceChatSimpleMessageTile CreateBoostTile(AllianceChatMessage message)
	{
		ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(message.Payload);
		if (item != null)
		{
			AllianceChatSimpleMessageTile tile = NGUITools.AddChild(this.table.gameObject, this.GenericMessageTilePrefab).GetComponent<AllianceChatSimpleMessageTile>();
			tile.SetMessage(message);
			Dictionary<string, object> options = new Dictionary<string, object>();
			options["farmName"] = message.PlayerName;
			options["boostName"] = item.GetItemName();
			options["time"] = LocaleFormatter.formatRelativeTime((int)(SVTime.CurrentUnix() - message.CreationTime), "-%", 0);
			tile.SetCustomMessage("Dialogs", "SocialBoosts_ChatMessage", options);

			if (playSoundsOnInboundMessages && !message.FromMyself)
			{
				SVEngineNotifications.RaiseSound("sndCoopRecvMessage");
				playSoundsOnInboundMessages = false;
			}

			return tile;
		}
		return null;
	}

	/// <summary>
	/// The tile's lend button opens the helping hand dialog through OnLendClicked.
	/// </summary>
	private AllianceChatHeroTile CreateHeroRequestTile(AllianceChatMessage message)
	{
		AllianceChatHeroTile tile = NGUITools.AddChild(this.table.gameObject, this.NeedHeroPrefab).GetComponent<AllianceChatHeroTile>();
		tile.SetMessage(message);
		tile.sendEdictClicked += this.OnLendClicked;

		if (playSoundsOnInboundMessages && !message.FromMyself)
		{
			SVEngineNotifications.RaiseSound("sndCoopRecvMessage");
			playSoundsOnInboundMessages = false;
		}

		return tile;
	}
	
	/// <summary>
	/// At the knight cap nothing is sent; SendKnightRequest also checks CanRequestKnights.
	/// </summary>
	private void OnRequestKnightClicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (AllianceKnightsManager.NumKnights >= AllianceKnightsManager.MaxKnightsAllowed)
		{
			return;
		}
		
		this.SendKnightRequest();
	}

	/// <summary>
	/// Reading the input value is wrapped so that an exception is logged, the field is cleared and
	/// nothing is sent. The field is cleared only when SendTextMessage accepts the text.
	/// </summary>
	private void OnSendClicked(SVButtonCallDelegate dispatchingComponent)
	{
		try 
		{
			Debug.Log(this.InputField.value);
		} catch (Exception ex) {
			SVDebugLog.SplunkLogSampled("OnSendClicked exception: " + ex, String.Empty, String.Empty);
			this.InputField.value = String.Empty;
			return;
		}
		
		if ( this.SendTextMessage(this.InputField.value) ) {
			this.InputField.value = String.Empty;
		}
	}

	/// <summary>
	/// Opens the helping hand dialog with false as its second argument, unlike OnLendClicked, which
	/// passes true.
	/// </summary>
	private void OpenAboutDialog ()
	{
		HelpingHandDialog helpingHandDialog = (HelpingHandDialog) SVUIManager.Instance.OpenCustomDialog<HelpingHandDialog>();
		if (helpingHandDialog != null)
		{
			helpingHandDialog.Setup(this, false);
		}
	}

	/// <summary>
	/// The sending and send containers show opposite states, and the input is cleared both when a
	/// send starts and when its callback finishes.
	/// </summary>
	private void SetSendMessageState (bool isSendingMessage)
	{
		if (this.SendingMessageContainer != null)
		{
			this.SendingMessageContainer.SetActive(isSendingMessage);
		}

		if (this.SendMessageContainer != null)
		{
			this.SendMessageContainer.SetActive(!isSendingMessage);
		}

		if (this.InputField != null)
		{
			this.InputField.value = string.Empty;
		}
	}

	/// <summary>
	/// The input is cleared whether or not the text was sent.
	/// </summary>
	private void OnInputEnterKeyPressed(string text)
	{
		try
		{
			Debug.Log(text);
		}
		catch (Exception e) {
			SVDebugLog.SplunkLogSampled("OnInputEnterKeyPressed exception: " + e, String.Empty, String.Empty);
			this.InputField.value = String.Empty;
			return;
		}
		
		this.SendTextMessage(text);
		this.InputField.value = string.Empty;
	}

	/// <summary>
	/// Returns true once the message is handed to the conversation, not when it is delivered; empty
	/// text or a missing conversation returns false.
	/// </summary>
	private bool SendTextMessage(string text)
	{
		if (String.IsNullOrEmpty(text))
		{
			return false;
		}
		
		if (this.chatConversationInfo != null)
		{
			AllianceChatMessage chatMessage = new AllianceChatMessage("chat");
			chatMessage.Text = text;

			this.SetSendMessageState(true);
			this.SendMessage(chatMessage, (string errorMessage) => 
				{
					// A destroyed Unity object compares equal to null, so a callback arriving
					// after the panel is gone does nothing.
					if (this == null)
					{
						return;
					}

					if (errorMessage != null)
					{
						ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "AllianceChatPanel_FailedToSendMessage"));
					}
					else
					{
						SVEngineNotifications.RaiseSound("sndCoopSendMessage");
					}

					// Raised after both success and failure, before the send UI is restored.
					AllianceManager.RaiseAllianceSendChat();
					this.SetSendMessageState(false);
				});
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Hides the button and shows the sending indicator while the request is in flight. A null or
	/// empty error counts as success.
	/// </summary>
	private void SendKnightRequest ()
	{
		if (this.chatConversationInfo != null && AllianceKnightsManager.CanRequestKnights)
		{
			AllianceChatMessage knightRequest = new AllianceChatMessage("requestHero");

			this._requestingKnight = true;
			if (this.requestKnightButton != null)
			{
				requestKnightButton.gameObject.SetActive(false);
			}
			if (this.sendingRequestContainer != null)
			{
				this.sendingRequestContainer.SetActive(true);
			}
			
			this.SendMessage(knightRequest, (string errorMessage) => 
				{
					// The request time, save, sound and event run before the destroyed check, so
					// they happen even if the panel has closed.
					if (String.IsNullOrEmpty(errorMessage))
					{
						AllianceKnightsManager.SetLastKnightRequestTime();
						SVGameManager.RequestSaveUserBlob();
						SVEngineNotifications.RaiseSound("sndCoopSendMessage");
						AllianceManager.RaiseAllianceRequestHero();
					}
					else
					{
						ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "AllianceChatPanel_FailedToSendRequest"));
					}

					if (this == null)
					{
						return;
					}

					this._requestingKnight = false;
					if (this.requestKnightButton != null)
					{
						requestKnightButton.gameObject.SetActive(true);
					}
					// Forced so the label is rebuilt even if availability matches the cached
					// value.
					this.UpdateKnightRequestButton(true);
					if (this.sendingRequestContainer != null)
					{
						this.sendingRequestContainer.SetActive(false);
					}
				});
		}
	}

	/// <summary>
	/// Remembers which request tile to answer before opening the dialog.
	/// </summary>
	private void OnLendClicked(AllianceChatTile tile)
	{
		this._focusedKnightRequestTile = tile;
		HelpingHandDialog helpingHandDialog = (HelpingHandDialog) SVUIManager.Instance.OpenCustomDialog<HelpingHandDialog>();
		if (helpingHandDialog != null)
		{
			helpingHandDialog.Setup(this, true);
		}
	}

	/// <summary>
	/// Sends a lend only for a focused request that has no lend yet. It records the friend to
	/// notify, subscribes for the reply, opens a waiting dialog, sends the lend and starts a 5
	/// second timeout. Success or failure is decided when the lend appears in the conversation, not
	/// in the send callback.
	/// </summary>
	public void SendHelpingHand(string type, Action<string> callback = null)
	{
		if (_focusedKnightRequestTile != null && ValidLendForKnightRequest(this._focusedKnightRequestTile.Message.MessageID) == null)
		{
			long timestamp = SVTime.CurrentUnix();
			AllianceManager.RaiseAllianceLendHero(this._focusedKnightRequestTile.Message.FromPlayerId);
			AllianceChatMessage lendAnswer = new AllianceChatMessage("lendHero");
			lendAnswer.ReplyTo = this._focusedKnightRequestTile.Message.MessageID;
			lendAnswer.ToPlayerId = this._focusedKnightRequestTile.Message.FromPlayerId;
			lendAnswer.LendHeroId = type;
			lendAnswer.LendTimestamp = timestamp;
			SocialManager socialManager = SocialManager.Instance;
			if (socialManager != null)
			{
				// for co-op notifications
				this._lastEdictDestinationFriend = socialManager.GetFriendByPID(this._focusedKnightRequestTile.Message.FromPlayerId);
			}
			
			// Subscribing before sending ensures the pass that brings back this lend is seen.
			this.OnConversationUpdateComplete += new System.Action(this.OnResponseReceivedAfterKnightLendSent);
			this._knightSendWaitingDialog = SVGenericMultifunctionDialog.OpenLocalized("AllianceChatPanel_SendKnightWaitTitle", "AllianceChatPanel_SendKnightWaitBody", new string[] { "AllianceChatPanel_SendKnightDone" });
			this._knightSendWaitingDialog.SwitchToWaiting();
			
			// The SVGenericMultifunctionDialog is about a second late when responding to message reception, so set a timeout of 5 seconds for sending.
			this.SendMessage(lendAnswer, 
			(string errorMessage) =>
			{
				if (this == null)
				{
					return;
				}

				if (errorMessage != null)
				{
					SVDebugLog.SplunkLogSampled("SendHelpingHand error: " + errorMessage, String.Empty, String.Empty);
					
					this.DisplayKnightSendError();
				}			
				else
				{
					SVEngineNotifications.RaiseSound("sndCoopSendHelpingHand");
				}

				if (callback != null)
				{
					callback(errorMessage);
				}
			});

			// SendHelpingHand configures its own callback, which is async.  Even if we don't have error
			// handling for the callback, we still need to set a timeout and display an error to the player.
			StartCoroutine(this.KnightSendTimeoutCoroutine());
		}
	}
	
	/// <summary>
	/// After 5 seconds, shows the error if no response or earlier error has handled the waiting
	/// dialog yet.
	/// </summary>
	private IEnumerator KnightSendTimeoutCoroutine()
	{
		yield return new WaitForSeconds(5.0f);
		
		if (this._knightSendWaitingDialog != null)
		{
			this.DisplayKnightSendError();
		}
	}

	/// <summary>
	/// Both the send error and the timeout call this; the first call switches the dialog to failure
	/// and clears it, and later calls only unsubscribe.
	/// </summary>
	private void DisplayKnightSendError()
	{
		this.OnConversationUpdateComplete -= new Action(this.OnResponseReceivedAfterKnightLendSent);
		if (this._knightSendWaitingDialog != null)
		{
			this._knightSendWaitingDialog.SetLocKeys("AllianceChatPanel_SendKnightFailureTitle", "AllianceChatPanel_SendKnightErrorBody", new string[] { "AllianceChatPanel_SendKnightDone" });
			this._knightSendWaitingDialog.SwitchToReady();
			this._knightSendWaitingDialog = null;
			SVDebugLog.SplunkLogSampled("SendHelpingHand error: DisplayKnightSendError", String.Empty, String.Empty);
		}
	}

	/// <summary>
	/// Runs after each pass that added messages. Until some lend for the focused request appears,
	/// it stays subscribed. If that first lend is the player's own, the player gets success, a push
	/// notification, tracking, achievement flags, xp doobers and a save; if another player's lend
	/// came first, the dialog shows failure.
	/// </summary>
	private void OnResponseReceivedAfterKnightLendSent()
	{
		AllianceChatMessage lendMessage = null;
		bool found = false;
		foreach (AllianceChatMessage message in this._chatMessages) {
			if ((message.Type == "lendHero") && (message.ReplyTo == this._focusedKnightRequestTile.Message.MessageID)) {
				if (message.FromPlayerId == SVGameManager.PlayerID.ToStringInvariant()) {
					lendMessage = message;
				}
				found = true;
				break;
			}
		}
		
		if (!found) {
			return;
		}
		
		this.OnConversationUpdateComplete -= new System.Action(this.OnResponseReceivedAfterKnightLendSent);
		// ValidLendForKnightRequest returns the same first lend found above, so this confirms the
		// player's lend is the one that counts.
		if (lendMessage != null && ValidLendForKnightRequest(lendMessage.ReplyTo).MessageID == lendMessage.MessageID) {
			if (this._knightSendWaitingDialog != null)
			{
				this._knightSendWaitingDialog.SetLocKeys("AllianceChatPanel_SendKnightSuccessTitle", "AllianceChatPanel_SendKnightSuccessBody", new string[] { "AllianceChatPanel_SendKnightDone" });
			}

			// co-op notification.
			PushNotificationManager pushNotificationManager = PushNotificationManager.Instance;
			if (pushNotificationManager != null && this._lastEdictDestinationFriend != null)
			{
				SocialManager socialManager = SocialManager.Instance;
				if (socialManager != null)
				{
					if (!String.IsNullOrEmpty(socialManager.FarmName))
					{
						System.Collections.Generic.Dictionary<string, System.Object> notificationsParams = new Dictionary<string, object>();
						notificationsParams.Add("friendName", socialManager.FarmName);
						pushNotificationManager.PushNotification(this._lastEdictDestinationFriend.SNZID, 1403900831, this._lastEdictDestinationFriend.LanguageLocale, "App", "knight_sent_notif", notificationsParams, "co-op_farm_hand_sent", String.Empty);
					}
				}
			}
			
			AllianceManager.TrackDonatedKnight();
			InventoryHelper.Flags.Add("donatedTotal", 1, "Achievements");
			InventoryHelper.Flags.Add("donated" + lendMessage.LendHeroId, 1, "Achievements");
			// Tile world position goes to screen space, then to a ground position, so five xp
			// doobers spray from where the request tile sits.
			Vector3 pos = UICamera.currentCamera.WorldToScreenPoint(this._focusedKnightRequestTile.gameObject.transform.position);
			SVUIManager.Instance.SprayDoobersForResource("xp", 5, 1, SVTouchManager.GroundPositionFromScreen(pos), 0f, 0, false, false, null);
			SVGameManager.RequestSaveUserBlob();
			if (this._knightSendWaitingDialog != null)
			{
				this._knightSendWaitingDialog.Close();
			}
		} else if (this._knightSendWaitingDialog != null) {
			this._knightSendWaitingDialog.SetLocKeys("AllianceChatPanel_SendKnightFailureTitle", "AllianceChatPanel_SendKnightFailureBody", new string[] { "AllianceChatPanel_SendKnightDone" });
			this._knightSendWaitingDialog.SwitchToReady();
		}

		this._lastEdictDestinationFriend = null;
		this._knightSendWaitingDialog = null;
	}

	/// <summary>
	/// Creates five 1-xp doobers at the focused tile, waiting 0.1 seconds after each, so the run
	/// lasts about half a second.
	/// </summary>
	private IEnumerator GrantHeroLendDoobers()
	{
		int rewardAmount = 5;
		int i = 0;
		while (i < rewardAmount)
		{
			UIDoober.Create("xp", 1, this._focusedKnightRequestTile.gameObject.transform.position, "GuildLendReward");
			yield return new WaitForSeconds(0.1f);
			i++;
		}
	}
}
