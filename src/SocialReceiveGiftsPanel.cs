/*
 * Lists received social gifts as friend cells in a scrolling grid and lets the player accept them
 * one at a time or all at once. Start takes the gift list from the parent SocialGiftDialog's
 * GiftsCache and logs a view stat. It then builds the cells straight away, or waits for
 * FriendsDataUpdated, which rebuilds the grid through SetupFriends. Each cell's accept button is
 * routed to OnTapCell; OnClickAccept grants every eligible gift in one pass. Once nothing
 * acceptable is left, CloseAfterDelay arms a timer that Update checks each frame before
 * TransitionDialog moves the parent to its send tab. After _closing is set, further taps, accepts
 * and rebuilds are ignored.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Zdk.MarketV2Entity;
using Legacy.Wellezo.Zdk.ZLocalization;
using System.Linq;

public class SocialReceiveGiftsPanel : UIBinderBase
{
	/// <summary>
	/// Holds the name of the bound property, not the gift id itself; HandlePropertyChanged compares
	/// change names against it and OnBind reads the property it names.
	/// </summary>
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindSocialGiftId;
	
	/// <summary>
	/// Item id of the gift currency, set by OnBind from SocialGiftIdOverride when that is not
	/// empty, otherwise from the bound property; Start uses it for the inventory count and
	/// SetupGift for the cell icon.
	/// </summary>
	protected string _socialGiftId;

	/// <summary>
	/// When null or empty, every stat call in this class uses the phylum "gifting" instead.
	/// </summary>
	public string statPhylumOverride = null;
	public string SocialGiftIdOverride = null;

	public UIScrollView draggablePanel;

	public UIGrid itemGrid;

	public GameObject scrollHitZone;

	public Transform spinner;
	
	public GameObject CellPrefab;

	public UILabel TitleLabel;

	public UILabel CountLabel;

	public UIButton AcceptButton;
	
	public GameObjectSwitch IconSwitch;
	public const string SOCIAL_GIFT_ICON_KEY = "SocialGift";

	/// <summary>
	/// Set by SetupFriends; from then on Update enables AcceptButton every frame.
	/// </summary>
	protected bool _friendsLoaded = false;

	protected bool _closing = false;

	/// <summary>
	/// Keeps Update from calling TransitionDialog more than once per armed close.
	/// </summary>
	protected bool _closeStarted = false;

	/// <summary>
	/// Example: an accept at Time.time 10.0 sets _closeTime to 11.2.
	/// </summary>
	protected float _closeDelaySeconds = 1.2f;

	protected float _closeTime = 0f;

	/// <summary>
	/// Running total of the gift currency, seeded from the inventory in Start and raised by each
	/// single accept; OnTapCell checks the cap against this total rather than rereading the
	/// inventory.
	/// </summary>
	protected int _giftCount = 0;

	protected SocialGiftDialog _parentController;

	protected SocialGiftManager _giftingManager;

	protected List<MarketV2EntitySocial> _gifts;

	/// <summary>
	/// Rebuilt by SetupFriends with one cell per gift whose owner resolves to a friend.
	/// </summary>
	protected List<FriendCell> _friendCells;

	protected override void Start()
	{
		base.Start();

		_giftingManager = SocialGiftManager.Instance;

		_parentController = NGUITools.FindInParents<SocialGiftDialog>(this.gameObject);

		_gifts = _parentController.GiftsCache;

		StatOpen();

		// The button stays disabled until friend data has loaded; Update enables it afterwards.
		AcceptButton.isEnabled = false;

		if(spinner != null) {
			spinner.GetComponent<FadeGroup>().Alpha = 1f;
		}

		SVEngineNotifications.FriendsDataUpdated += OnFriendsDataUpdated;

		// With cached gifts the grid is built now; otherwise it is built when FriendsDataUpdated
		// fires.
		if(_gifts != null && _gifts.Count > 0) {
			SetupFriends();
		}

		SVInventory currencyInventory = SVPlayer.Instance.GetInventory("currency");
		_giftCount = currencyInventory.GetCount(_socialGiftId);
	}

	protected virtual void StatOpen()
	{
		// The current number of sendGifts alerts is sent as the last stat value, formatted as an
		// invariant string.
		int alertCount = SVAlertManager.NumAlertsForCategory("sendGifts");

		StatManager.Instance.TrackCount("hud_clicks",
		                                "social",
		                                string.IsNullOrEmpty(statPhylumOverride) ?
		                                "gifting" : statPhylumOverride,
		                                "gift_accept",
		                                "view",
		                                WellezoConvert.ToStringInvariant(alertCount));

		StatManager.Instance.TrackSocialGifting("gift_accept", "view", WellezoConvert.ToStringInvariant(alertCount));
	}

	private void Update()
	{
		// Turns the spinner at 360/1.5 = 240 degrees per second, one turn every 1.5 seconds;
		// SetupFriends nulls the field, which stops the rotation.
		if(spinner != null)
		{
			Vector3 euler = spinner.localEulerAngles;
			euler.z = euler.z - Time.deltaTime * 360f/1.5f;
			spinner.localEulerAngles = euler;
		}

		if(_friendsLoaded) {
			AcceptButton.isEnabled = true;
		}

		if(_closing) {
			// Fires only once the delay has passed and no transition has started yet.
			if(!_closeStarted && Time.time >= _closeTime) {
				TransitionDialog();
			}
		}
	}

	/// <summary>
	/// Reached from Update after the close delay, or directly from OnClickAccept when nothing
	/// acceptable remains.
	/// </summary>
	protected virtual void TransitionDialog()
	{
		_parentController.TransitionToGiftingTab(_parentController.GiftingSendTab);
		_closeStarted = true;
	}

	protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// Null arguments and changes to other properties are ignored.
		if(e != null && e.PropertyName == bindSocialGiftId) {
			CheckAndBind();
		}
	}

	protected override void OnBind()
	{
		if(string.IsNullOrEmpty(SocialGiftIdOverride)) {
			_socialGiftId = this.GetPropertyValue<string>(bindSocialGiftId);
		} else {
			_socialGiftId = SocialGiftIdOverride;
		}
	}

	protected override void OnDestroy()
	{
		// Removes the handler added in Start so the event no longer reaches a destroyed panel.
		SVEngineNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;
	}

	private void OnFriendsDataUpdated(bool error)
	{
		// On a friend query error the panel closes and a generic error dialog is shown instead of
		// the grid.
		if(error)
		{
			SVUIManager.Instance.CloseDialog(gameObject, false);
			
			SVGenericDialog.Open(ZLoc.T("Dialogs", "Error"),
			                     ZLoc.T("App", "fb_friends_query_error"),
			                     ZLoc.T("Dialogs", "OK"));
		}
		else
		{
			SetupFriends(error);
		}
	}

	/// <summary>
	/// Returns the first gift whose OwnerId matches, or null; when one owner has several gifts,
	/// only the earliest in the list is found until it is removed.
	/// </summary>
	private MarketV2EntitySocial FindGift(string pid)
	{
		foreach(MarketV2EntitySocial gift in _gifts) {
			if(gift.OwnerId == pid) {
				return gift;
			}
		}
		return null;
	}

	private FriendCell FindFriendCell(string pid)
	{
		foreach(FriendCell cell in _friendCells) {
			if(cell.Friend.PlayerID == pid) {
				return cell;
			}
		}
		return null;
	}

	private void SetupFriends(bool error)
	{
		if(error) {
			return;
		} else {
			SetupFriends();
		}
	}

	private void SetupFriends()
	{
		SVEngineNotifications.FriendsDataUpdated -= SetupFriends;

		// A friend update arriving after closing has begun does not rebuild the grid.
		if(_closing) {
			return;
		}

		_friendsLoaded = true;

		if(spinner != null) {
			spinner.GetComponent<FadeGroup>().Alpha = 0;
			spinner = null;
		}

		// Each child is unparented before it is destroyed so childCount drops at once; Unity
		// destroys objects only at the end of the frame, so without this the loop would not end.
		while(itemGrid.transform.childCount > 0) {
			Transform trans = itemGrid.transform.GetChild(0);
			trans.parent = null;
			NGUITools.Destroy(trans.gameObject);
		}
		
		_friendCells = new List<FriendCell>(0);

		int thankCount = 0;

		string firstFriendName = string.Empty;

		List<string> MarketItemIds = new List<string>(0);

		// First pass: takes the farm name of the first gift whose owner is a known friend and
		// skips repeat owners. Example: gifts from an unknown owner, then B, then C give B's name.
		foreach(MarketV2EntitySocial gift in _gifts)
		{
			Friend friend = SocialManager.Instance.GetFriendByPID(gift.OwnerId);
			if(friend == null)
			{
				continue;
			}
			else if(MarketItemIds.Contains(gift.OwnerId))
			{
				continue;
			}
			else
			{
				firstFriendName = (firstFriendName.Length > 0 ? firstFriendName : friend.FarmName);
				MarketItemIds.Add(gift.OwnerId);
			}
		}
		
		int idx = 0;
		// idx rises for every gift, skipped ones included, so cell names keep the list order.
		foreach(MarketV2EntitySocial gift in _gifts)
		{
			SetupGift(idx++, gift);
		}

		string titleKey = "FriendsAccept";
		
		// Counts the gifts besides the named one, including gifts from unknown owners. Example: 3
		// gifts give 2 and the plural text; 1 gift gives 0 and the singular text; an empty list
		// gives -1 and also the singular text.
		int count = _gifts.Count-1;

		IconSwitch.SetState(SOCIAL_GIFT_ICON_KEY);
		
		TitleLabel.text = ZLoc.T2("Dialogs", titleKey + "_title");
		
		bool isThankYou = thankCount > 0;
		if(isThankYou) {
			titleKey += "_thank";
		}
		
		if(count<1) {
			CountLabel.text = ZLoc.T2("Dialogs", titleKey + "_desc_singular", "friendName", firstFriendName);
		} else {
			CountLabel.text = ZLoc.T2("Dialogs", titleKey+"_desc", "friendName", firstFriendName, "count", count);
		}

		// Lays out the newly added cells, then scrolls the panel back to its start.
		UIHelper.ForceRepositionGrid(gameObject, itemGrid);

		draggablePanel.ResetPosition();
		
		UILabel activeAcceptLabel = AcceptButton.GetComponentInChildren<UILabel>();
		
		string acceptKey = "FriendsAccept_button";
		if(isThankYou) {
			acceptKey = "FriendsAcceptAndThank_button";
		}
		
		if(activeAcceptLabel != null) {
			activeAcceptLabel.text = ZLoc.T2("Dialogs", acceptKey);
		}
	}
	
	/// <summary>
	/// Adds a cell only when the owner resolves to a friend, and marks the gift viewed. The icon
	/// background shows only for amounts above 1. The object name is idx padded to four digits (7
	/// becomes "0007") so that name order matches list order.
	/// </summary>
	private void SetupGift(int idx, MarketV2EntitySocial gift)
	{
		Friend friend = SocialManager.Instance.GetFriendByPID(gift.OwnerId);
		if(friend != null)
		{
			SocialGiftManager.Instance.MarkMarketItemViewed(gift);
			
			FriendCell cell = NGUITools.AddChild(itemGrid.gameObject, CellPrefab.gameObject).GetComponent<FriendCell>();

			ProtoInventoryItem protoItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_socialGiftId);

			cell.SetupForwardEvents(scrollHitZone);

			// Clicks on the cell's accept button are sent by name to OnTapCell on this panel.
			UIButtonMessage message = cell.AcceptButton.gameObject.AddComponent<UIButtonMessage>();
			message.target = this.gameObject;
			message.functionName = "OnTapCell";
			
			GameObjectSwitch icons = cell.AcceptButton.GetComponentInChildren<GameObjectSwitch>();
			if(icons != null) {
				icons.SetState(SocialHelpManager.kGift, protoItem != null ? protoItem.icon : null);
				if(icons.Background != null) {
					icons.Background.SetActive(gift.Amount > 1);
				}
			}
			
			cell.Setup(friend, FriendCell.State.ACCEPT_GIFT, gift.Amount, true, gift.IsFirstTimeGift);
			cell.SetExpiry(SocialGiftManager.Instance.GetEntityExpirationForReceiver(gift));
			
			// for sorting purposes
			cell.gameObject.name = "" + string.Format("{0:0000}", idx);
			
			_friendCells.Add(cell);
		}
	}
	
	/// <summary>
	/// Arms the close timer; clearing _closeStarted lets Update run the transition once after the
	/// new deadline.
	/// </summary>
	private void CloseAfterDelay(float delay)
	{
		_closing = true;
		_closeStarted = false;
		_closeTime = Time.time + delay;
	}

	private void OnClickAccept(GameObject target) {
		if(_closing) {
			return;
		}
		
		if(AnyAcceptableGiftsRemaining()) {
			
			int count = 0;
			
			SVInventory currencyInventory = SVPlayer.Instance.GetInventory("currency");
			// For a sunshine destination with speed seeds already at cap, the cap dialog opens and
			// nothing is granted.
			if(_parentController.DestinationLabel == SocialGiftManager.DestinationType.SUNSHINE &&
			   currencyInventory.IsAtInventoryCap("speedseed")) {
				SVUIManager.Instance.OpenCustomDialog<SpeedSeedInventoryCapDialog>();
				return;
			}
			
			string dotNotifyItem = string.Empty;
			// Grants each gift that has a cell, is unexpired and still shows its accept button. A
			// gift that would push its item past the maximum is skipped and remembered for the
			// toaster. Example: count 95, amount 10, max 100 gives 105 > 100, so it is skipped.
			foreach(MarketV2EntitySocial gift in _gifts)
			{
				FriendCell cell = FindFriendCell(gift.OwnerId);
				if(cell != null && !gift.IsExpired() && cell.AcceptButton.gameObject.activeSelf)
				{
					if(currencyInventory.GetCount(gift.ItemId) + gift.Amount > currencyInventory.GetMaxValue(gift.ItemId)){
						dotNotifyItem = gift.ItemId;
					} else {
						Friend item = SocialManager.Instance.GetFriendByPID(gift.OwnerId);
						
						cell.Setup(item, FriendCell.State.ACCEPTED_GIFT, 0, true, false);
						
						UIHelper.DooberReward(gift.ItemId, gift.Amount, cell.ReceivedGroup.transform.position, 0, false, false, false, false, false, true, 0.5f);
						
						gift.GrantAndClose();
						
						++count;
					}
				}
			}
			
			// The logged value is the number of gifts actually granted.
			StatManager.Instance.TrackCount("hud_clicks",
			                                "social",
			                                string.IsNullOrEmpty(statPhylumOverride) ? "gifting" : statPhylumOverride,
			                                "gift_accept",
			                                "click_accept_all",
			                                "" + count);
			SVGameNotifications.RaiseFriendGiftAccepted();

			if(SVExtensions.IsNotNullOrEmpty(dotNotifyItem)){
				ProtoInventoryItem invItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(dotNotifyItem);
				if(invItem != null) {
					ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs",
					                                      "Toaster_useMore",
					                                      "item",
					                                      invItem.GetItemNameToken(1)),
					                              2.0f,
					                              invItem.Icon);
				}
			}

			// The close is armed even when no gift could be granted.
			CloseAfterDelay(_closeDelaySeconds);
		} else {

			TransitionDialog();
		}
	}

	/// <summary>
	/// True while any cell's gift, looked up by owner, is unexpired and its accept button is still
	/// active.
	/// </summary>
	private bool AnyAcceptableGiftsRemaining()
	{
		foreach(FriendCell cell in _friendCells)
		{
			MarketV2EntitySocial gift = FindGift(cell.Friend.PlayerID);

			if(gift != null && !gift.IsExpired() && cell.AcceptButton.gameObject.activeSelf)
			{
				return true;
			}
		}
		return false;
	}
	
	private void OnTapCell(GameObject target)
	{
		if(_closing) {
			return;
		}
		
		// Finds the cell owning the tapped button; the break after a grant means one tap grants
		// one gift at most.
		UIButton button = target.GetComponent<UIButton>();
		if(button != null)
		{
			foreach(FriendCell cell in _friendCells)
			{
				if(button == cell.AcceptButton)
				{
					MarketV2EntitySocial gift = FindGift(cell.Friend.PlayerID);
					if(gift != null && !gift.IsExpired() && cell.AcceptButton.gameObject.activeSelf) {
						SVInventory currencyInventory = SVPlayer.Instance.GetInventory("currency");
						// Only speed seeds are blocked at the cap; other items go on to be
						// granted. Example: _giftCount 8, amount 5, max 10 gives 13 > 10, so a
						// speed seed gift opens the cap dialog.
						if(currencyInventory.IsAtInventoryCap(gift.ItemId) || 
						   _giftCount + gift.Amount > currencyInventory.GetMaxValue(gift.ItemId)){
							if(gift.ItemId == "speedseed")
							{
								SVUIManager.Instance.OpenCustomDialog<SpeedSeedInventoryCapDialog>();
								return;
							}
						}
						
						_giftCount += gift.Amount;
						
						Friend item = SocialManager.Instance.GetFriendByPID(gift.OwnerId);

						cell.Setup(item, FriendCell.State.ACCEPTED_GIFT, 0, true, false);
						gift.GrantAndClose();

						UIHelper.DooberReward(gift.ItemId, gift.Amount, cell.ReceivedGroup.transform.position, 0, false, false, false, false, false, true, 0.5f);
						
						StatManager.Instance.TrackCount("hud_clicks",
						                                "social",
						                                string.IsNullOrEmpty(statPhylumOverride) ? "gifting" : statPhylumOverride,
						                                "gift_accept",
						                                "click_accept",
						                                "1");

						// Removing the granted gift lets FindGift return the owner's next gift on
						// a later tap.
						_gifts.Remove(gift);

						SVGameNotifications.RaiseFriendGiftAccepted();
						
						// Once no acceptable gift is left, the panel closes after the standard
						// delay.
						if(!AnyAcceptableGiftsRemaining())
						{
							CloseAfterDelay(_closeDelaySeconds);
						}
						break;
					}
				}
			}
		}
	}
}
