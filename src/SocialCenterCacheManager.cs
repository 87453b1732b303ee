using System.Collections.Generic;
using System;
using UnityEngine;
using Legacy.Wellezo.Zdk;

public class SocialCenterCacheManager : MonoBehaviour
{
	public static event System.Action OnFriendsListUpdated;
	private void RaiseFriendsUpdated()
	{
		if (OnFriendsListUpdated != null)
			OnFriendsListUpdated.Invoke();
	}

	public static event System.Action OnRecommendationListUpdated;
	private void RaiseRecommendationsUpdated()
	{
		if (OnRecommendationListUpdated != null)
			OnRecommendationListUpdated.Invoke();
	}

	public static event System.Action OnInboxMessagesUpdated;
	private void RaiseInboxUpdated()
	{
		if (OnInboxMessagesUpdated != null)
			OnInboxMessagesUpdated.Invoke();
	}

	//-----------------------------------------------------
	//	Public members
	//-----------------------------------------------------

	public static SocialCenterCacheManager Instance
	{
		get;
		private set;
	}

	public List<GraphFriend> AllFriends
	{
		get { return GraphManager.Instance.GetFriends(); }
	}

	public List<GraphFriend> FriendsToDisplay
	{
		get;
		private set;
	}

	public Dictionary<string, BaseInboxMessage> InboxMessages
	{
		get;
		private set;
	}

	public enum FriendSortType
	{
		Level,					// Sort by player level
		ResortRating,			// Sort by player's resort rating
		HelicopterHelps			// Sort by players who are most likely to need help
	}

	public FriendSortType LastSortType
	{
		get;
		private set;
	}


	//-----------------------------------------------------
	//	Initialization
	//-----------------------------------------------------

	void Awake()
	{
		// Make sure this is only set for the root class
		if (this.GetType() == typeof(SocialCenterCacheManager))
		{
			// Only an exact SocialCenterCacheManager registers as Instance, so a subclass never
			// takes over the singleton.
			SocialCenterCacheManager.Instance = this;
		}

		SVEngineNotifications.FriendsDataUpdated += SVEngineNotifications_FriendsDataUpdated;
		SVEngineNotifications.GameDidLoad += SVEngineNotifications_GameDidLoad;

		GraphManager.OnFriendsListUpdated += GraphManager_OnFriendsListUpdated;
		GraphManager.FriendManager.OnFullyInitialized += GraphManager_OnFullyInitialized;

		GraphManager.RecommendedFriendManager.OnRecommendationsRefreshed += GraphManager_RecommendedFriendManager_OnRecommendationsRefreshed;
		// Recommendations finishing their setup are treated the same as a refresh, so the
		// interface is told either way.
		GraphManager.RecommendedFriendManager.OnFullyInitialized += GraphManager_RecommendedFriendManager_OnRecommendationsRefreshed;

		GraphManager.FriendInviteManager.OnFullyInitialized += this.UpdateInboxMessages;
		GraphManager.OnIncomingInviteListUpdated += this.UpdateInboxMessages;

		SocialGiftManager.AllCachesRefreshed += this.UpdateMessagesAndAlertsOnCacheRefresh;
		AllianceInviteManager.OnAllianceInvitesFiltered += this.UpdateInboxMessages;
	}

	void OnDestroy()
	{
		SVEngineNotifications.FriendsDataUpdated -= SVEngineNotifications_FriendsDataUpdated;
		SVEngineNotifications.GameDidLoad -= SVEngineNotifications_GameDidLoad;

		GraphManager.OnFriendsListUpdated -= GraphManager_OnFriendsListUpdated;
		GraphManager.FriendManager.OnFullyInitialized -= GraphManager_OnFullyInitialized;

		GraphManager.RecommendedFriendManager.OnRecommendationsRefreshed -= GraphManager_RecommendedFriendManager_OnRecommendationsRefreshed;
		GraphManager.RecommendedFriendManager.OnFullyInitialized -= GraphManager_RecommendedFriendManager_OnRecommendationsRefreshed;

		GraphManager.FriendInviteManager.OnFullyInitialized -= this.UpdateInboxMessages;
		GraphManager.OnIncomingInviteListUpdated -= this.UpdateInboxMessages;

		SocialGiftManager.AllCachesRefreshed -= this.UpdateMessagesAndAlertsOnCacheRefresh;
		AllianceInviteManager.OnAllianceInvitesFiltered -= this.UpdateInboxMessages;
	}

	void SVEngineNotifications_GameDidLoad()
	{
		// Inbox alerts left over from before the load are cleared when the game loads.
		SVAlertManager.RemoveAlertsByCategory("inboxMessages");
	}

	void GraphManager_RecommendedFriendManager_OnRecommendationsRefreshed()
	{
		this.RaiseRecommendationsUpdated();
	}

	void SVEngineNotifications_FriendsDataUpdated(bool error)
	{
		// Either check is enough, so friends that have already arrived can be shown before loading
		// is fully reported done.
		if (AreFriendsLoaded() || HasAnyFriends())
		{
			UpdateAppFriendsList();
		}
	}

	void GraphManager_OnFriendsListUpdated()
	{
		if (AreFriendsLoaded() || HasAnyFriends())
		{
			UpdateAppFriendsList();
		}
	}

	void GraphManager_OnFullyInitialized()
	{
		GraphManager_OnFriendsListUpdated();
		// Once friends are ready, the friend list is rebuilt first and then the social caches are
		// refreshed, which in turn updates the inbox.
		SocialGiftManager.Instance.RefreshSocialCaches();
	}

	//-----------------------------------------------------
	//	Public methods
	//-----------------------------------------------------

	public bool AreRecommendationsLoaded()
	{
		return GraphManager.CheckGraphServiceAvailable() && GraphManager.Instance.Recommended.IsInitialized();
	}

	public bool AreFriendsLoaded()
	{
		if (GraphManager.CheckGraphServiceAvailable() && GraphManager.Instance.Friends.IsInitialized())
		{
			return true;
		}

		// Without the graph service, friends count as loaded once Facebook is authenticated and
		// the friend load has finished.
		if (!GraphManager.ShouldUseGraphService() && SocialManager.IsFacebookAuthenticated && SocialManager.Instance != null && !SocialManager.IsLoadingFriends)
		{
			return true;
		}

		return false;
	}

	public bool HasAnyFriends()
	{
		return GraphManager.Instance != null && GraphManager.Instance.HasAnyFriends();
	}

	public bool AreInboxMessagesLoaded()
	{
		if (GraphManager.CheckGraphServiceAvailable())
		{
			// Regardless of types of messages, we can still have inbox messages,
			// including those sent through app.marketV2 and the beach club.
			return GraphManager.Instance.Invites.IsInitialized() || SocialGiftManager.Instance.IsInitialized;
		}
		else if (SocialGiftManager.ShouldReplaceFacebookGifting)
		{
			return SocialGiftManager.Instance.IsInitialized;
		}
		return false;
	}

	public void CheckUpdateFriendsList()
	{
		if (FriendsToDisplay == null)
		{
			UpdateAppFriendsList();
		}

		// A null FriendsToDisplay is rebuilt first, but the rebuild can return early before
		// assigning it, so this count check is skipped while the property is still null.
		if (FriendsToDisplay != null && FriendsToDisplay.Count != GraphManager.Instance.Friends.GetNumFriends())
		{
			UpdateAppFriendsList();
		}
	}

	public void CheckUpdateInboxList()
	{
		// Force update 
		UpdateInboxMessages();
	}

	private void UpdateAppFriendsList()
	{
		if (GraphManager.Instance == null || !GraphManager.Instance.Friends.IsInitialized())
		{
			return;
		}

		// We may or may not have recommendations but we shouldn't wait on them to get social center going
		List<GraphFriend> allFriends = GraphManager.Instance.GetFriends();
		
		if (allFriends != null && !StatManager.Instance.SkipSessionStartStats) 
		{
			StatManager.Instance.TrackCount(
				category: "game_stats", 
				kingdom: "num_friends", 
				phylum: "session_start", 
				klass: "neighbor_bar", 
				family: string.Empty, 
				eventCount: allFriends.Count);
		}

		// Filter out the empties and update our display list of friends
		List<GraphFriend> displayFriends = new List<GraphFriend>();
		if (allFriends != null && allFriends.Count > 0)
		{
			// This sorts the list GraphManager handed back, in place, using the last sort chosen,
			// before the cap so that the friends kept are the top ones under that sort.
			SortFriends(allFriends, LastSortType);
			int maxFriends = GraphManager.MaxNumFriends;

			for (int i = 0; i < allFriends.Count; i++)
			{
				Friend friend = allFriends[i].FriendData;
				if (friend == null) { continue; }
				// Friends with no name, a blank name, or level zero are left out of the display
				// list.
				if (friend.Name == null || friend.Name.Trim() == string.Empty) { continue; }
				if (friend.Level == 0) { continue; }

				displayFriends.Add(allFriends[i]);

				// If we're using speedy service, we want to cap the friend list to max so we can short circuit the sorting process
				if (GraphManager.ShouldUseGraphService() && displayFriends.Count >= maxFriends)
				{
					break;
				}
			}

			// Insert the player in the correct spot
			GraphFriend playerAsFriend = new GraphFriend(SocialManager.Instance.PlayerAsFriend);
			bool playerInserted = false;
			// The player is inserted only when at least one friend came back; with no friends the
			// display list stays empty and holds no player entry.
			for (int i = 0; i < displayFriends.Count; i++)
			{
				// The player goes in front of the first friend that would sort after it, so the
				// combined list stays in the same order as the friends around it.
				if (SortByType(playerAsFriend, displayFriends[i], LastSortType) < 0)
				{
					displayFriends.Insert(i, playerAsFriend);
					playerInserted = true;
					break;
				}
			}
			if (!playerInserted)
			{
				displayFriends.Add(playerAsFriend);
			}
		}

		// Only update and inform UI if there's been a change
		bool friendsAreDifferent = true;
		// Change is judged by count and by PlayerId at each position, so a new order of the same
		// friends counts as a change, while a changed level or name with the same order does not.
		if (FriendsToDisplay != null && FriendsToDisplay.Count == displayFriends.Count)
		{
			friendsAreDifferent = false;
			for (int i = 0; i < FriendsToDisplay.Count; i++)
			{
				if (FriendsToDisplay[i].PlayerId != displayFriends[i].PlayerId)
				{
					friendsAreDifferent = true;
					break;
				}
			}
		}

		if (friendsAreDifferent)
		{
			FriendsToDisplay = displayFriends;
			RaiseFriendsUpdated();
		}
	}

	public List<GraphRecommendedFriend> GetRecommendedFriends()
	{
		if (AreRecommendationsLoaded())
		{
			return GraphManager.Instance.Recommended.GetCurrentRecommendedFriends();
		}

		return null;
	}

	public List<BaseInboxMessage> GetInboxMessages()
	{
		// The inbox gets built on first read once its sources are ready; until then this returns
		// null, not an empty list.
		if (InboxMessages == null)
		{
			if (AreInboxMessagesLoaded())
			{
				UpdateInboxMessages();
			}
			else
			{
				return null;
			}
		}

		List<BaseInboxMessage> rv = new List<BaseInboxMessage>();

		bool shouldCullInboxMessages = false;

		// The result holds only active messages, sorted by BaseInboxMessage's own ordering.
		// Inactive ones are culled after the list is built, which leaves the list being returned
		// unchanged.
		foreach (BaseInboxMessage ibm in InboxMessages.Values)
		{
			// Inactive messages may still be present in InboxMessages,
			// so these checks must remain.
			if (!ibm.IsActive)
			{
				shouldCullInboxMessages = true;
				continue;
			}

			rv.Add(ibm);
		}

		rv.Sort();

		if (shouldCullInboxMessages)
			CullInactiveInboxMessages();

		return rv;
	}

	public bool HasAnyInboxMessages()
	{
		if (InboxMessages == null)
		{
			return false;
		}

		foreach (BaseInboxMessage message in InboxMessages.Values)
		{
			if (message.IsActive)
			{
				return true;
			}
		}

		return false;
	}

	public int GetUnreadInboxMessageCount()
	{
		if (InboxMessages == null)
		{
			return 0;
		}

		int count = 0;

		foreach (BaseInboxMessage message in InboxMessages.Values)
		{
			if (message.IsActive && !message.HasBeenRead)
			{
				count++;
			}
		}

		return count;
	}

	public string GetInboxMessageKey(GraphIncomingInvite invite)
	{
		return "invite_" + invite.PlayerId;
	}

	public string GetInboxMessageKey(Legacy.Wellezo.Zdk.MarketV2Entity.MarketV2EntitySocial marketItem)
	{
		// Gift keys are built from the parent item's MarketId, while bundle keys come from
		// GetGenericMessageKey, so the two never match each other.
		return "gift_" + marketItem.ParentItem.MarketId;
	}

	public string GetGenericMessageKey(GraphIncomingInvite invite)
	{
		return GetInboxMessageKey(invite);
	}

	public string GetGenericMessageKey(Legacy.Wellezo.Zdk.MarketV2Entity.MarketV2EntitySocial marketItem)
	{
		// This returns a key without recipent IDs under "dest_" tags,
		// so those tags must be identified and ignored.
		string relevantTags = string.Empty;

		if (marketItem.Tags.Count > 0)
		{
			for (int i = 0; i < marketItem.Tags.Count; ++i)
			{
				// Tags may be industry invite promises or gift tags.
				// dest_ tags contain recipient IDs and can be ignored.
				if (!marketItem.Tags[i].StartsWith("dest_"))
				{
					if (marketItem.Tags[i].StartsWith("Invite"))
					{
						relevantTags += "Invite";
					}
					else
					{
						relevantTags += marketItem.Tags[i];
					}
				}
			}
		}
		// Example: owner 7, item 12, tags "dest_99", "InviteA", "gold" give
		// "BundledGift_7_12_Invitegold". Every tag starting with Invite becomes plain "Invite", so
		// rewards that differ only in recipient or invite tag share one key.
		return string.Format("BundledGift_{0}_{1}_{2}", marketItem.OwnerId, marketItem.ItemId, relevantTags);
	}

	//Call this method when all the caches have been refreshed.
	public void UpdateMessagesAndAlertsOnCacheRefresh()
	{
		UpdateInboxMessages();
		// Both counts of SUNSHINE entities are added together, the false and the true variants,
		// and the sendGifts alert is shown whenever that total is above zero.
		int count = SocialGiftManager.Instance.GetEntityCountForDestination(SocialGiftManager.DestinationType.SUNSHINE, false)
			+ SocialGiftManager.Instance.GetEntityCountForDestination(SocialGiftManager.DestinationType.SUNSHINE, true);
		if (count > 0)
		{
			// The alert is keyed by the id "sendGifts", so adding it again or removing it when it
			// is absent is meant to be harmless. That depends on SVAlertManager.
			SVAlertManager.AddAlert("sendGifts", string.Empty);
		}
		else
		{
			SVAlertManager.RemoveAlertById("sendGifts");
		}
	}

	public void UpdateInboxMessages()
	{
		if (!AreInboxMessagesLoaded())
		{
			return;
		}

		// Remove messages that are no longer active
		bool messagesUpdated = CullInactiveInboxMessages();

		if (InboxMessages == null)
		{
			InboxMessages = new Dictionary<string, BaseInboxMessage>();
			messagesUpdated = true;
		}

		// Add new IAP teasers
		if (IAPManager.Instance != null)
		{
			List<ProtoInAppPurchase> teaserPurchases = IAPDynamicThemePacks.Instance.GetTeasers();

			foreach (ProtoInAppPurchase teaser in teaserPurchases)
			{
				IAPInboxMessage iapMessage = new IAPInboxMessage(teaser);
				if (iapMessage.IsActive && !InboxMessages.ContainsKey(iapMessage.MessageId))
				{
					iapMessage.NotifyUnread();

					InboxMessages.Add(iapMessage.MessageId, iapMessage);
					messagesUpdated = true;
				}
			}
		}

		// Add new 2013 invites that are not gifts
		if (GraphManager.Instance != null && GraphManager.Instance.Invites != null &&
		   GraphManager.Instance.Invites.HasBasicInvites())
		{
			List<GraphIncomingInvite> invites = GraphManager.Instance.Invites.GetIncomingInvites();

			foreach (GraphIncomingInvite invite in invites)
			{
				string messageKey = GetInboxMessageKey(invite);
				if (!InboxMessages.ContainsKey(messageKey))
				{
					GraphInviteInboxMessage newMessage = new GraphInviteInboxMessage(invite);
					if (newMessage.IsActive)
					{
						newMessage.NotifyUnread();

						InboxMessages.Add(messageKey, newMessage);
						messagesUpdated = true;
					}
				}
			}
		}

		// Market Items / Social Gifts / Invite Rewards
		if (SocialGiftManager.Instance != null)
		{
			IEnumerable<Legacy.Wellezo.Zdk.MarketV2Entity.MarketV2EntitySocial> marketItems = SocialGiftManager.Instance.GetEntitiesForDestination(SocialGiftManager.DestinationType.INBOX, false);

			if (marketItems != null)
			{
				foreach (Legacy.Wellezo.Zdk.MarketV2Entity.MarketV2EntitySocial marketItem in marketItems)
				{
					string expectedMessageKey = GetInboxMessageKey(marketItem);
					string genericMessageKey = GetGenericMessageKey(marketItem);
					if (!InboxMessages.ContainsKey(expectedMessageKey))
					{
						BaseInboxMessage message;

						// If the message exists but is not the right key type, check to see if that item is inside a bundled message.
						if (InboxMessages.TryGetValue(genericMessageKey, out message) && message is BundledInboxMessage)
						{
							if ((message as BundledInboxMessage).ContainsKey(expectedMessageKey))
							{
								// If we find the MarketItemInboxMessage keyed by the generic key, we know the item is bundled so we can skip this marketItem
								continue;
							}
						}

						MarketItemInboxMessage newMessage = new MarketItemInboxMessage(marketItem);
						// if it's an invite reward (of any kind), it gets special handling
						if (marketItem is Legacy.Wellezo.Zdk.MarketV2Entity.MarketV2EntityInviteReward)
						{
							// Are we starting a new bundle?
							if (message == null || !(message is BundledInboxMessage))
							{
								// replace the message...
								message = new BundledInvitesV2GiftInboxMessage(genericMessageKey);
								InboxMessages[genericMessageKey] = message;
							}
							// Add this message, see if it matters
							if ((message as BundledInboxMessage).AddMessage(newMessage))
							{
								messagesUpdated = true;
							}
						}
						else
						{
							// wasn't an invite reward so keep on truckin'
							newMessage.NotifyUnread();

							InboxMessages.Add(expectedMessageKey, newMessage);
							messagesUpdated = true;
						}
					}
				}
			}
		}

		// Alliance Invitations
		List<AllianceInviteManager.Invite> invites2 = AllianceInviteManager.FilteredInvites;
		if (invites2 != null)
		{
			foreach (AllianceInviteManager.Invite invite in invites2)
			{
				BeachClubInviteMessage newMessage = new BeachClubInviteMessage(invite);
				if (newMessage.IsActive && !InboxMessages.ContainsKey(newMessage.MessageId))
				{
					newMessage.NotifyUnread();

					InboxMessages.Add(newMessage.MessageId, newMessage);
					messagesUpdated = true;
				}
			}
		}

		// Alliance Requesters
		var requests = AllianceManager.CurrentAlliance != null ? AllianceManager.CurrentAlliance.Requesters : null;
		if (requests != null)
		{
			foreach (var request in requests)
			{
				if (request.IsRequestingMembership)
				{
					var newMessage = new BeachClubRequesterMessage(request);
					if (newMessage.IsActive && !InboxMessages.ContainsKey(newMessage.MessageId))
					{
						newMessage.NotifyUnread();

						InboxMessages.Add(newMessage.MessageId, newMessage);
						messagesUpdated = true;
					}
				}
			}
		}

		if (messagesUpdated)
		{
			RaiseInboxUpdated();
		}
	}

	// Removes inactive messages from the inbox
	public bool CullInactiveInboxMessages()
	{
		if (InboxMessages == null || InboxMessages.Count == 0)
		{
			return false;
		}
		List<string> messagesToRemove = new List<string>();
		foreach (KeyValuePair<string, BaseInboxMessage> message in InboxMessages)
		{
			if (message.Value == null || !message.Value.IsActive)
			{
				messagesToRemove.Add(message.Key);
				// This runs for null values as well as inactive ones, so a null entry in the
				// dictionary reaches MarkRead on a null message.
				message.Value.MarkRead();
			}
		}
		// Keys are collected first and removed afterwards, because removing while the dictionary
		// is being enumerated throws.
		for (int i = 0; i < messagesToRemove.Count; i++)
		{
			InboxMessages.Remove(messagesToRemove[i]);
		}
		return (messagesToRemove.Count > 0);
	}

	public void MarkAppFriendsAsSeen()
	{
		if (AreFriendsLoaded() && FriendsToDisplay != null)
		{
			SocialManager.Instance.MarkAllFriendsSeen();
			SVGameManager.RequestSaveUserBlob();
		}
	}

	public void SortAppFriends(FriendSortType sortType)
	{
		// This sorts FriendsToDisplay, which may have the player inserted in it, and raises no
		// update event.
		SortFriends(FriendsToDisplay, sortType);
		this.LastSortType = sortType;
	}

	public void SortFriends(List<GraphFriend> friends, FriendSortType sortType)
	{
		// Any exception thrown during the sort is caught and ignored, which can leave the list
		// partly sorted.
		try
		{
			switch (sortType)
			{
				case FriendSortType.ResortRating:
					friends.Sort(SortFriendsByResortRating);
					break;
				case FriendSortType.Level:
					friends.Sort(SortFriendsByLevel);
					break;
				case FriendSortType.HelicopterHelps:
					friends.Sort(SortFriendsForHelps);
					break;
			}
		}
		catch (Exception)
		{
		}
	}

	public int SortByType(GraphFriend a, GraphFriend b, FriendSortType sortType)
	{
		switch (sortType)
		{
			case FriendSortType.ResortRating:
				return SortFriendsByResortRating(a, b);
			case FriendSortType.Level:
				return SortFriendsByLevel(a, b);
		}
		// Any sort type not matched above, HelicopterHelps included, compares by help badging.
		return SortFriendsForHelps(a, b);
	}


	//-----------------------------------------------------
	//	Private utility methods
	//-----------------------------------------------------

	/// <summary>
	/// Method used for sorting a list of GraphFriends based on the each friend's resort level,
	/// or if the friend's have the same resort level, based on their SV level.
	/// This is set up as a delegate method to be passed as a parameter to the Sort method of a
	/// List object.
	/// </summary>
	/// <param name="a">Friend data for one GraphFriend </param>
	/// <param name="b">Friend data for another GraphFriend </param>
	public static int SortFriendsByResortRating(GraphFriend a, GraphFriend b)
	{
		int ratingA = a.FriendData.WCCurrent;
		int ratingB = b.FriendData.WCCurrent;
		// Subtracting sorts in descending order, with the highest rating first; ties fall back to
		// level, also in descending order.
		int sortVal = ratingB - ratingA;
		if (sortVal == 0)
		{
			return SortFriendsByLevel(a, b);
		}

		return sortVal;
	}

	/// <summary>
	/// Method used for sorting a list of GraphFriends based on the level of the player they represent.
	/// This is set up as a delegate method to be passed as a parameter to the Sort method of a
	/// List object.
	/// </summary>
	/// <param name="a">Friend data for one GraphFriend </param>
	/// <param name="b">Friend data for another GraphFriend </param>
	public static int SortFriendsByLevel(GraphFriend a, GraphFriend b)
	{
		int levelA = a.FriendData.Level;
		int levelB = b.FriendData.Level;
		return levelB - levelA;
	}

	/// <summary>
	/// Method used for sorting a list of GraphFriends so that friends who would be badged for help
	/// come first, followed by the rest ordered by level.
	/// </summary>
	/// <param name="a">Friend data for one GraphFriend </param>
	/// <param name="b">Friend data for another GraphFriend </param>
	public static int SortFriendsForHelps(GraphFriend a, GraphFriend b)
	{
		bool defhelper = false;

		// Badging is worked out again for each comparison. The out value goes unused and is shared
		// by both calls.
		bool willBadgeA = SocialHelpManager.Instance.ShouldShowBadgingForPlayer(a.FriendData, out defhelper);
		bool willBadgeB = SocialHelpManager.Instance.ShouldShowBadgingForPlayer(b.FriendData, out defhelper);

		if (willBadgeA && !willBadgeB)
		{
			// Friends who get badged come before those who don't, and within each group the higher
			// level comes first.
			return -1;
		}
		else if (willBadgeB && !willBadgeA)
		{
			return 1;
		}

		// Just go by level.
		return b.FriendData.Level - a.FriendData.Level;
	}
}
