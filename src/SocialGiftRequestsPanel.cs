using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.ComponentModel;
using Legacy.Wellezo.Zdk.MarketV2Entity;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// Shows a the contents of a requested social gift, and which of your friends you want to send it to. 
/// </summary>
public class SocialGiftRequestsPanel : UIBinderBase
{
	/// <summary>
	/// Holds the name of the bound property to read the gift id from, not the id itself.
	/// </summary>
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindSocialGiftId;
	
	protected string _socialGiftId;
	
	public string statClassOverride;

	// socialId used to override a gift that did not come from a gift dialog
	public string SocialGiftIdOverride;

	public UIScrollView draggablePanel;
	public UIGrid itemGrid;
	public GameObject scrollHitZone;

	public Transform spinner;

	public GameObject CellPrefab;

	public UILabel DescriptionLabel;
	public UIButton AcceptButton;
	public UIButton DeleteButton;
	public GameObject SelectAllButton;
	public GameObject DeselectAllButton;

	bool _waitingForSend;

	// Protected interface
	protected 		SocialGiftManager 				_giftingManager;
	
	// models
	protected 		List<MarketV2EntitySocial> 		_requests;

	// views
	protected 		List<FriendCell> 				_friendCells;


	protected SocialGiftDialog _parentController;
	
	protected override void Start()
	{
		base.Start();
		
		// Cache parent comtroller
		_giftingManager = SocialGiftManager.Instance;
		_parentController = NGUITools.FindInParents<SocialGiftDialog>(gameObject);
		// Shares the parent's list object, so removals here change the parent's RequestsCache too,
		// until the parent's next Refresh replaces it.
		_requests = _parentController.RequestsCache;

		StatOpen();

		// Stays disabled until SetupFriends has built the friend cells.
		AcceptButton.isEnabled = false;
		DeleteButton.isEnabled = false;

		if (spinner != null)
		{
			if (spinner.gameObject.GetComponent<FadeGroup>() == null)
			{
				spinner.gameObject.AddComponent<FadeGroup>();
			}

			spinner.gameObject.SetActive(true);
			spinner.gameObject.GetComponent<FadeGroup>().Alpha = 1f;
		}


		SVEngineNotifications.FriendsDataUpdated+= OnFriendsDataUpdated;
		GraphManager.OnFriendsListUpdated += SetupFriends;
		GraphManager.FriendManager.OnFullyInitialized += SetupFriends;

		if (DescriptionLabel != null)
		{
			DescriptionLabel.text = string.Empty;
		}

		// Incase there are gifts in the cache ready to go
		if (_requests != null && _requests.Count > 0)
		{
			// If there are no requests yet, cells are built only when a friends update event
			// arrives.
			SetupFriends();
		}
	}

	protected virtual void StatOpen()
	{
		int numAlertsBefore = SVAlertManager.NumAlertsForCategory("sendGifts");
		StatManager.Instance.TrackCount( "hud_clicks", "social", string.IsNullOrEmpty(statClassOverride)?"gifting":statClassOverride, "gift_requested_send", "view",  WellezoConvert.ToStringInvariant(numAlertsBefore));
		StatManager.Instance.TrackSocialGifting("gift_requests", "view", WellezoConvert.ToStringInvariant(numAlertsBefore));
	}


	// -------------------------------------------------------------------------------------------
	//    Bind Handlers
	// -------------------------------------------------------------------------------------------
	
	protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e != null)
		{
			if (e.PropertyName == bindSocialGiftId)
			{
				CheckAndBind();
			}
		}
	}

	protected override void OnBind()
	{
		if (SocialGiftIdOverride.IsNullOrEmpty())
		{
			// A non-empty SocialGiftIdOverride takes priority over the bound property.
			_socialGiftId = this.GetPropertyValue<string>(bindSocialGiftId);
		}
		else
		{
			_socialGiftId = SocialGiftIdOverride;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		SVEngineNotifications.FriendsDataUpdated-= OnFriendsDataUpdated;
		GraphManager.OnFriendsListUpdated -= SetupFriends;
		GraphManager.FriendManager.OnFullyInitialized -= SetupFriends;
	}

	

	// -------------------------------------------------------------------------------------------
	//    Protected Functions
	// -------------------------------------------------------------------------------------------


	private void OnFriendsDataUpdated(bool error)
	{

		if (error)
		{			
			// A friends query error closes the dialog and shows an error instead of showing a
			// partial list.
			SVUIManager.Instance.CloseDialog(gameObject,false);
			SVGenericDialog.Open(ZLoc.T("Dialogs", "Error"), ZLoc.T("App", "fb_friends_query_error"), ZLoc.T("Dialogs", "OK"));
		}
		else
		{
			SetupFriends();
		}
	}

	private void SetupFriends()
	{
		// Unsubscribes first, so this setup runs once from events; the delete path still calls it
		// directly to rebuild the list.
		SVEngineNotifications.FriendsDataUpdated-= OnFriendsDataUpdated;
		GraphManager.OnFriendsListUpdated -= SetupFriends;
		GraphManager.FriendManager.OnFullyInitialized -= SetupFriends;

		AcceptButton.isEnabled = true;
		DeleteButton.isEnabled = true;

		// hide the spinner
		if (spinner != null)
		{
			spinner.gameObject.GetComponent<FadeGroup>().Alpha = 0f;
			// Dropping the reference makes later rebuilds skip the spinner, which is already
			// hidden.
			spinner = null;
		}

		// Clear the old item grid first
		while (itemGrid.transform.childCount > 0)
		{
			var child = itemGrid.transform.GetChild(0);
			// Unparenting first makes childCount drop right away; otherwise the loop would never
			// end, because destruction is deferred.
			child.parent = null;
			NGUITools.Destroy(child.gameObject);
		}

		// New list of friend views
		_friendCells = new List<FriendCell>(0);
		
		// Add the friend views
		string friendName = string.Empty;
		List<string> friendsAdded = new List<string>();
		foreach (var entity in _requests)
		{
			// Get the player from their playerId
			var friend = SocialManager.Instance.GetFriendByPID(entity.OwnerId);
			
			// Friends who are not found, and repeat requests from the same owner, get no extra
			// cell.
			if(friend == null || friendsAdded.Contains(entity.OwnerId))
			{
				// Skip this entry it must have an invalid OwnerId
				continue;
			}

			SocialGiftManager.Instance.MarkMarketItemViewed(entity);

			// Update name text
			friendName = friendName.Length > 0 ? friendName : friend.FarmName;

			// Add friend
			AddFriendCell(friend, FriendCell.State.SEND_GIFT);
			friendsAdded.Add(entity.OwnerId);
		}
		
		// Convert the request gift id into a friendly name
		ProtoInventoryItem giftData = 	SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_socialGiftId);

		// The count includes requests whose friend got no cell. Example: 3 requests give
		// "friendName and 2 others".
		if(_requests.Count <= 1)
		{
			// Update description only once we know how many requests there are.
			DescriptionLabel.text = ZLoc.T2("Dialogs", "SocialGiftRequest_desc_singular", new object[]{"friendName", friendName, "itemName", giftData.GetItemNameToken()});
		}
		else
		{
			// Update description only once we know how many requests there are.
			DescriptionLabel.text = ZLoc.T2("Dialogs", "SocialGiftRequest_desc", new object[]{"friendName", friendName, "count", _requests.Count - 1, "itemName", giftData.GetItemNameToken()});
		}

		// Reposition the grid and reset the scroll bar
		UIHelper.ForceRepositionGrid(gameObject, itemGrid);
		draggablePanel.ResetPosition();
	}
	
	// Add a friend view
	private void AddFriendCell( Friend friend, FriendCell.State state)
	{
		GameObject obj = NGUITools.AddChild(itemGrid.gameObject, CellPrefab.gameObject);
		FriendCell cell = obj.GetComponent<FriendCell>() as FriendCell;
		
		// Every friend starts selected, so Send answers all requests by default.
		cell.GiftingCheckBox.value = true;
		
		// Forward input events to the scroll view
		cell.SetupForwardEvents(scrollHitZone);

		// Add an event listener on the checkbox
		UIButtonMessage message = cell.GiftingCheckBox.gameObject.AddComponent<UIButtonMessage>();
		message.target = gameObject;
		message.functionName = "OnFriendSlotSelected";
		
		// Setup the friend
		cell.Setup(friend, state, 0, true, false);

		// Name for sorting
		cell.gameObject.name = string.Format("{0:0000}", _friendCells.Count);

		// Cache the new cell
		_friendCells.Add(cell);
	}

	// Respond to a slot's check box being pressed
	void OnFriendSlotSelected( GameObject target )
	{
		// Yield to the 'send' button if it's visible
		if (_waitingForSend)
		{
			return;
		}
		
		// Update the send button
		UpdatedSendButton();
	}
	
	// Find a friend cell by their uid, return <null> if not found.
	private FriendCell FindFriendCell( string playerId )
	{
		foreach (FriendCell cell in _friendCells)
		{
			if (cell.Friend.PlayerID == playerId)
			{
				return cell;
			}
		}
		return null;
	}

	// Respond to a "send" button being clicked
	void OnClickSend( GameObject target )
	{
		// Yield to the 'send' button if it's visible
		if (_waitingForSend)
		{
			return;
		}

		List<MarketV2EntitySocial> acceptList = new List<MarketV2EntitySocial>(0);
		List<MarketV2EntitySocial> rejectList = new List<MarketV2EntitySocial>(0);

		// Separate requests into accept and reject
		foreach (MarketV2EntitySocial request in _requests)
		{
			// A request can have no cell, for example when its friend was not found, and is then
			// left out of both lists.
			FriendCell cell = FindFriendCell(request.OwnerId);

			if (cell == null)
			{
				// Weird issue with trailing requests
				continue;
			}
			
			if (cell.GiftingCheckBox.value)
			{
				acceptList.Add(request);
			}
			else
			{
				rejectList.Add(request);
			}
		}
		
		if (acceptList.Count == 0)
		{
			// No action possible
			return;
		}

		// Wait for all messages to be sent
		_waitingForSend = true;
		
		// Send the gifts to the friends
		foreach (MarketV2EntitySocial entity in acceptList)
		{
			FriendCell cell = FindFriendCell(entity.OwnerId);

			// Weird issue with trailing requests and not finding the cell even though the request should have the matching player Id.
			// Just removing the requests and ignoring this one.
			if (cell == null)
			{
				continue;
			}

			cell.SetState(FriendCell.State.SENT_GIFT);
			cell.GiftingCheckBox.value = false;

			// Send
			string playerId = entity.OwnerId;
			// On failure the send is tried once more, without a callback, so it is never retried
			// again.
			_giftingManager.SendSocialEntityToPlayerId(playerId, _socialGiftId, 1, SocialGiftManager.RequestType.SendGift, _parentController.DestinationLabel, (result) =>
				{ 
					if (!result)
					{
						_giftingManager.SendSocialEntityToPlayerId(playerId, _socialGiftId, 1, SocialGiftManager.RequestType.SendGift, _parentController.DestinationLabel);
						SVDebugLog.SplunkLog("Social Gift Failed to send Error: failed to send " + _socialGiftId + " to " + playerId, "", "", false);
					}
				}
			);

			// Clear the request both locally and remote.  Also removing the request locally, so that the clear button does not try to close it again remotely.
			entity.CloseRemotely();
			_requests.Remove(entity);
		}
		
		// Send stats
		StatManager.Instance.TrackCount( "hud_clicks", "social", string.IsNullOrEmpty(statClassOverride)?"gifting":statClassOverride, "gift_requested_send", "click_send",  "" + acceptList.Count);

		// Wait until clice is over to close the tab, needed so that the last gifts does not take away focus from this tab and switch to another one.
		StartCoroutine(CloseAfterDelay());
	}

	private IEnumerator CloseAfterDelay()
	{
		// Wait until clice is over to close the tab, needed so that the last gifts does not take away focus from this tab and switch to another one.
		yield return new WaitForSeconds(0.7f);	// Based off the PlayAnimatedPressEffect on the UIImageButton that takes 0.5f;

		// _waitingForSend is never reset here, so the panel takes no more sends after this.
		TransitionToNextScreen();
	}

	// Respond to the "delete" button being clicked
	private void OnClickDelete(GameObject target)
	{
		// Separate requests into deleted vs kept
		List<MarketV2EntitySocial> deleteList = new List<MarketV2EntitySocial>(0);

		foreach (MarketV2EntitySocial request in _requests)
		{
			FriendCell cell = FindFriendCell(request.OwnerId);
			if (cell == null)
			{
				// Weird issue with trailing requests
				continue;
			}
			
			if (cell.GiftingCheckBox.value)
			{
				// Uncheck it
				cell.GiftingCheckBox.value = false;
				deleteList.Add(request);
			}
		}
		
		if (deleteList.Count == 0)
		{
			// No action possible
			return;
		}
		
		// Delete the entities
		foreach (MarketV2EntitySocial entity in deleteList)
		{
			// Clear the request both locally and remote.  And remove the request locally, so that the clear button does not try to close it again remotely.
			entity.CloseRemotely();
			_requests.Remove(entity);
		}

		// Rebuilds the cells so deleted friends disappear and the description count updates.
		SetupFriends();

		// If all the requests were deleted immediately entity over to the next screen
		if(_requests.Count == 0)
		{
			// Wait until clice is over to close the tab, needed so that the last gifts does not take away focus from this tab and switch to another one.
			StartCoroutine(CloseAfterDelay());
		}
	}

	protected virtual void TransitionToNextScreen()
	{
		// After all gifts are remove close the Dialog or Polish the UI somehow 
		if (_parentController.GiftsCache.Count > 0)
		{
			_parentController.TransitionToGiftingTab(_parentController.GiftingReceiveTab);
		}
		else
		{
			_parentController.TransitionToGiftingTab(_parentController.GiftingSendTab);
		}
	}


	public void OnClickSelectAll()
	{
		SelectAll(true);
	}

	public void OnClickDeselectAll()
	{
		SelectAll(false);
	}

	private void SelectAll(bool enabled)
	{
		foreach (FriendCell cell in _friendCells)
		{
			if (cell != null && cell.GiftingCheckBox != null)
			{
				cell.GiftingCheckBox.value = enabled;
			}
		}

		if (SelectAllButton != null && SelectAllButton.gameObject != null)
		{
			// Only one of Select All and Deselect All is shown, and it matches the new state.
			SelectAllButton.gameObject.SetActive(!enabled);
		}
		if (DeselectAllButton != null && DeselectAllButton.gameObject != null)
		{
			DeselectAllButton.gameObject.SetActive(enabled);
		}

		UpdatedSendButton();
	}

	private void UpdatedSendButton()
	{
		bool somethingChecked = false;
		bool somethingUnchecked = false;
		foreach (FriendCell cell in _friendCells)
		{
			if (cell != null && cell.GiftingCheckBox != null)
			{
				if (cell.GiftingCheckBox.value)
				{
					somethingChecked = true;
				}
				else
				{
					somethingUnchecked = true;
				}
			}

		}

		// Both actions need at least one checked friend; with no cells, both stay disabled.
		AcceptButton.isEnabled = somethingChecked;
		DeleteButton.isEnabled = somethingChecked;

		if (SelectAllButton != null && SelectAllButton.gameObject != null)
		{
			SelectAllButton.gameObject.SetActive(somethingUnchecked);
		}
		if (DeselectAllButton != null && DeselectAllButton.gameObject != null)
		{
			// Deselect All shows only when every cell is checked, including when there are no
			// cells.
			DeselectAllButton.gameObject.SetActive(!somethingUnchecked);
		}
	}
}
