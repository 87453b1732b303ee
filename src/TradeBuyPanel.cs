/*
 * Drives one tab, Global or Friends, of a trading buy screen that lists sellers and their offers.
 * RefreshOffers resets the panel and picks a level-locked, social-locked or open layout.
 * PerformFetch builds the seller list from SeafarerManager users through BuildSortedOffersList,
 * GetTradeDataList and the trim steps, and may insert an NPC seller. CellDim and PopulateCell size
 * and fill one row per seller. _refreshInProgress is shared by RefreshOffers, Update and
 * OnFinishFetch to keep refreshes from overlapping. A tutorial (FTUE) mode swaps in two local
 * offers, completes purchases without the server, and ends on a timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Legacy.Wellezo.Zdk;
using ZLoc = Legacy.Wellezo.Zdk.ZLocalization.ZLoc;

public class TradeBuyPanel : MonoBehaviour, ISVSimpleStreamingScrollPanel
{
	public GameObject BuyHeaderCellPrefab;
	public GameObject BuyCellPrefab;
	public GameObject FriendCardPrefab;
	public GameObject LevelLockedContainer;
	public GameObject SocialLockedContainer;
	public GameObject GameCenterConnect;
	public GameObject GooglePlusConnect;
	public GameObject DescriptionGroup;
	public GameObject DragPanel;
	public UIGrid BuyGrid;
	public UIScrollView DraggablePanel;
	public UILabel RefreshLabel;
	public UILabel UnlockDescription;
	public SVLocLabel UnlockLevelLabel;
	public UILabel OrLabel;
	public UIButton InviteButton;
	public UIButton RefreshButton;
	public UILabel NoOffersLabel;
	public GameObject Icon;
	public GameObject SpeedUpButton;
	public UILabel SpeedUpButtonLabel;
	public GameObject SpeedUpButtonDisabled;
	public UILabel SpeedUpButtonLabelDisabled;
	/// <summary>
	/// Set after a paid speed-up. While it is set and the sync restarted at most ten seconds ago,
	/// UpdateSkipButton keeps the button disabled; its final branch clears the flag.
	/// </summary>
	private bool _didSpeedUp = false;
	public GameObject SpinnerPrefab;
	public GameObject SpinnerAnchor;
	/// <summary>
	/// Created under SpinnerAnchor in Start and given a FadeGroup. PerformFetch shows it at alpha 1
	/// and OnFinishFetch sets alpha 0.
	/// </summary>
	private GameObject _spinner;
	
	public const string PERF_TRACK_FETCHGLOBAL = "Fetch_TradeBuyPanelGlobal";
	private const string PERF_TRACK_FETCHFRIENDS = "Fetch_TradeBuyPanelFriends";
	public const string NPC_ID = "NPC";
	/// <summary>
	/// Per-seller cap applied by TrimAnCapSellerOffers. PopulateCell also pads to this many slots
	/// when a seller has more than four offers.
	/// </summary>
	public const int MAX_SELLER_OFFERS_TO_SHOW = 8;
	
	public TradingTab TabType;
	private SeafarerManager _seafarer = null;
	/// <summary>
	/// While true, RefreshOffers returns at once, Update skips its timed refresh, and OnEnable
	/// leaves dragging off.
	/// </summary>
	private bool _refreshInProgress = false;
	/// <summary>
	/// Starts true, so the first Update re-checks authentication. Once the check passes, Update
	/// clears the flag and forces a new refresh.
	/// </summary>
	private bool _isSocialLocked = true;
	private int _unlockLevel = 0;
	/// <summary>
	/// Seller profiles keyed by player id. PopulateCell's GetFriend callbacks fill it, and
	/// OnFriendUpdate replaces only entries already present.
	/// </summary>
	private Dictionary<string, Friend> _sellersFriendData = new Dictionary<string, Friend>();
	/// <summary>
	/// SellerOffers shown by the panel. Null means no fetch result is held, so PerformFetch goes to
	/// the server; RefreshOffers resets it to null.
	/// </summary>
	private List<object> _sellers = null;
	
	private bool _ftueActive = false;
	/// <summary>
	/// Absolute Time.time at which the tutorial ends; zero means not scheduled. SetSold sets it to
	/// the purchase time plus FtueEndDelay, so a buy at 12.0 s ends the tutorial at 15.0 s.
	/// </summary>
	private float _ftueEndTimer = 0;
	private const float FtueEndDelay = 3f;
	private string HeroName = "Marie_Merryweather_01";
	
	public enum TradingTab
	{
		Global,
		Friends
	}
	public void Awake()
	{
		// Caches the manager and its unlock level before Start runs. The grid is disabled, and the
		// speed-up and description widgets stay hidden until RefreshOffers or UpdateSkipButton
		// show them.
		_seafarer = SeafarerManager.Instance;
		_unlockLevel = SeafarerManager.Instance.UnlockLevel;
		if(BuyGrid != null)
		{
			BuyGrid.enabled = false;
		}
		if(SpeedUpButton != null)
		{
			SpeedUpButton.SetActive(false);
		}
		if(SpeedUpButtonDisabled != null)
		{
			SpeedUpButtonDisabled.SetActive(false);
		}
		if(DescriptionGroup != null)
		{
			DescriptionGroup.SetActive(false);
		}
	}
	
	private void OnFriendUpdate(Friend friend)
	{
		// Players not already cached are ignored, so the cache only ever holds sellers this panel
		// has shown.
		if(_sellersFriendData.ContainsKey(friend.PlayerID))
		{
			_sellersFriendData[friend.PlayerID] = friend;
		}
	}

	public void Start()
	{
		// Both subscriptions are removed in OnDestroy. Clearing global trading triggers
		// RefreshOffers.
		SeafarerManager.OnClearGlobalTrading += RefreshOffers;
		Friend.FriendUpdate += OnFriendUpdate;

		// Read once here. RefreshOffers below depends on it to skip the social lock.
		_ftueActive = SeafarerManager.IsTradingFTUEActive();
		if(SpinnerPrefab != null)
		 {
		_spinner = NGUITools.AddChild(SpinnerAnchor, SpinnerPrefab);
		if (_spinner != null)
			{
                // PerformFetch and OnFinishFetch set this FadeGroup's Alpha to show and hide the
                // spinner.
                if (_spinner.GetComponent<FadeGroup>() == null)
                {
                    _spinner.AddComponent<FadeGroup>(); 
                }
                _spinner.SetActive(false);
			}
		}
		
		// Runs after _ftueActive is set, so in the tutorial the panel opens unlocked even without
		// social authentication.
		RefreshOffers();
		
		if(_ftueActive)
		{
			var commDialog = SVUIManager.Instance.GetOpenDialogByType<CommunityDialog>();
			// Disables tapping outside the surrounding community dialog while the tutorial speech
			// runs.
			UIHelper.DisableTapOutside(commDialog.gameObject);
			SpeechForFTUE("seafarer_ftue_buy");
		}
	}
	
	private void EndTradingFTUE()
	{
		// The guard makes this run at most once. It resets _isSocialLocked to true so that Update
		// re-runs the authentication check on its next frame.
		if(_ftueActive)
		{
			FTUENotifDialog.HideDialog();
			BouncyArrow.RemoveArrow();
			SeafarerManager.EndTradingFTUE();
			_isSocialLocked = true;
			_ftueActive = false;
		}
	}
	
	private void SpeechForFTUE(string locKey)
	{
		if(_ftueActive)
		{
			FTUENotifDialog.ShowDialog("Dialogs", locKey, HeroName);
		}
	}
	

	private void OnEnable()
	{		
		// Scrolling comes back only after a fetch has finished. RefreshOffers disables the scroll
		// view and nulls _sellers until OnFinishFetch.
		if(_sellers != null && !_refreshInProgress)
		{
			EnableDrag();
		}
	}
	private void OnDisable()
	{
		if(_ftueActive)
		{
			EndTradingFTUE();

			// Leaving during the tutorial ends it. If the player is online and this tab's
			// authentication check fails, a connect dialog limited to onlyFacebook opens and a
			// view count is recorded. The Global check always passes, so this only happens on the
			// Friends tab.
			if(SocialManager.Instance != null && !CheckAuthenticationCondition() && NetStatus.IsOnline())
			{
				var dialog = SVUIManager.Instance.OpenCustomDialog<FriendsConnectDialog>();
				if(dialog != null)
				{
					dialog.onlyFacebook = true;
					StatManager.Instance.TrackCount("hud_clicks", "social", "trading_global", "ftue_fb_connect_dialog", "view", 1);
				}

			}
		}
	}
	private void OnDestroy()
	{
		SeafarerManager.OnClearGlobalTrading -= RefreshOffers;
        Friend.FriendUpdate -= OnFriendUpdate;

		if(_seafarer != null)
		{
			_seafarer.ClearItems();
		}
	}
	
	public void Update()
	{
		// In the tutorial nothing below runs until SetSold's end timer has passed. The frame that
		// crosses it ends the tutorial and then falls through to the normal checks.
		if(_ftueActive)
		{
			if(_ftueEndTimer > 0 && Time.time >= _ftueEndTimer)
			{
				EndTradingFTUE();
				
				// If this tab still lacks authentication, the locked view is shown. Each collider
				// inside it gets a UIButtonMessage that routes taps to OnConnectClick on this
				// object.
				if(!CheckAuthenticationCondition())
				{
					SetupSocialLocked(true);
					BoxCollider[] Colliders = SocialLockedContainer.GetComponentsInChildren<BoxCollider>(true);
					foreach(var col in Colliders)
					{
						var buttonMessage = col.gameObject.AddComponent<UIButtonMessage>();
						buttonMessage.target = gameObject;
						buttonMessage.functionName = "OnConnectClick";
					}
				}
			}
			else
			{
				return;
			}
		}
		
		//switch Social to non locked if any conditions are fufilled
		if(_isSocialLocked)
		{
			// _refreshInProgress is cleared first, so this RefreshOffers call proceeds even while
			// an earlier refresh is marked as running. On the Global tab the check always passes,
			// so this happens on the first Update.
			if(CheckAuthenticationCondition())
			{
				_isSocialLocked = false;
				_refreshInProgress = false;
				RefreshOffers();
			}
		}
		
		if(RefreshLabel != null)
		{
			// The same remaining-seconds value drives the countdown text and the automatic reload.
			// At zero or below, global offers are cleared and refetched unless a refresh is
			// already running.
			int remaining = _seafarer.SecondsUntilNextSync();
			RefreshLabel.text = ZLoc.T2("Dialogs", "TradePanelRefresh", "time", SVTime.SecondsAsFormattedString(remaining, 2));
			if(remaining <= 0 && !_refreshInProgress)
			{
				SeafarerManager.Instance.ClearGlobalOffers();
				RefreshOffers();
			}
		}
		// The speed-up button is managed only once the tab is unlocked both socially and by level.
		if(!_isSocialLocked && SVLevelManager.Instance.Level >= _unlockLevel)
		{
			UpdateSkipButton();
		}
	}
	
	private void UpdateSkipButton()
	{
		if(SpeedUpButton != null && SpeedUpButtonDisabled != null)
		{
			// A cost of zero or less leaves both buttons as they are, which is hidden after Awake.
			int buyThroughAmount = (int)SVProtoDatabase.GetSetting("SeafaringGlobalOffersRefreshCost");
			if (buyThroughAmount > 0)
			{
				int refreshHours = (int)SVProtoDatabase.GetSetting("SeafaringRandomOfferTime");
				int secondsRemaining = _seafarer.SecondsUntilNextSync();
				// Three cases. With ten seconds or fewer left, the disabled button shows. Right
				// after a paid speed-up, while refreshHours minus secondsRemaining is at most 10,
				// it also stays disabled. Otherwise the active button shows and _didSpeedUp is
				// cleared. For example, refreshHours 3600 with 3595 remaining after a speed-up
				// gives 5, which is at most 10, so the button stays disabled.
				if(secondsRemaining <= 10)
				{
					SpeedUpButton.SetActive(false);
					SpeedUpButtonDisabled.SetActive(true);
				}
				else if((refreshHours - secondsRemaining) <= 10 && _didSpeedUp)
				{
					SpeedUpButton.SetActive(false);
					SpeedUpButtonDisabled.SetActive(true);
				}
				else
				{
					SpeedUpButton.SetActive(true);
					SpeedUpButtonDisabled.SetActive(false);
					_didSpeedUp = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Switches between the connect prompt and the normal controls and keeps _isSocialLocked
	/// matching what is on screen. The invite button is visible only when unlocked.
	/// </summary>
	private void SetupSocialLocked(bool locked)
	{
		if (InviteButton != null)
		{
			InviteButton.gameObject.SetActive(!locked);
		}
		if(locked)
		{
			_isSocialLocked = true;
			SocialLockedContainer.SetActive(true);
			if(RefreshButton != null)
			{
				RefreshButton.gameObject.SetActive(false);
			}
			// The "or" label and the Google Plus connect option are hidden for one client id. The
			// Game Center option is always hidden in the locked view.
			OrLabel.gameObject.SetActive(WellezoConstants.ClientId != ZDKClientID.Kindle);
			GooglePlusConnect.SetActive(WellezoConstants.ClientId != ZDKClientID.Kindle);
			GameCenterConnect.SetActive(false);
		}
		else
		{
			_isSocialLocked = false;
			SocialLockedContainer.SetActive(false);
			if(RefreshButton != null)
			{
				RefreshButton.gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Only the open layout clears the streaming panel. The data itself is produced later by
	/// PerformFetch.
	/// </summary>
	public void RefreshOffers()
	{
		if(_refreshInProgress)
		{
			return;
		}
		// Set here and cleared in OnFinishFetch, or by Update once the panel unlocks; if this returns early because the panel is
		// locked, no fetch runs, which also keeps Update from starting another refresh.
		_refreshInProgress = true;
		
		//Disable Panel Drag to vrify no issues during update
		if(null != DraggablePanel)
		{
			UIScrollView scrollView = DraggablePanel.gameObject.GetComponent<UIScrollView>();
			if(null != scrollView)
			{
				scrollView.enabled = false;
			}
		}
		// Dropping the cached list makes the next PerformFetch request fresh data instead of
		// returning the old sellers.
		_sellers = null;
		
		SVTooltip.DismissAllTooltips();
		if(NoOffersLabel != null)
		{
			NoOffersLabel.gameObject.SetActive(false);
		}
		
		// The level lock takes precedence over everything, including the tutorial.
		// SetSocialLocked(false) hides the social prompt, then the invite and refresh buttons are
		// hidden again because the level-locked view shows neither.
		if(SVLevelManager.Instance.Level < _unlockLevel)
		{
			// When trading is closed, the unlock label shows a temporarily-closed text instead of
			// the level requirement.
			if(UnlockLevelLabel != null && SeafarerManager.Instance.IsTradingClosed())
			{
				UnlockLevelLabel.LocKey = "seafarer_locked_tempclosed";
				UnlockLevelLabel.Localize();
			}
			SetupSocialLocked( false );
			LevelLockedContainer.SetActive(true);
			Icon.SetActive(true);
			DraggablePanel.gameObject.SetActive(false);
			DragPanel.gameObject.SetActive(false);
			if (InviteButton != null) 
			{
				InviteButton.gameObject.SetActive(false);
			}
			if (RefreshButton != null)
			{
				RefreshButton.gameObject.SetActive(false);
			}     
			return;
		}
		
		// Tutorial mode bypasses the social lock so its scripted offers can be bought without
		// authentication.
		if(!_ftueActive && !CheckAuthenticationCondition())
		{
			SetupSocialLocked(true);
			LevelLockedContainer.SetActive(false);
			Icon.SetActive(true);
			DraggablePanel.gameObject.SetActive(false);
			DragPanel.gameObject.SetActive(false);
			return;
		}
		SetupSocialLocked(false);
		LevelLockedContainer.SetActive(false);
		Icon.SetActive(false);
		DraggablePanel.gameObject.SetActive(true);
		DragPanel.gameObject.SetActive(true);
		if(UnlockDescription != null)
		{
			UnlockDescription.gameObject.SetActive(false);
		}
		
		// Clearing the streaming panel discards existing rows; with _sellers null, the next
		// PerformFetch takes the full fetch path.
		SVSimpleStreamingScrollPanel panel = this.gameObject.GetComponent<SVSimpleStreamingScrollPanel>();
		if (panel != null)
	    {
		    panel.Clear();
	    }
		
		if(DescriptionGroup != null)
		{
			DescriptionGroup.SetActive(!_ftueActive);
		}
		
		if(RefreshButton != null)
		{
			RefreshButton.gameObject.SetActive(true);
		}
		
		if(SpeedUpButton != null && SpeedUpButtonLabel != null && SpeedUpButtonLabelDisabled != null)
		{
			// The active and disabled labels both show the configured cost, formatted with the
			// invariant culture.
			int buyThroughAmount = (int)SVProtoDatabase.GetSetting("SeafaringGlobalOffersRefreshCost");
			SpeedUpButtonLabel.text = buyThroughAmount.ToStringInvariant();
			SpeedUpButtonLabelDisabled.text = buyThroughAmount.ToStringInvariant();
		}
     }
	
	/// <summary>
	/// Global needs no authentication. Friends passes if the player is in an unlocked alliance, has
	/// any social channel, or has at least one graph friend; a null GraphManager counts as no
	/// friends. Any other TabType returns false.
	/// </summary>
	bool CheckAuthenticationCondition()
	{
		switch(TabType)
		{
			case TradingTab.Global:
				return true; // no authentication required
				
			case TradingTab.Friends:			
				var graphFriends = GraphManager.Instance == null ? null : GraphManager.Instance.GetFriends();			
				return ((AllianceManager.IsUnlocked && AllianceManager.InAlliance) ||
					WellezoMiSocial.AnyChannels()    || (graphFriends!=null && graphFriends.Count>0));	
		}
		return false;
	}
	/// <summary>
	/// Global returns SortUsers order with friends and clan members removed. Friends returns the
	/// grouped order built below.
	/// </summary>
	List<string> BuildSortedOffersList(HashSet<string> users)
	{
		switch(TabType)
		{
		case TradingTab.Global:
			List<string> result = _seafarer.SortUsers(users);
			List<string> nonFriends = new List<string>(0);
			foreach(string user in result)
			{
				if(!_seafarer.isFriendOrClanMember(user))
				{
					nonFriends.Add(user);
				}
			}	
			return nonFriends;

		case TradingTab.Friends:
			HashSet<string> friendsWithOffers = new HashSet<string>();
			HashSet<string> friendsWithoutOffers = new HashSet<string>();
			HashSet<string> friendsWithUnavailable = new HashSet<string>();
			HashSet<string> clanMembersWithOffers = new HashSet<string>();
			HashSet<string> clanMembersWithoutOffers = new HashSet<string>();
			HashSet<string> clanMembersWithUnavailable = new HashSet<string>();

			// Split friends into hashsets by the state of their offers
			List<GraphFriend> friends = GraphManager.Instance.GetFriends();
			// A friend who is in users is grouped by offer status; statuses other than Valid and
			// Unavailable add the friend to no group. Friends not in users go to
			// friendsWithoutOffers. Entries failing IsFriendDataValid are skipped.
			if(friends != null)
			{
				
				foreach (GraphFriend friend in friends)
				{
					var data = friend.FriendData;
					if (IsFriendDataValid(data))
					{
						if (users.Contains(data.PlayerID))
						{							
							switch(_seafarer.GetSeafarerOfferStatus (data.PlayerID))
							{
							case SeafarerOfferStatus.Valid:
								friendsWithOffers.Add (data.PlayerID);
								break;
							case SeafarerOfferStatus.Unavailable:
								friendsWithUnavailable.Add(data.PlayerID);
								break;
							}
						}
						else
						{
							friendsWithoutOffers.Add (data.PlayerID);
						}
					}
				}
			}
			
			// Alliance members get the same grouping, excluding the local player. A member already
			// placed in friendsWithOffers or friendsWithoutOffers is not added to the clan groups.
			if (AllianceManager.InAlliance)
			{
				 foreach(var allianceMember in AllianceManager.CurrentAlliance.Members)
				{
					if (allianceMember != null && 
						allianceMember.Id != SVGameManager.PlayerID.ToStringInvariant() && 
						IsFriendDataValid(allianceMember.FriendInfo))
					{
						if (users.Contains(allianceMember.FriendInfo.PlayerID))
						{
							// there is a chance the alliance member is already a friend hence already on top of
							// the list so don't need to process it twice.
							if (!friendsWithOffers.Contains(allianceMember.FriendInfo.PlayerID))
							{
								switch(_seafarer.GetSeafarerOfferStatus (allianceMember.FriendInfo.PlayerID))
								{
								case SeafarerOfferStatus.Valid:
									clanMembersWithOffers.Add (allianceMember.FriendInfo.PlayerID);
									break;
								case SeafarerOfferStatus.Unavailable:
									clanMembersWithUnavailable.Add(allianceMember.FriendInfo.PlayerID);
									break;
								}
							}
						}
						else if  (!friendsWithoutOffers.Contains(allianceMember.FriendInfo.PlayerID))
						{
							clanMembersWithoutOffers.Add (allianceMember.FriendInfo.PlayerID);
						}
                    }
                }
            }

			// place sellers in each set to the top by most offers.
			List<string> sellers = _seafarer.SortUsersByNumOffers(friendsWithOffers);
			// Final order: friends with valid offers (most offers first), then clan members with
			// valid offers, then friends and clan members whose offers are unavailable, then both
			// without offers. HashSet enumeration order is unspecified, so order inside the last
			// four groups is too.
			sellers = sellers.Concat(_seafarer.SortUsersByNumOffers(clanMembersWithOffers)).ToList();

			// finally concatenated the users without sales
			sellers = sellers.Concat(friendsWithUnavailable.ToList()).ToList();
			sellers = sellers.Concat(clanMembersWithUnavailable.ToList()).ToList();
			sellers = sellers.Concat(friendsWithoutOffers.ToList()).ToList();
			sellers = sellers.Concat(clanMembersWithoutOffers.ToList()).ToList();
			
			//Dedup the list in case one user in a clan turns out not to be a friend :0
			return sellers.Distinct().ToList();
		}
		return null;
	}
	
	/// <summary>
	/// Requires an id, a name that is not blank after trimming, and a level strictly above the
	/// unlock level; a player exactly at the unlock level fails.
	/// </summary>
	bool IsFriendDataValid(Friend friend)
	{
		return friend != null && 
		!string.IsNullOrEmpty(friend.PlayerID) && 
		!string.IsNullOrEmpty(friend.Name) && 
		friend.Name.Trim() != string.Empty && 
		friend.Level > SeafarerManager.Instance.UnlockLevel;
	}
	
	void GetFriend(string zid, SeafarerManager.GetFriendDelegate callback)
	{
		_seafarer.GetFriend(zid, callback);
	}
			
	
	/// <summary>
	/// NPC and tutorial offers complete locally through onResponse(true). Other offers go to
	/// SeafarerManager.SetSold, which calls onResponse with its result. callback gets that result,
	/// but nothing is called when offer or its itemId is null.
	/// </summary>
	public void SetSold(TradeBuyOfferCell cell, SeafarerOffer offer, System.Action<bool> callback)
	{
        if (offer == null || offer.itemId == null)
        {
			return;
		}
        Action<bool> onResponse = (bool success) =>
		{
			if(success)
			{
				// The reward animation, inventory change, notification and tracking all happen
				// only on success.
				UIHelper.DooberReward(offer.itemId, offer.amount, cell.ItemIcon.transform.position, done:true); 
				_seafarer.BuyItems(offer.itemId, offer.amount);
				
				// Should raise these events only if transaction was successful
				SVGameNotifications.RaiseTradingBuyItemWithAmount(OfferTab, offer.itemId, offer.amount, offer.allianceOnly);

				var stats =StatManager.Instance;

				string amount = offer.amount.ToStringInvariant();
				if(offer.costItem != null)
				{
					// The outflow is price times amount; price 5 and amount 3 record -15 of
					// costItem.
					stats.TrackEconomy(-offer.price * offer.amount, offer.costItem, "outflow", "social_trading", offer.itemId, amount, OfferTab);
				}
				stats.TrackCount("game_actions", "social_trading", "view_buy", "buy", OfferTab, offer.itemId, 1);
					
				if(offer.seller != null)
				{
					stats.TrackSocial("trading_buy", offer.seller, OfferTab, offer.itemId, amount);
					if(offer.seller == NPC_ID)
					{						
						// soldNPCOffers is created on first use with itemsForSale slots, and every
						// slot is written, true only where the NPC offer matches by ==.
						// AddNPCSeller re-applies these flags by index when it rebuilds the
						// offers.
						if(_seafarer.soldNPCOffers == null)
						{
							_seafarer.soldNPCOffers = new bool[_seafarer.itemsForSale];
							for(int i = 0; i < _seafarer.NPCOffers.Count; i++)
							{
								_seafarer.soldNPCOffers[i] = _seafarer.NPCOffers[i] == offer;
								if(_seafarer.NPCOffers[i] == offer)
								{
									_seafarer.NPCOffers[i].status = "sold";
								}
							}
						}
						else
						{
							for(int i=0; i<_seafarer.NPCOffers.Count; i++)
							{
								if(_seafarer.NPCOffers[i] == offer)
								{
									_seafarer.soldNPCOffers[i] = true;
									_seafarer.NPCOffers[i].status = "sold";
								}
							}
						}
						// The NPC sale is stored on the offer and saved with the user blob.
						// Non-NPC sellers instead get a friendable-interaction notification.
						offer.status = "sold";
						offer.buyer = SVGameManager.PlayerID.ToStringInvariant();
						SVGameManager.RequestSaveUserBlob();
					}
					else
					{
						// Notify Friends that we have sold to them
						GraphManager.RaiseFriendableInteraction(offer.seller, GraphManager.FriendReason.TRADING_SOLD_TO_ME, offer.itemId);
					}
				}

				// When the player can buy nothing more, the whole dialog closes.
				if(!_seafarer.CanBuy())
				{
					SVUIManager.Instance.CloseDialog(this.gameObject, false);
				}
				
				// A tutorial purchase removes the arrow and schedules the end FtueEndDelay seconds
				// later; Update acts on that time.
				if(_ftueActive)
				{
					BouncyArrow.RemoveArrow();
					_ftueEndTimer = Time.time + FtueEndDelay;
					stats.TrackCount("game_actions", "social_trading", "ftue", "buy_goods", 1);
					SpeechForFTUE("seafarer_ftue_connect");
				}
				
				SVGameManager.RequestSaveUserBlob();
			}
			callback(success);
		};
		if(offer.seller == NPC_ID || _ftueActive)
		{
        	onResponse(true);	
		}
		else
		{
			_seafarer.SetSold(offer, onResponse);	
		}
	}
	
	/// <summary>
	/// Reached through the UIButtonMessage components Update adds to the locked view; outside the
	/// tutorial it does nothing. It ends the tutorial and records fb_connect when the target is
	/// null or has ButtonConnectToFacebook, and g+_connect for any other target.
	/// </summary>
	private void OnConnectClick(GameObject target)
	{
		if(_ftueActive)
		{
			EndTradingFTUE();
			
			var connectType = "fb_connect";
			if(target != null && target.GetComponent<ButtonConnectToFacebook>() == null)
			{
				if(target.GetComponent<ButtonConnectToGooglePlay>() != null)
				{
					connectType = "g+_connect";
				}
				else
				{
					connectType = "g+_connect";
				}
			}
			
			StatManager.Instance.TrackCount("hud_clicks", "social", "trading_global", "ftue", connectType, 1);
		}
	}
		
	/// <summary>
	/// Tracking label for the current tab; null for any TabType other than Global and Friends.
	/// </summary>
	string OfferTab
	{
		get
		{
			string tab = null;

			switch (TabType) 
			{
				case TradingTab.Global:
					tab = "global";
					break;
				case TradingTab.Friends:
					tab = "friends";
					break;
			} // end switch

			return tab;
		} 
	}
	
	void OnInviteClick(GameObject target)
	{
		MFSMainDialog.ShowInstallInviteMFS("invite", "trading", string.Empty, "Invite", SocialManager.RequestType.Invite);
	}
	
	/// <summary>
	/// Paid skip of the global offer timer. With too little premium currency it raises a need-more
	/// notification. Otherwise it passes onYes to ConfirmCurrencyDeduction. onYes charges the cost,
	/// advances the global and NPC offer times, refreshes, and sets _didSpeedUp.
	/// </summary>
	void OnSpeedUpClick(GameObject target)
	{
		SVToaster.DismissAllToasters();
		int buyThroughAmount = (int)SVProtoDatabase.GetSetting("SeafaringGlobalOffersRefreshCost");
		if (buyThroughAmount > 0)
		{
			string currency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
			SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
			
			if(inventory.GetCount(currency) < buyThroughAmount)
			{
				SVEngineNotifications.RaiseNeedMorePremiumCurrency("global_trading_timer_speedup", string.Empty, buyThroughAmount);
			}
			else 
			{
				Action onYes = ()=>
				{			
					// Logged before SpeedUpNextGlobalOfferTime runs, so the recorded seconds are
					// the time remaining before the skip.
					StatManager.Instance.TrackEconomy(-buyThroughAmount, "key", "outflow", "speedup", "global_trading", string.Empty, _seafarer.SecondsUntilNextSync().ToStringInvariant());
					StatManager.Instance.TrackCount("game_actions", "social_trading", "view_buy", "skip", "global", 1);
					inventory.Remove(currency, buyThroughAmount, "global_trading_timer_speedup");
					_seafarer.SpeedUpNextGlobalOfferTime();
					_seafarer.SpeedUpNextNPCOfferTime();
					RefreshOffers();
					_didSpeedUp = true;
				};
				
				InventoryHelper.ConfirmCurrencyDeduction(currency, buyThroughAmount, inventory, "Trading_Speedup", onYes);
			}
		}
	}
	
	/// <summary>
	/// Manual refresh works only on the Friends tab. The button hides and EnableRefresh shows it
	/// again after TradingBuyRefreshSeconds, default 10.
	/// </summary>
	private void OnRefreshClick()
	{
		if(TabType == TradingTab.Friends)
		{
			RefreshOffers();
			RefreshButton.gameObject.SetActive(false);
			StartCoroutine(EnableRefresh());
		}	
	}
	
	private IEnumerator EnableRefresh()
	{
		int seconds = SVZRuntime.GetOrDefault("TradingBuyRefreshSeconds", 10);
		yield return new WaitForSeconds(seconds);
		RefreshButton.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Hands the list to callback in one of four ways. The tutorial builds a fixed list. A
	/// level-locked tab returns the current _sellers, which is null after RefreshOffers. A cached
	/// list is returned as-is with the empty label updated. Otherwise an asynchronous fetch runs
	/// and OnFinishFetch delivers the result.
	/// </summary>
	public void PerformFetch(System.Action<List<object>> callback)
	{
		if(_ftueActive)
		{
			ProtoInventoryItem personalProto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>("Pineapple");
			// Soft currency is raised to at least twice the item value, matching the two
			// single-unit offers created below at that value.
			InventoryHelper.SetItemMinimumTo("currency", GameProtoDatabase.GetSoftCostCurrencyName(), (personalProto.value() * 2), "EnsureMinimumResourceAction");
			
			// Seller "0" marks the tutorial seller; PopulateCell skips the profile lookup for it
			// and shows a fixed tutorial card instead.
			string seller = "0";
			List<SeafarerOffer> offers = new List<SeafarerOffer>(0);
			for(int i = 0; i < 2; i++)
			{

				SeafarerOffer offer = SeafarerManager.Instance.CreateOffer(personalProto.id, 1, personalProto.value());
				offer.seller = seller;
				offers.Add(offer);
			}
			
			_sellers = new List<object>(0);
			_sellers.Add(new SellerOffers(seller, offers));
			DoFetchCallback(callback);
			return;
		}
		else if(SVLevelManager.Instance.Level < _unlockLevel)
		{
			DoFetchCallback(callback);
			return;
		}
		else if(_sellers != null)
		{
			if(NoOffersLabel != null)
			{
				NoOffersLabel.gameObject.SetActive(_sellers.Count == 0);
			}
			DoFetchCallback(callback);
			return;
		}
		
		// The spinner shows only in the open layout, when neither lock container nor the unlock
		// description is visible.
		if(_spinner != null && !_isSocialLocked && !LevelLockedContainer.activeSelf && !SocialLockedContainer.activeSelf && !UnlockDescription.gameObject.activeSelf)
		{
			_spinner.SetActive(true);
			_spinner.GetComponent<FadeGroup>().Alpha = 1f;
		}
		
		switch(TabType)
		{
			case TradingTab.Global:
			default:
				StatManager.Instance.InitTrackPerf(PERF_TRACK_FETCHGLOBAL);
				_seafarer.FetchGlobalUsers(delegate(HashSet<string> newUsers)
				{
					// this != null uses Unity's destroyed-object check. A result arriving after
					// destruction or a tab change leaves _sellers alone, but the sync update and
					// OnFinishFetch still run.
					if(this != null && TabType == TradingTab.Global)
					{
						_sellers = GetTradeDataList(newUsers);
						// The Global list is cut to the configured count (default 15) before
						// trimming, so trims can leave fewer. For example, 20 sellers become 15,
						// and then stale, own or alliance-only entries are removed.
						int maxSellersAmt = SVZRuntime.GetOrDefault(SeafarerManager.ZRT_GLOBAL_SELLERS_TO_DISPLAY, 15);
						if(_sellers.Count > maxSellersAmt)
						{
							_sellers.RemoveRange(maxSellersAmt, _sellers.Count - maxSellersAmt);
						}
						TrimAnCapSellerOffers();
						TrimCoopOnlySellers();
					}
					
					_seafarer.UpdateGlobalOfferSync();
					
					// The NPC is inserted after all trims, so the cap and trims never remove it
					// from this result.
					if(ShouldAddNPC())
					{
						AddNPCSeller();
					}
					
					OnFinishFetch(callback);
					StatManager.Instance.CompleteTrackPerf(PERF_TRACK_FETCHGLOBAL);
				});
				break;
			case TradingTab.Friends:
				StatManager.Instance.InitTrackPerf(PERF_TRACK_FETCHFRIENDS);
				_seafarer.FetchFriendsAndClanMembers(delegate(HashSet<string> newUsers)
				{
					if(this != null && TabType == TradingTab.Friends)
					{
						_sellers = GetTradeDataList(newUsers);
						TrimAnCapSellerOffers();
					}
					
					_seafarer.UpdateGlobalOfferSync();
					OnFinishFetch(callback);
					StatManager.Instance.CompleteTrackPerf(PERF_TRACK_FETCHFRIENDS);
				});
				break;
		}
	}
	
	/// <summary>
	/// NPCLocation -1 means undecided. A roll from 0 to 99 below NPCSellerProbability returns true;
	/// otherwise the location stays NO_NPC_SELLER and later calls return false. For example, chance
	/// 30 with a roll of 12 adds the NPC. With a location already chosen, the result is true unless
	/// soldNPCOffers is non-null and every flag in it is true.
	/// </summary>
	private bool ShouldAddNPC()
	{
		if((int)SVProtoDatabase.GetSetting("NPCSellerActive") == 0)
		{
			return false;
		}
		
		if(_seafarer.NPCLocation == -1)
		{
			_seafarer.NPCLocation = NO_NPC_SELLER;
			
			int percent = UnityEngine.Random.Range(0, 100);
			int chance = (int)SVProtoDatabase.GetSetting("NPCSellerProbability");
			if(percent < chance)
			{
				return true;
			}
		}
		if(_seafarer.NPCLocation == NO_NPC_SELLER)
		{
			return false;
		}
		else
		{
			bool[] allSold = _seafarer.soldNPCOffers;
			if(_seafarer.soldNPCOffers != null)
			{
				bool allisSold = true;
				for(int i=0; i<allSold.Length; i++)
				{
					if(!allSold[i])
					{
						allisSold = false;
						_seafarer.NPCLocation = NO_NPC_SELLER;
					}
				}
				return !allisSold;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Named value for an undecided NPCLocation; ShouldAddNPC compares against the literal -1.
	/// </summary>
	public const int NPC_UNSET_INDEX = -1;
	
	/// <summary>
	/// Means no NPC this cycle. AddNPCSeller clamps any location at or past the end of the list to
	/// the last index.
	/// </summary>
	public const int NO_NPC_SELLER = 99;
	
	/// <summary>
	/// Builds NPC offers only while NPCOffers is null. It draws from deck protos npc_trading0,
	/// npc_trading1 and so on with a System.Random seeded by _seafarer.Seed. The same seed, protos
	/// and inventory therefore give the same items and amounts. It then inserts the NPC at
	/// NPCLocation, clamped into the list.
	/// </summary>
	private void AddNPCSeller()
	{
		List<SeafarerOffer> offers = _seafarer.NPCOffers;
		if(offers == null)
		{
			KeyValuePair<string, int[]>[] items = new KeyValuePair<string, int[]>[_seafarer.itemsForSale];
			System.Random seededRandom = new System.Random(_seafarer.Seed);
			int index = 0;
			bool allowRareItems = (int)SVProtoDatabase.GetSetting("NPCRareItems") > 0;
			for(; _seafarer.itemsForSale > index; index++)
			{
				// Slot 0 first tries a storage-visible, unlocked crop of which the player holds at
				// most one, giving it chance 0 and range 5. index then advances, so deck
				// npc_trading1 fills slot 1. Dictionary order decides which crop is picked.
				if(index == 0)
				{
					Dictionary<string, ProtoInventoryItem> inventoryItems = SVProtoDatabase.GetDataByType<ProtoInventoryItem>();
					foreach(ProtoInventoryItem proto in inventoryItems.Values)
					{
						if(proto.showInStorage && proto.IsCrop() && proto.levelUnlock <= SVLevelManager.Instance.Level)
						{
							if(InventoryHelper.Currency.GetCount(proto.id) <= 1)
							{
								items[index] = new KeyValuePair<string, int[]>(proto.id, new int[]{ 0, 5 });
								index++;
								break;
							}
						}
					}
				}
				// A missing deck ends the method, leaving NPCOffers null and inserting no NPC.
				ProtoDeckOfCards cardsProto = SVProtoDatabase.GetDataByTypeAndId<ProtoDeckOfCards>("npc_trading" + index.ToString());
				if(cardsProto == null)
				{
					return;
				}
				
				KeyValuePair<string, int[]>[] cardsDictionary = new KeyValuePair<string, int[]>[cardsProto.cards.Length];
				
				for(int i = 0; i < cardsProto.cards.Length; i++)
				{
					int[] cardValues = {
						(int)cardsProto.cards[i].chance,
						cardsProto.cards[i].amount
					};
					cardsDictionary[i] = new KeyValuePair<string, int[]>(cardsProto.cards[i].item, cardValues);
				}

				int level = SVLevelManager.Instance.Level;
				List<int> cardIndexes = new List<int>();
				// Cards are scanned in order, and the scan stops at the first unknown or
				// level-locked item. Each eligible card is added to cardIndexes chance times,
				// which weights the seeded pick: chances 3 and 1 give the first card 3 of 4. Items
				// chosen for earlier slots are skipped, and rare items need NPCRareItems.
				for(int i = 0; i < cardsDictionary.Length; i++)
				{
					ProtoInventoryItem protoItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(cardsDictionary[i].Key);
					if(null != protoItem && protoItem.levelUnlock <= level)
					{
						bool skip = false;
						for(int j = 0; j < index; j++)
						{
							if(string.Equals(items[j].Key, protoItem.id))
							{
								skip = true;
								break;
							}
						}
						if(skip)
						{
							continue; // there is already an item in the list for this card
						}
						
						// no need to worry about buildings check
						for(int j = 0; j < cardsDictionary[i].Value[0]; j++)
						{
							if(allowRareItems || !protoItem.isRare)
							{
								cardIndexes.Add(i);
							}
						}
					}
					else
					{
						break;
					}
				}

				if(0 < cardIndexes.Count)
				{
					// If no card qualifies, the slot keeps a null key and is skipped when offers
					// are built.
					items[index] = cardsDictionary[cardIndexes[Mathf.FloorToInt((float)seededRandom.Next(0, cardIndexes.Count))]];
				}
			}

			offers = new List<SeafarerOffer>();
			foreach(KeyValuePair<string, int[]> item in items)
			{
				if(null != item.Key) // in case there were not enough items to fill the items list to the itemsForSale length
				{
					SeafarerOffer offer;
					ProtoInventoryItem proto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(item.Key);
					int minAmount = 1;
					if(proto.isBasic)
					{
						minAmount = 3;
					}
					// The amount is a seeded value in [0, max) plus a minimum of 1, or 3 for basic
					// items; max 5 for a basic item gives 3 to 7. The value is the boosted
					// offerPrice times NPCSellerMultiplier times the item multiplier, floored at
					// 1.
					int amount = seededRandom.Next(0, item.Value[1]) + minAmount;
					int multiplier = (int)SVProtoDatabase.GetSetting("NPCSellerMultiplier");
					int protoMultiplier = Mathf.Max(proto.NPCSellerCoinMultiplier, 1);
					int boostedValue = BoostManager.ApplyBoost(proto.offerPrice, BoostModifierType.BonusSellCoins, proto.id);
					int value = boostedValue * multiplier * protoMultiplier;
					offer = _seafarer.CreateOffer(item.Key, amount, value);
					offer.seller = NPC_ID;
					offers.Add(offer);
				}
			}
 
			// Sold flags are re-applied by position, so rebuilt offers keep their sold state.
			if(_seafarer.soldNPCOffers != null)
			{
				for(int i=0; i<_seafarer.soldNPCOffers.Length && i<offers.Count; i++)
				{
					if(_seafarer.soldNPCOffers[i])
					{
						offers[i].status = "sold";
						offers[i].buyer = SVGameManager.PlayerID.ToStringInvariant();
					}
				}
			}
			
			_seafarer.NPCOffers = offers;
			// The position is drawn with UnityEngine.Random, not the seeded generator.
			_seafarer.NPCLocation = UnityEngine.Random.Range(0, _sellers.Count);
		}
		// Clamping keeps Insert in range: an empty list gives -1 and then 0, and NO_NPC_SELLER
		// (99) with 10 sellers becomes 9.
		if(_seafarer.NPCLocation >= _sellers.Count)
		{
			_seafarer.NPCLocation = _sellers.Count - 1;
		}
		if(_seafarer.NPCLocation < 0)
		{
			_seafarer.NPCLocation = 0;
		}
		_sellers.Insert(_seafarer.NPCLocation, new SellerOffers(NPC_ID, offers));
	}
	
	/// <summary>
	/// Fades the spinner and clears _refreshInProgress. The empty label is set only when this tab
	/// passes authentication. callback is wrapped so scrolling is re-enabled just before the list
	/// is delivered.
	/// </summary>
	private void OnFinishFetch(System.Action<List<object>> callback)
	{
		if(_spinner != null)
		{
			_spinner.GetComponent<FadeGroup>().Alpha = 0;
		}
		
		_refreshInProgress = false;
		if(NoOffersLabel != null && CheckAuthenticationCondition())
		{
			NoOffersLabel.gameObject.SetActive(null == _sellers || _sellers.Count == 0);	
		}
		
		System.Action<List<object>> enableDrag = delegate(List<object> l)
		{
			EnableDrag();
			callback(l);
		};

		DoFetchCallback(enableDrag);
	}
	
	private void EnableDrag()
	{
		if(null != DraggablePanel)
		{
			UIScrollView scrollView = DraggablePanel.gameObject.GetComponent<UIScrollView>();
			if(null != scrollView)
			{
				scrollView.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Drops sellers whose offers are all alliance-only. When the player is in an alliance and
	/// CoopOnlyGlobalOfferTrim is "true", it also strips alliance-only offers from each seller. A
	/// limit of zero or less disables the method. Without the forced trim, _sellers is replaced
	/// only if at least the limit remain; a limit of 5 with 3 eligible keeps the original list.
	/// </summary>
	private void TrimCoopOnlySellers()
	{
		ProtoSetting coopUnTrimLimit 	= SVProtoDatabase.GetSetting("CoopOnlyUnavailableTrimLimit");
		ProtoSetting coopOnlyTrim 		= SVProtoDatabase.GetSetting("CoopOnlyGlobalOfferTrim");
		
		if (coopUnTrimLimit == null || coopOnlyTrim  == null) return;
		
		int coopLimit = Convert.ToInt32(coopUnTrimLimit.stringValue);
		bool enableTrim = coopLimit > 0;
		
		if (_sellers == null || enableTrim == false) return;
		
		// with alliance and when the trim is turned on, then remove all coop only offers since they 
		// will not be usable in this case
		
		bool trimCoopOnlyOffers = (AllianceManager.InAlliance && coopOnlyTrim.stringValue == "true");
		
		List<object> _availableSellers = new List<object>();
		
		for (int i = 0; i < _sellers.Count; ++i)
		{
			object seller = _sellers[i];
			SellerOffers offers = seller as SellerOffers;
			
			// Entries that are not SellerOffers, or have null offers, are left out of the new
			// list.
			if (offers == null || offers.offers == null) continue;
			
			// coop only offers will be at the head of the list, trim each seller offer list from the head to the end 
			// as many as the offer allow
			
			bool addToAvailSellers = false;
			// Without the trim, the scan stops at the first non-alliance offer. With it, the whole
			// list is walked, and j is stepped back after each RemoveAt so no offer is skipped.
			for (int j = 0; j < offers.offers.Count; ++j)
			{
				SeafarerOffer offer = offers.offers[j];
				
				// should remove any coop only offers when trimming
				
				if (offer.allianceOnly == false)
				{
					addToAvailSellers = true;
					if (trimCoopOnlyOffers == false)
					{
						break;
					}
				}
				else if (trimCoopOnlyOffers)
				{
					offers.offers.RemoveAt(j);
					--j;
				} 
			}
			
			// add each valid sellers to the new list
			
			if (addToAvailSellers)
			{
				_availableSellers.Add(seller);
			}
		}
		
		// if there are not enough number of sellers (unless trimming is enforced) 
		// then don't replace entire sellers but keep all or leave out some sellers
		
		if (_availableSellers.Count < coopLimit && trimCoopOnlyOffers == false) return;
		
		// replace _sellers 
		
		_sellers = _availableSellers;
	}
	
	/// <summary>
	/// Removes, in place, entries with null or Stale offers and the local player's own entry,
	/// stepping i back after each RemoveAt. It then caps each remaining seller to
	/// MAX_SELLER_OFFERS_TO_SHOW. Entries that are not SellerOffers are kept untouched.
	/// </summary>
	private void TrimAnCapSellerOffers()
	{	
		if (SeafarerManager.Instance == null			|| 
		    _sellers == null)
		{
			return;
		}
		
		for(int i=0;i<_sellers.Count;i++)
		{	
			if (_sellers[i] is SellerOffers == false) continue;
			
			SellerOffers o = _sellers[i] as SellerOffers;
			bool Incompleteoffers =	o.offers == null ? 
									true : 
									SeafarerManager.Instance.GetSeafarerOfferStatus(o.offers) == SeafarerOfferStatus.Stale;
			
			if (Incompleteoffers == true)
			{
				_sellers.RemoveAt(i);
				i--;
				continue;
			}
			
			// remove current user's seller profile
			
			//Here we are doing a string comparison on the owner 2 conditions 
			if (o.seller == SVGameManager.PlayerID.ToStringInvariant())
			{
				_sellers.RemoveAt(i);
				i--;
				continue;
			}	
			o.capOffers(MAX_SELLER_OFFERS_TO_SHOW);
		}	
	}
	
	/// <summary>
	/// A null callback is ignored; otherwise it receives the current _sellers, which may be null.
	/// </summary>
	private void DoFetchCallback(System.Action<List<object>> callback)
	{
		if(null != callback)
		{
			callback(_sellers);
		}
	}
	
	/// <summary>
	/// Pairs each sorted user id with its SanitizeOffers result. On Global a user with no offers is
	/// dropped; on Friends that user stays and shows empty slots.
	/// </summary>
	private List<object> GetTradeDataList(HashSet<string> users)
	{
		List<string> userIds = BuildSortedOffersList(users);

		List<object> result = new List<object>(0);

		foreach(string userId in userIds)
		{
			
			List<SeafarerOffer> sanitizedOffers = _seafarer.SanitizeOffers(userId);
			if (TabType == TradingTab.Global && sanitizedOffers.Count <= 0)
			{	
				continue;
			}
			
			var item = new SellerOffers(userId, sanitizedOffers);
			result.Add(item);
		}
		
		return result;
	}
	
	public float CellHeightBase = 98.78f;
	public float CellHeightPerRow = 110f;
	public float CellPadding = 41.22f;
	/// <summary>
	/// Adds one row per four offers: 0 to 4 offers give one row and 5 to 8 give two. With default
	/// fields, 6 offers give 41.22 + 98.78 + 220 = 360. A null item counts as zero offers.
	/// </summary>
	public float CellDim(object data)
	{	
		SellerOffers item = (SellerOffers)data;
		int offersCount = 0;
		if(item != null)
		{	
			offersCount = item.offers.Count;
		}
		
		// uses the same calculation code as the dynamic container to calculate the required height for each cell
		int numRows = Mathf.Max(1, (offersCount - 1) / 4 + 1);
		return CellPadding + CellHeightBase + CellHeightPerRow * numRows;
	}
	
	public void PopulateCell(GameObject cell, object data)
	{
		// content of friend cell, used to calculate dynamic container elements for each buyer
		float newHeight = CellDim(data) - CellPadding;
		
		//configure the container to hold the offers (this is uniq)
			var mcont = cell.transform.Find("bg-cell");
			// The background is scaled in y to the cell height minus padding, matching CellDim.
			if (mcont != null)
			{
				var scale = mcont.localScale;
				scale.y = newHeight;
				mcont.localScale = scale;
			}
		
		// The cell starts transparent; AddFriendCard fades it back to full alpha.
		TweenAlpha.Begin(cell.gameObject, 0.15f, 0);
		UIGrid grid = cell.GetComponentInChildren<UIGrid>();
		if(grid == null)
		{	
			return;
		}
		
		SellerOffers sellerOffers = (SellerOffers)data;
		Dictionary<string, ProtoInventoryItem> inventoryItems = SVProtoDatabase.GetDataByType<ProtoInventoryItem>();
		
		// Offers whose item or cost item is not a known inventory proto get no cell.
		for(int i=0; i<sellerOffers.offers.Count; i++)
		{
			SeafarerOffer offer = (SeafarerOffer)sellerOffers.offers[i];
			ProtoInventoryItem itemProto;
			if(!inventoryItems.TryGetValue(offer.itemId, out itemProto))
			{
				continue;
			}
			
			ProtoInventoryItem costProto;
			if(!inventoryItems.TryGetValue(offer.costItem, out costProto))
			{
				continue;
			}
			
			TradeBuyOfferCell newOfferCell = NGUITools.AddChild(grid.gameObject, BuyCellPrefab).GetComponent<TradeBuyOfferCell>();
			newOfferCell.Setup(this, offer);
			
			if(_ftueActive)
			{
				BouncyArrow.AttachArrow(newOfferCell.gameObject, BouncyArrow.ArrowDirection.Down);
			}
		}
		
		// Blank cells pad the grid to 4 slots, or to 8 when there are more than four offers,
		// matching CellDim. For example, 6 offers get 2 blanks. The count includes offers skipped
		// above.
		int slotsToShow = 4;
		if(sellerOffers.offers.Count > 4)
		{
			slotsToShow = MAX_SELLER_OFFERS_TO_SHOW;
		}
		// fill remaining boxes with the number of offers to match what gets SHOWN on the ui
		for(int i=0; i<(slotsToShow - sellerOffers.offers.Count); i++)
		{
			TradeBuyOfferCell newOfferCell = NGUITools.AddChild(grid.gameObject, BuyCellPrefab).GetComponent<TradeBuyOfferCell>();
			newOfferCell.Setup(this, null);
		}
		// A placeholder friend with a loading name fills the card until profile data is set. The
		// label shows FarmName when it is Latin script, otherwise a generic far-away text.
		Friend frnd = new Friend(null);
		frnd.Name = ZLoc.T("Dialogs", "TradeBuy_LoadingFriend");
		frnd.HasName = false;
		var friendCell = AddFriendCard(cell, frnd);			
		friendCell.nameLabel.text = SVUIHelper.IsLatin(frnd.FarmName) ? frnd.FarmName : ZLoc.T("Dialogs", "FromALandFarAway");
		if(_ftueActive == false)
		{
			// Profile source order: first cached data, then an asynchronous GetFriend for real
			// sellers (not "0" and not NPC), whose result is cached; the NPC gets its own setup.
			if(_sellersFriendData.ContainsKey(sellerOffers.seller))
			{
				friendCell.Setup(_sellersFriendData[sellerOffers.seller], FriendCell.State.EMPTY, 0);
			}
			else if(sellerOffers.seller != "0" && friendCell != null && sellerOffers.seller != NPC_ID)
			{
				GetFriend(sellerOffers.seller, delegate(Friend friend)
				{
					if(sellerOffers.seller != null && !_sellersFriendData.ContainsKey(sellerOffers.seller))
					{
						_sellersFriendData.Add(sellerOffers.seller, friend);
					}
					
					if(friendCell != null)
					{
						friendCell.Setup(friend, FriendCell.State.EMPTY, 0);
					}
				});
	    	}
			else if(sellerOffers.seller == NPC_ID && friendCell != null)
			{
				friendCell.SetupNPC(FriendCell.State.EMPTY, 0);
			}
		}
		else // ftue
		{
			// In the tutorial the card shows a fixed localized name and default picture.
			friendCell.nameLabel.text = ZLoc.T("Item", "Explorer_Domingo_name");
			friendCell.ProfilePicture.DefaultImageSize = 80;
			friendCell.ProfilePicture.ShowDefault("Explorer_Domingo");
		}	
		UIHelper.ForceRepositionGrid(this.gameObject, grid);
    }
	
	/// <summary>
	/// Puts the card under the cell's FriendCardAnchor child and forwards its events to DragPanel.
	/// With three or fewer sellers the scroll view is reset to its start. It then restores the
	/// cell's alpha, and returns null for a null cell.
	/// </summary>
	private FriendCell AddFriendCard(GameObject cell, Friend friend)
	{
		if(cell != null)
		{			
			GameObject cardObject = NGUITools.AddChild(cell.transform.Find("FriendCardAnchor").gameObject, FriendCardPrefab);
			FriendCell fc = cardObject.GetComponent<FriendCell>();
			fc.Setup(friend, FriendCell.State.EMPTY, 0);
			fc.SetupForwardEvents(DragPanel);
			if(_sellers.Count <= 3)
			{
				DraggablePanel.ResetPosition();
			}
			TweenAlpha.Begin(cell.gameObject, 0.15f, 1f);
			return fc;
		}
		return null;
	}
}
