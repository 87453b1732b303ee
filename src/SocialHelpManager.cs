/*
 * Tracks help requests that players attach to orders, kept as reverse-auction offers in the
 * trading service, and the help this player has already collected. Live requests are held per
 * player id in m_data, which is rebuilt from fetched offers, while collected help is held in
 * m_blobData, keyed by "orderboardId,orderIndex" and saved through the user blob. Asking for help
 * creates and sends a request, records it under the player's own id, saves the blob and sends a
 * chat update key to friends; a friend who receives that key refetches the sender's requests. Once
 * help is collected, a thank-you gift can be sent once per entry, either as a loot-table roll
 * delivered as a social entity or as a Facebook thank-you gift. Static events tell listeners when
 * requests, help or thanks change, and m_waitingForResponse blocks new requests while a send or
 * fetch is pending.
 */
using UnityEngine;
using System;
using System.Linq;
using Legacy.Wellezo.Zdk.ZMiniJSON;
using Legacy.Wellezo.Zdk;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// Implements IUserBlobCallbacks2 so that Awake can register it with the game manager, which then
/// saves GetBlobDataToSave and restores through RestoreFromBlobData.
/// </summary>
public class SocialHelpManager : MonoBehaviour, IUserBlobCallbacks2
{
    public const string kLogGroup = "SocialHelpManager";
    /// <summary>
    /// Field names inside each m_blobData entry: the helper's id, whether thanks were sent, and the
    /// request type stored as the enum name.
    /// </summary>
    public static string kZid = "zid";
	public static string kGift = "gift";
	public static string kType = "type";
	
	/// <summary>
	/// Inventory flag that counts how many other players' requests this player has helped with;
	/// ProcessAppendBlobMessage increments it by one per help.
	/// </summary>
	public static string kTotalHelpsSent = "TotalSocialHelps";
	
	/// <summary>
	/// Tag attached to the social entity sent by the loot-table branch of the private SendGift.
	/// </summary>
	public const string kSocialEntityGiftTag = "HelicopterThanks";

	//Event triggered when help request status has change e.g. completed
    public static event Action<string> HelpRequestsChanged;

    /// <summary>
    /// Each Raise method checks for null first, because invoking an event that has no subscribers
    /// throws NullReferenceException. Callers in this class pass null when the change is not tied
    /// to a single orderboard.
    /// </summary>
    public static void RaiseHelpRequestsChanged(string orderboardId)
    {
        if (HelpRequestsChanged != null)
        {
            HelpRequestsChanged(orderboardId);
        }
    }
    public static event Action<SocialHelpRequestType, TradingOffer, Order> HelpRequested;

    public static void RaiseHelpRequested(SocialHelpRequestType type, TradingOffer offer, Order order)
    {
        if (HelpRequested != null)
        {
            HelpRequested(type, offer, order);
        }
    }
    public static event Action<Friend, TradingOffer, Order> HelpFulfilled;

    public static void RaiseHelpFulfilled(Friend friend, TradingOffer offer, Order order)
    {
        if (HelpFulfilled != null)
        {
            HelpFulfilled(friend, offer, order);
        }
    }

    /// <summary>
    /// The flag is true when the helper who was thanked belongs to the player's current alliance,
    /// as worked out in the public SendGift.
    /// </summary>
    public static event Action<bool> ThanksSent;
    public static void RaiseThanksSent(bool isGuild)
    {
        if (ThanksSent != null)
        {
            ThanksSent(isGuild);
        }
    }
    
    /// <summary>
    /// Slot limits for GetNextRequestType: two All-type requests, then one Club-type request.
    /// Active and completed requests both count against them.
    /// </summary>
    private const int numAllRequests = 2;
    private const int numClubRequests = 1;
    #region Fields
    /// <summary>
    /// Requests keyed by player id: the player's own requests sit under PlayerId and friends'
    /// requests under their ids. A fetch replaces the whole list for each id it returns.
    /// </summary>
    private Dictionary<string, List<SocialHelpRequest>> m_data;
    /// <summary>
    /// Collected help keyed "orderboardId,orderIndex", each value a dictionary holding kZid, kGift
    /// and kType. Entries stay until ResetHelpRequests or NukeClaimedBlob clears them, so they keep
    /// using up request slots.
    /// </summary>
    private Dictionary<string, object> m_blobData;
    /// <summary>
    /// Set while a request send or a fetch is in flight. GetNextRequestType returns None while it
    /// is set, which stops a second request before the first one is answered.
    /// </summary>
    private bool m_waitingForResponse = false;
    /// <summary>
    /// Set while a thank-you gift is being sent, so IsGiftAvailable reports false and the same gift
    /// cannot be sent twice.
    /// </summary>
    private bool m_waitingOnSendGift = false;
    #endregion

    #region Monobehavior implementation
    private bool verbose = true;
    public static SocialHelpManager Instance = null;
    /// <summary>
    /// Chat payload sent to friends by BroadcastZoomSocialHelpRequest; HandleZoomChatMessage reacts
    /// only to this exact string.
    /// </summary>
    private const string SOCIAL_HELP_UPDATE_KEY = "updatesocialhelp";
    /// <summary>
    /// Throttle state for FetchSocialRequestsByZids: the last id list fetched and the unix time
    /// before which that same list is not fetched again.
    /// </summary>
    private string _lastFetchZidList;
    private long _nextFetchTime;
    /// <summary>
    /// Instance is assigned only when the object is exactly this type, so a subclass instance never
    /// replaces the singleton.
    /// </summary>
    public SocialHelpManager()
    {
        if (GetType() == typeof(SocialHelpManager))
        {
            Instance = this;
        }
    }
    /// <summary>
    /// The two dictionaries are created before any subscription, so the handlers and
    /// RestoreFromBlobData always find storage in place. The chat handler is hooked only if the
    /// chat client already exists at Awake time.
    /// </summary>
    public void Awake()
    {
        m_blobData = new Dictionary<string, object>();
        m_data = new Dictionary<string, List<SocialHelpRequest>>();

        SVEngineNotifications.Authenticate += HandleAuthenticate;
        SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);

        if (SVZoomClient.Instance != null)
        {
            SVZoomClient.Instance.ChatMessageReceived += HandleZoomChatMessage;
        }

        SVEngineNotifications.FriendsDataUpdated += OnFriendsDataUpdated;
        SVGameManager.VisitModeChanged += OnVisitModeChanged;
    }
    
    /// <summary>
    /// Removes the same handlers that Awake added, which stops static events from calling into a
    /// destroyed component.
    /// </summary>
    public void OnDestroy()
    {
        SVEngineNotifications.Authenticate -= HandleAuthenticate;

        if (SVZoomClient.Instance != null)
        {
            SVZoomClient.Instance.ChatMessageReceived -= HandleZoomChatMessage;
        }
        SVEngineNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;
        SVGameManager.VisitModeChanged -= OnVisitModeChanged;
    }

    /// <summary>
    /// Runs on every Authenticate event. The fetch and the append-blob read are queued until
    /// startup completes, and they are skipped when no session object exists.
    /// </summary>
    private void HandleAuthenticate(WellezoUsersession session, bool autoFlag)
    {
        SocialManager.UpdateFbFriendPerms();
    
        if (DapiClientV2.Singleton.CurrentSessionObject != null)
        {
            // Loads this player's own requests once a session exists and the game has loaded: a
            // help collected fills an order of the saved game. What was appended for the player
            // (helps fulfilled, likes, speed seeds used on a visit) is read then too.
            string playerId = DapiClientV2.Singleton.CurrentSessionObject.PlayerId.ToString();
            SVStartupManager.CallWhenComplete(() => FetchSocialRequestsByZids(playerId));
            SVStartupManager.CallWhenComplete(FriendAppendBlobManager.Instance.ReadAppendBlob);
        }
    }

    /// <summary>
    /// The sender's id arrives as a single-id list, so only that friend's requests are refetched;
    /// the fetch throttle still applies.
    /// </summary>
    private void HandleZoomChatMessage(string from,string what)
    {
        if (what == SOCIAL_HELP_UPDATE_KEY)
        {
            FetchSocialRequestsByZids(from);
        }
    }
    
    /// <summary>
    /// Registers every app friend that has a non-empty PlayerID with the chat client, so that
    /// broadcasts and update messages can reach them. Nothing happens on error or when there is no
    /// chat client.
    /// </summary>
    private void OnFriendsDataUpdated(bool error)
    {
        if(error || null == SVZoomClient.Instance) return;
        
        SocialManager manager = SocialManager.Instance;
                
        Dictionary<string, Friend>.ValueCollection activeFriends = manager.AppUserFriends.Values;
        
        foreach(Friend f in activeFriends)
        {
            if(f != null && !string.IsNullOrEmpty(f.PlayerID))
            {
                SVZoomClient.Instance.AddFriend(f.PlayerID, false);
            }
        }
    }

    private void OnVisitModeChanged(bool visitMode)
    {
        if(!visitMode) {
            // We won't notify about stuff we've already visited
            // Not pretty to access it directly like this...
            WholesalerVisitViewModel.itemCache = new Dictionary<string,int>();
        }
    }
    #endregion

    #region Send Help Request Code
    /// <summary>
    /// Sends the update key to app friends so they refetch this player's requests. The friendsAsked
    /// count is used only to log when nobody was reached.
    /// </summary>
    private void BroadcastZoomSocialHelpRequest()
    {
        if (null == SVZoomClient.Instance)
        {
            SVDebugLog.SplunkLog("SocialHelpManager.BroadcastZoomSocialHelpRequest failied because there's no zoom client!");
            return;
        }

        int friendsAsked = 0;
        SocialManager manager = SocialManager.Instance;
                
        Dictionary<string, Friend>.ValueCollection activeFriends = manager.AppUserFriends.Values;

        foreach (Friend curFriend in activeFriends)
        {
            //HACK: Ignore this friend if they are most likely a garbage profile with no name or level
            if (curFriend.Name == null || curFriend.Name.Trim() == string.Empty)
            {
                continue;
            }

            // Friends at level 0 are skipped along with nameless ones.
            if (curFriend.Level == 0)
            {
                continue;
            }

            // The receiving client handles this message in HandleZoomChatMessage, passing this
            // player's id as the sender.
            SVZoomClient.Instance.SendChatMessageToFriend(curFriend.PlayerID, SOCIAL_HELP_UPDATE_KEY);
            friendsAsked++;
        }

        if (friendsAsked == 0)
        {
            SVDebugLog.SplunkLog("SocialHelpManager.BroadcastZoomSocialHelpRequest no friends were asked for help. wtf?!?");
        }
    }

    /// <summary>
    /// An unknown id returns a new empty list that is not stored, so adding to it changes nothing.
    /// A known id returns the live list held in m_data.
    /// </summary>
    public List<SocialHelpRequest> GetSocialRequestsForPlayer(string playerId)
    {
        if (!m_data.ContainsKey(playerId)) return new List<SocialHelpRequest>();
        return m_data[playerId];
    }

    /// <summary>
    /// Own live requests plus completed entries. For example, one active request and two collected
    /// entries give 3.
    /// </summary>
    public int GetTotalRequestsSent()
    {
        return (m_data.ContainsKey(PlayerId) ? m_data[PlayerId].Count : 0) + m_blobData.Keys.Count;
    }

    /// <summary>
    /// 1 Club slot plus 2 All slots give 3.
    /// </summary>
    public int GetTotalNumberofRequestsAvailable()
    {
        return numClubRequests + numAllRequests;
    }

    public int GetTotalTimesHelped()
    {
        return InventoryHelper.GetFlag(kTotalHelpsSent);
    }

    public bool IsWaitingForHelpRequestResponse()
    {
        return m_waitingForResponse;
    }

    /// <summary>
    /// All slots are filled before the Club slot. For example, one active All request and no
    /// completed ones give 1 &lt; 2, so the result is All. With two All requests counted and no
    /// Club ones, 0 &lt; 1, so the result is Club. Once all three are used up, the result is None.
    /// </summary>
    public SocialHelpRequestType GetNextRequestType(string orderboardId)
    {
        if (m_waitingForResponse)
            return SocialHelpRequestType.None;

        int numEligibleOffers = GetNumActiveRequestsByType(SocialHelpRequestType.All) + GetNumCompletedRequestsByType(SocialHelpRequestType.All);
        if (numEligibleOffers < numAllRequests)
        {
            Log(string.Format("Eligbile to send ALL Request: {0} : {1}",numEligibleOffers, numAllRequests));
            return SocialHelpRequestType.All;
        }

        int numEligibleClubOffers = GetNumActiveRequestsByType(SocialHelpRequestType.Club) + GetNumCompletedRequestsByType(SocialHelpRequestType.Club);
        if (numEligibleClubOffers < numClubRequests)
        {
            Log(string.Format("Eligbile to send CLUB Request: {0} : {1}", numEligibleClubOffers, numClubRequests));
            return SocialHelpRequestType.Club;
        }

        return SocialHelpRequestType.None;
    }

	/// <summary>
	/// Returns true when the friend has at least one unexpired request this player can act on: All
	/// requests always, Club requests only when the friend's GuildId equals the current alliance
	/// id. isCompletable is true if any such request reports IsCompletable. Players below the
	/// feature level and unknown friends get false.
	/// </summary>
	public bool ShouldShowBadgingForPlayer(Friend friend, out bool isCompletable)
	{
        isCompletable = false;
        if (!IsFeatureAvailable()) return false;
        if (friend == null || friend.PlayerID == null) return false;
        //neighbor is not active if it is not in our list of help requests
        if (!m_data.ContainsKey(friend.PlayerID)) return false;
        bool isActive = false;
        //otherwise, keep looking until you find at least an active request that you can trigger
        foreach (SocialHelpRequest request in m_data[friend.PlayerID])
        {
            if (request._type == SocialHelpRequestType.Club && AllianceManager.CurrentAlliance != null && friend.GuildId != null && AllianceManager.CurrentAlliance.Id == friend.GuildId)
            {
                // _expires is compared with the current unix time, so a request that expires
                // exactly now already counts as expired.
                if (request._expires > SVTime.CurrentUnix())
                {
                    isActive = true;
                    isCompletable |= request.IsCompletable();
                }
            }
            if (request._type == SocialHelpRequestType.All && request._expires > SVTime.CurrentUnix())
            {
                isActive = true;
                isCompletable |= request.IsCompletable();
            }
        }
        return isActive;
	}

    /// <summary>
    /// The steps run in this order: pick a slot type, apply the club checks, send the request,
    /// record it locally, save, broadcast to friends and set the waiting flag. The Send callback
    /// clears the flag and raises HelpRequestsChanged whether it succeeds or fails.
    /// </summary>
    public void AskForHelp(string orderboardId, int orderIndex)
    {
        Log(string.Format("AskForHelp : {0} - {1}", orderboardId, orderIndex));
        SocialHelpRequestType type = GetNextRequestType(orderboardId);
        if (type == SocialHelpRequestType.None)
        {
            Log("No help request slot available.");
            return;
        }
        // A Club slot with no alliance opens the club info dialog and sends nothing.
        if (type == SocialHelpRequestType.Club && !AllianceManager.InAlliance)
        {
            Log("Trying to Club Request Not in Club.");
            SVUIManager.Instance.OpenDialogByName("WholesalerClubInfo");
            return;
        }
		
		// A club with one member still gets the request, but the player sees a fly-off message at
		// the centre of the screen.
		if(type == SocialHelpRequestType.Club && AllianceManager.CurrentAlliance.MemberCount <= 1)
		{
			Vector3 worldPos = UICamera.mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f));
			SVFlyOffTextManager.Instance.SpawnText(ZLoc.T("Dialogs","Wholesaler_EmptyClub",null), worldPos);
		}

        SocialHelpRequest request = new SocialHelpRequest(type, orderboardId, orderIndex);
        request.Send(delegate(bool success)
        {
            m_waitingForResponse = false;
            RaiseHelpRequestsChanged(orderboardId);
        });
        
        // The request is recorded before the server answers, so slot counts include it straight
        // away.
        if (!m_data.ContainsKey(PlayerId)) m_data[PlayerId] = new List<SocialHelpRequest>();
        m_data[PlayerId].Add(request);

        SVGameManager.RequestSaveUserBlob();
        BroadcastZoomSocialHelpRequest();
        m_waitingForResponse = true;
    }

    /// <summary>
    /// Returns the helper id stored for a collected order, or an empty string if that order has no
    /// entry.
    /// </summary>
    public string GetHelperID(string orderboardId, int orderIndex)
    {
        var fulfilment = IsRequestFulfilled(orderboardId, orderIndex);
        if (fulfilment != null)
        {
            return fulfilment[kZid].ToString();
        }
        return string.Empty;
    }
    #endregion
    #region ExtendTime Code
    /// <summary>
    /// Extends every one of the player's own requests, not just those on orderboardId; the id is
    /// passed only to the event.
    /// </summary>
    public void ExtendCurrentRequests(string orderboardId)
    {
        if (m_data.ContainsKey(PlayerId))
        {
            List<SocialHelpRequest> requests = m_data[PlayerId];
            foreach (SocialHelpRequest request in requests)
            {
                request.Extend();
            }

            SVGameManager.RequestSaveUserBlob();
            RaiseHelpRequestsChanged(orderboardId);
        }
    }
    #endregion
    #region Send Thanks code
	
    /// <summary>
    /// Returns true only when no gift is in flight, a collected entry exists and its kGift value is
    /// false. When gifting is not replaced, the helper must also be a known friend whose SnId is
    /// "1" and the player must be Facebook-authenticated. For example, an entry with gift false
    /// returns true; once MarkSendGiftSuccess sets it to true, it returns false.
    /// </summary>
    public bool IsGiftAvailable(string orderboardId, int orderIndex)
    {
        if (m_waitingOnSendGift) return false;

        // Key format shared with IsRequestFulfilled and MarkRequestAsCollected: board "b1" with
        // index 2 gives "b1,2".
        var key = string.Format("{0},{1}", orderboardId, orderIndex);
		
        if (m_blobData != null && m_blobData.ContainsKey(key))
        {
			var item = System.Collections.Generic.WellezoUtil.GetDictionary(m_blobData, key);
            
			if(!SocialGiftManager.ShouldReplaceFacebookGifting)
			{
	            var uid = item[kZid].ToString();
	            
	            var friend = SocialManager.Instance.GetFriendByPID(uid);
	            if (!SocialManager.IsFacebookAuthenticated || friend == null || friend.SnId != 1.ToString())
	                return false;
			}
			
			return !((bool)item[kGift]);
			
        }

        return false;
    }

    /// <summary>
    /// Looks up the helper from the collected entry and sends the gift. Only on success is the
    /// entry marked as thanked and ThanksSent raised; a failure leaves the gift available. If there
    /// is no collected entry, the call is only logged.
    /// </summary>
    public void SendGift(string orderboardId, int orderIndex)
    {
        Log(string.Format("SendGift : {0} - {1}", orderboardId, orderIndex));
        var fullfilmentData = Instance.IsRequestFulfilled(orderboardId, orderIndex);
        if (fullfilmentData != null)
        {
            var helpersPid = fullfilmentData[kZid].ToString();
            SendGift(helpersPid, delegate(bool success)
            {
                if (success)
                {
                    Log("Thank you gift was sent to " + helpersPid);
                    MarkSendGiftSuccess(orderboardId, orderIndex);
                    RaiseThanksSent(AllianceManager.InAlliance && AllianceManager.CurrentAlliance.GetMemberByPid(helpersPid) != null);
                }
            });

        }
        else
        {
            SVDebugLog.SplunkLog("SocialHelpManager.SendGift - Not Fulfilled");
        }
	}
	
	/// <summary>
	/// Sends with no callback, so no collected entry is marked as thanked.
	/// </summary>
	public void SendGiftPID(string pid)
	{
		SendGift(pid, null);
	}
    /// <summary>
    /// Has two routes. When gifting is replaced, it rolls one item from the loot table named by a
    /// setting and sends it to the player's inbox as a tagged social entity; on success it also
    /// sends a Facebook thank-you as a notification to friends whose SnId is "1". Otherwise only
    /// such friends can receive a gift, and anyone else gets an immediate callback with false.
    /// </summary>
    private void SendGift(string pid, System.Action<bool> callback)
    {
		if(SocialGiftManager.ShouldReplaceFacebookGifting)
		{
			var lootTableID = (string)SVProtoDatabase.GetSetting("hh_loot_table_setting");
            var result = LootTableManager.Instance.RollSingleRandom(lootTableID);
            // Set before the asynchronous send and cleared first thing in its callback, so
            // IsGiftAvailable stays false for as long as the send is pending.
            m_waitingOnSendGift = true;
            Log("Attempting to send via social entity to " + pid);
            SocialGiftManager.Instance.SendSocialEntityToPlayerId(pid, 
				result.Key, 
				result.Value, 
				SocialGiftManager.RequestType.SendGift, 
				SocialGiftManager.DestinationType.INBOX, 
				delegate(bool success)
            {
				m_waitingOnSendGift = false;
				
				if(success)
				{
					var friend = SocialManager.Instance.GetFriendByPID(pid);
					if(SocialManager.IsFacebookAuthenticated && friend != null && friend.SnId == 1.ToString())
				    {
						Log("Sending notif since fb friend " + pid);
					    FacebookGiftingManager.Instance.SendThankYouGift(friend.UserId, null, null);
				    }
				}
				
				if(callback != null)
					callback(success);
            }, false, new List<string>() { kSocialEntityGiftTag });
		}
		else
		{
	        var friend = SocialManager.Instance.GetFriendByPID(pid);
	        if (SocialManager.IsFacebookAuthenticated && friend != null && friend.SnId == 1.ToString())
	        {
	            // Both the success and the failure delegate clear the flag, so it cannot stay set
	            // after either result.
	            m_waitingOnSendGift = true;
	            Log("Sending to fb friend" + pid);
	            FacebookGiftingManager.Instance.SendThankYouGift(friend.UserId, delegate ()
	            {
	                m_waitingOnSendGift = false;
					if(callback != null)
						callback(true);
	            }, delegate ()
	            {
	                m_waitingOnSendGift = false;
					if(callback != null)
						callback(false);
	            });
	        }
	        else
	        {
	            SVDebugLog.SplunkLog("SocialHelpManager.SendGift - Null Friend");
				if(callback != null)
					callback(false);
	        }
		}
    }
	


    /// <summary>
    /// Sets kGift to true on the entry returned by IsRequestFulfilled, then saves and notifies. The
    /// save and the event run even when there is no entry.
    /// </summary>
    private void MarkSendGiftSuccess(string orderboardId, int orderIndex)
    {
        var fullfilmentData = Instance.IsRequestFulfilled(orderboardId, orderIndex);
        if (fullfilmentData != null)
        {
            fullfilmentData[kGift] = true;
        }

        SVGameManager.RequestSaveUserBlob();
        RaiseHelpRequestsChanged(null);
    }
    #endregion
    #region Cancel Requests
    //Returns Request type of request for wholesaler with order index : Returns SocialHelpRequestType.None if not found
    public SocialHelpRequestType IsRequestActive(string playerId, int orderIndex)
    {
        if (m_data != null && m_data.ContainsKey(playerId))
        {
            var requests = m_data[playerId];
            for (int i = 0; i < requests.Count; ++i)
            {
                if (requests[i] != null && requests[i]._orderIndex == orderIndex)
                {
                    return requests[i]._type;
                }
            }
        }
        return SocialHelpRequestType.None;
    }

    /// <summary>
    /// Cancels only the first All or Club request with this order index. The loop breaks straight
    /// after calling Cancel; the request leaves m_data later, inside the cancel callback.
    /// </summary>
    public SocialHelpRequestType CancelRequestIfActive(string playerId, int orderIndex)
    {
        if (m_data != null && m_data.ContainsKey(playerId))
        {
            var requests = m_data[playerId];
            for (int i = 0; i < requests.Count; ++i)
            {
                if(requests[i] != null && requests[i]._orderIndex == orderIndex)
                {
                    if (requests[i]._type == SocialHelpRequestType.All || requests[i]._type == SocialHelpRequestType.Club)
                    {
                        var request = requests[i];
                        request.Cancel(delegate(bool success)
                                {
                                    // Removal happens whatever the success flag says, so the local
                                    // slot is freed even if the server cancel failed.
                                    m_data[playerId].Remove(request);
                                    RaiseHelpRequestsChanged(null);
                                });

                        break;
                    }
                }
            }
        }
        return SocialHelpRequestType.None;
    }

    /// <summary>
    /// Cancels only the first Club request found for this player; any further Club requests are
    /// left in place.
    /// </summary>
    public void CancelClubRequestIfLeaveClub(string playerId)
    {
        if (m_data != null && m_data.ContainsKey(playerId))
        {
            var requests = m_data[playerId];
            for (int i = 0; i < requests.Count; ++i)
            {
                if (requests[i] != null && requests[i]._type == SocialHelpRequestType.Club)
                {
                    var request = requests[i];
                    request.Cancel(delegate(bool success)
                    {
                        m_data[playerId].Remove(request);
                        RaiseHelpRequestsChanged(null);
                    });

                    break;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Returns the collected entry for the order, or null. Entries come only from
    /// MarkRequestAsCollected or from a restored blob.
    /// </summary>
    public Dictionary<string, object> IsRequestFulfilled(string orderboardId, int orderIndex)
    {
        var key = string.Format("{0},{1}", orderboardId, orderIndex);
        if (m_blobData != null && m_blobData.ContainsKey(key))
        {
			var item = System.Collections.Generic.WellezoUtil.GetDictionary(m_blobData,key);
			return item;
        }

        return null;
    }

    #region Request Code
    /// <summary>
    /// Counts the player's own live requests of one type and skips null entries.
    /// </summary>
    private int GetNumActiveRequestsByType(SocialHelpRequestType type)
    {
        int count = 0;
        if (m_data != null && m_data.ContainsKey(PlayerId))
        {
            var requests = m_data[PlayerId];
            for (int i = 0; i < requests.Count; ++i)
            {
                if (requests[i] != null && requests[i]._type == type) count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Turns each stored type name back into the enum. Each value must be a dictionary, and a name
    /// that is not an enum member makes Enum.Parse throw.
    /// </summary>
    private int GetNumCompletedRequestsByType(SocialHelpRequestType type)
    {
        int count = 0;
        foreach (var val in m_blobData.Values)
        {
			var item = (Dictionary<string, object>)val;
            if(type == (SocialHelpRequestType)Enum.Parse(typeof(SocialHelpRequestType), item[kType].ToString())) count++;
        }
        return count;
    }
    #endregion

    #region Reset Code
    /// <summary>
    /// CancelRequestsForUser cancels each request and removes the PlayerId key, so an empty list is
    /// put back afterwards. All collected entries are dropped too, which frees every slot.
    /// </summary>
    public void ResetHelpRequests(string orderboardId)
    {
        Log("Reset Request Recieved From: " + PlayerId);
        if (m_data != null && m_data.ContainsKey(PlayerId))
        {
            CancelRequestsForUser(PlayerId);
            m_data[PlayerId] = new List<SocialHelpRequest>();
        }
        m_blobData = new Dictionary<string, object>();
        SVGameManager.RequestSaveUserBlob();
        RaiseHelpRequestsChanged(orderboardId);
    }
    #endregion

    #region Fetch Code
    private string PlayerId { get { return SVGameManager.PlayerIDString; } }
    /// <summary>
    /// Repeat calls are ignored only for the same exact string inside the cooldown. For example,
    /// with a cooldown of 60, fetching "A" at 1000 sets the next time to 1060, and "A" again at
    /// 1030 is ignored. "B" at 1030 fetches, and "A" at 1040 then fetches too, because the last
    /// list is now "B".
    /// </summary>
    public void FetchSocialRequestsByZids(string zidList)
    {
        long unixNow = SVTime.CurrentUnix();

        if (_lastFetchZidList == zidList && unixNow < _nextFetchTime)
        {
            return;
        }

        int fetchCooldown = (int) SVProtoDatabase.GetSetting("FetchSocialRequestsCooldown");

        _lastFetchZidList = zidList;
        _nextFetchTime = unixNow + fetchCooldown;

        // Old entries for each id are removed before the request goes out. If the fetch fails,
        // those ids stay absent until a later fetch succeeds.
        var allPids = zidList.Split(',').ToList();
        foreach (var zid in allPids)
        {
            if (m_data != null && m_data.ContainsKey(zid))
            {
                m_data.Remove(zid);
            }
        }

        // Both the success handler and the failure handler clear this flag.
        m_waitingForResponse = true;
        
        Instance.Log("Fetching Auction Data for " + allPids);
        TradingManager.Instance.service.FetchOffersByZids(allPids, true, HandleFetchSocialRequestsSuccess, HandleSocialRequestFailure);
    }

    /// <summary>
    /// Logs the error when there is one and always clears the waiting flag.
    /// </summary>
    private bool HandleSocialRequestFailure(TradingService.AuctionError auctionError)
    {
        if (auctionError != null)
        {
            SVDebugLog.SplunkLog("SocialHelpManager.HandleSocialRequestFailure", auctionError.Category, auctionError.ToString());
			Instance.Log(auctionError.ToString());
        }
        m_waitingForResponse = false;
        return false;
    }

    /// <summary>
    /// Builds a new list for each returned player id. Non-reverse auctions, cancelled offers,
    /// rewarded offers and offers whose item no longer exists are dropped. The player's own closed
    /// offers are queued for Collect and their own expired offers for Cancel; everything else is
    /// kept. An id with no remaining offers is stored as an empty list.
    /// </summary>
    private void HandleFetchSocialRequestsSuccess(Dictionary<string, List<TradingOffer>> requests)
    {
        if (m_data == null) m_data = new Dictionary<string, List<SocialHelpRequest>>();
        Instance.Log("HandleFetchSocialRequestsSuccess: " + requests.Keys.Count);
        List<SocialHelpRequest> orphanedAuctions = new List<SocialHelpRequest>();
        List<SocialHelpRequest> rewardedAuctions = new List<SocialHelpRequest>();
        foreach (var item in requests)
        {
            List<SocialHelpRequest> orders = new List<SocialHelpRequest>();
            foreach (var offer in item.Value)
            {
                if (!offer.IsReverseAuction) continue;
                SocialHelpRequest request = new SocialHelpRequest(offer);
                //Do not recieve cancelled auctions. These are not rewarded auctions so we cannot remove them
                if (offer.state == TradingOffer.State.CANCELLED || offer.state == TradingOffer.State.REWARDED)
                { 
                    Log("Ignoring Offer: " + request.Serialize());
                    continue;
                }
                
                if (offer.state == TradingOffer.State.CLOSED)
                {
                    //According to old design : if the player was the seller, we should fulfill the wholesaler
                    if (request.IsMine())
                    {
                        rewardedAuctions.Add(request);
                    }
                   
                    continue;
                }
                
                // filter auctions that are based off items that no longer exist
                var protoItem = ItemManager.Instance.GetItem(offer.itemId);
                if(protoItem==null) {
                    SVDebugLog.SplunkLog("SocialHelpManager.HandleFetchSocialRequestsSuccess offer.sellerZid="+offer.sellerZid+" offer.itemId="+offer.itemId+" does not exist, skipping");
                    continue;
                }
                
                //all other offers,there's a possibility some will need to be fulfilled, only DO NOT do this for other users.
                if (request._expires < SVTime.CurrentUnix() && request.IsMine())
                {
                    orphanedAuctions.Add(request);
                    continue;
                }

                orders.Add(request);
            }
            m_data[item.Key] = orders;
            Log(string.Format("Found Requests For: {0} Count: {1}", item.Key, orders.Count));
        }
        
        // move cancel and refund code here and call after since i cant do callbacks from within the loop
        foreach(var auction in orphanedAuctions) {
            auction.Cancel();
        }
        
        foreach (var auction in rewardedAuctions)
        {
            auction.Collect();
        }

        m_waitingForResponse = false;
        RaiseHelpRequestsChanged(null);
    }
    #endregion

    #region Blob Code
    /// <summary>
    /// Wraps an enumerator over the collected entries for saving, creating an empty dictionary
    /// first if there is none.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        if (m_blobData == null) m_blobData = new Dictionary<string, object>();
        return new BlobSaveDictionary(m_blobData.GetEnumerator(), true);
    }

    /// <summary>
    /// Replaces the collected entries with the restored dictionary as given; later reads expect
    /// each value in the form MarkRequestAsCollected writes.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        Log(Json.Serialize(membersAndValues));
        m_blobData = membersAndValues;
    }
    #endregion

    #region Fulfillment Code
    /// <summary>
    /// Records collected help and fills the order. For example, a Club request on board "b1" at
    /// index 0 stores "b1,0" as {zid: helper id, gift: false, type: "Club"}, overwriting any
    /// earlier entry for that order. It then marks the order fulfilled, notifies listeners and
    /// saves.
    /// </summary>
    public void MarkRequestAsCollected(SocialHelpRequest request)
    {
        Log("Marking Request as Collected: " + request.Serialize());
        
        if(m_blobData == null)
            m_blobData = new Dictionary<string, object>();

        var key = string.Format("{0},{1}", request._orderboardId, request._orderIndex);
        string pid = request.GetHelperZid();
		
		var subkeyvalue1 = pid;
		var subkeyvalue2 = false;
		var subkeyvalue3 = request._type.ToString();
		
		var subkeyvalues = new System.Collections.Generic.Dictionary<string, object>();
		subkeyvalues[kZid] = subkeyvalue1;
		subkeyvalues[kGift] = subkeyvalue2;
		subkeyvalues[kType] = subkeyvalue3;
		
		m_blobData[key] = subkeyvalues;

        OrderboardManager.Instance.MarkWholesalerHelpRequestFulfilled(request._orderboardId, request._orderIndex);
        RaiseHelpRequestsChanged(null);
        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// A message about the player's own request triggers a refetch, so a closed offer comes back
    /// and is collected in HandleFetchSocialRequestsSuccess. A message about anyone else's request
    /// means this player helped: the request is granted and the help count goes up, for example
    /// from 4 to 5.
    /// </summary>
    public void ProcessAppendBlobMessage(string blobMessage)
    {
        Log("Append Blob Message Recieved: " + blobMessage);
        SocialHelpRequest request = new SocialHelpRequest();
        request.Deserialize(blobMessage);
        if (request.IsMine())
        {
            FetchSocialRequestsByZids(DapiClientV2.Singleton.CurrentSessionObject.PlayerId.ToString());
            
        }
        else
        {
            request.Grant();
            InventoryHelper.SetFlag(kTotalHelpsSent, InventoryHelper.GetFlag(kTotalHelpsSent) + 1);
        }
    }
    #endregion
    #region Feature Gating
    /// <summary>
    /// The feature is available from level 16, so level 15 gives false and level 16 gives true.
    /// </summary>
    public bool IsFeatureAvailable()
    {
        return SVLevelManager.Instance.Level >= 16;
    }
    #endregion
    #region Gamer Handoff Helpers
    /// <summary>
    /// Cancels each request without a callback and removes the id at once, without waiting for the
    /// server.
    /// </summary>
    public void CancelRequestsForUser(string zid)
    {
        Instance.Log("Canceling Auction Data for " + zid);
        if (m_data.ContainsKey(zid))
        {
            foreach (var request in m_data[zid])
            {
                request.Cancel();
            }
            m_data.Remove(zid);
        }
    }

    /// <summary>
    /// Fulfils every stored request for that id, then drops the id from m_data.
    /// </summary>
    public void FulfillRequestsForUser(string zid)
    {
        Instance.Log("Fulfilling Auction Data for " + zid);
        if (m_data.ContainsKey(zid))
        {
            foreach (var request in m_data[zid])
            {
                request.Fulfill();
            }
            m_data.Remove(zid);
        }
    }

    /// <summary>
    /// Collects every stored request for that id, then drops the id from m_data.
    /// </summary>
    public void ClaimRequestsForUser(string zid)
    {
        Instance.Log("Claiming Auction Data for " + zid);
        if (m_data.ContainsKey(zid))
        {
            foreach (var request in m_data[zid])
            {
                request.Collect();
            }
            m_data.Remove(zid);
        }
    }

    /// <summary>
    /// Clears every collected entry and saves. This frees the slots those entries were using in
    /// GetNextRequestType.
    /// </summary>
    public void NukeClaimedBlob()
    {
        m_blobData = new Dictionary<string, object>();
        SVGameManager.RequestSaveUserBlob();
    }
    #endregion

    #region Debug Code
    /// <summary>
    /// Plays two reward animations at the centre of the screen: 100 of the currency named by the
    /// SoftCostCurrency setting and 26 xp.
    /// </summary>
    public void TestDooberLocation()
    {
        Vector3 worldPos = UICamera.mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f));
        UIHelper.DooberReward((string)SVProtoDatabase.GetSetting("SoftCostCurrency"), 100, worldPos, 0);
        UIHelper.DooberReward("xp", 26, worldPos, 0);
    }
    
    /// <summary>
    /// Exposes the private SendGift with the caller's callback.
    /// </summary>
    public void TestSendThanks(string pid, System.Action<bool> callback)
    {
        SendGift(pid, callback);
    }
    
    public void Log(string msg)
    {
        if (verbose)
        {
        }
    }
    #endregion
}
