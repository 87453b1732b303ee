/*
 * Friend-picker dialog for social requests such as speed seed gifts and requests, alliance invites
 * and install invites. Each static Show method opens the dialog, calls Setup with a localization
 * key, request type, base filter and sort, sets tracking, and attaches a callback that acts on the
 * chosen friends. Selecting a tab merges its filter with the base filter and rebuilds the list.
 * ShowNativeMFS skips the dialog and maps a native Facebook request's returned ids back to
 * friends.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;

public class MFSMainDialog : MFSDialog
{
  /// <summary>
  /// Bit flags combined with OR in GetFriendsToShow. AllFriend is zero, so it adds nothing when
  /// combined.
  /// </summary>
  [Flags]
  public enum FriendFilter
  {
    AllFriend = 0x0,
    NonAppFriend = 0x01,
    Farm2Friend = 0x02,
    NonGuildFriend = 0x04,
  }

  private string _textLocKey = ("DEFAULT");

  public List<MFSFilterTab> FriendTabs = new List<MFSFilterTab>(0);

  public SVToggleButtonIcon TitleIcons;
  /// <summary>
  /// Set once by Setup. The tab filter is OR-ed on top of it, so a tab can add flags but cannot
  /// clear the base ones.
  /// </summary>
  private FriendFilter _baseFriendFilter;
  private FriendFilter _tabFriendFilter;

  /// <summary>
  /// Each Show method calls this right after opening the dialog. It stores the request settings,
  /// then sets the title icon and localized texts and tracks the open.
  /// </summary>
  public void Setup(string textLocKey, SocialManager.RequestType reqType,  Dictionary<string, string> fbArgs = null, FriendFilter fbFilter = FriendFilter.AllFriend, MFSCustomSorting.CustomSortDelegate sortFunc = null)
  {
    _textLocKey = textLocKey;

    _baseFriendFilter = fbFilter;
    _customSortFunction = sortFunc;
    _fbArgs = fbArgs;

    _requestType = reqType;

    // Icon
    if (_requestType == SocialManager.RequestType.AllianceInvite)
    {
      TitleIcons.SetActiveIconIndex(2);
    }
    else if (_requestType == SocialManager.RequestType.Invite)
    {
      TitleIcons.SetActiveIconIndex(1);
    }
    else if (_requestType == SocialManager.RequestType.SendSpeedSeed || _requestType == SocialManager.RequestType.RequestSpeedSeed)
    {
      TitleIcons.SetActiveIconIndex(0);
    }

    // Facebook Title & Message
    _fbTitle = ZLoc.T("Dialogs", "MFS_FB_" + _textLocKey + "_Title");
    _fbMsg = ZLoc.T("Dialogs", "MFS_FB_" + _textLocKey + "_Msg");

    // SV Title & Desc
    Title.text = ZLoc.T("Dialogs", "MFS_" + _textLocKey + "_Title");
    Desc.text = ZLoc.T("Dialogs", "MFS_" + _textLocKey + "_Desc");

    // Open Dialog
    StatManager.Instance.TrackCount("game_actions", "mfs", reqType.ToString(), "open", 1);
  }

  protected override void Start()
  {
    // Every tab is wired to OnTabSelected and cleared before the first one is activated.
    // FriendTabs must hold at least one tab.
    foreach (MFSFilterTab tab in FriendTabs)
    {
      tab.OnActive = OnTabSelected;
      tab.IsActive = false;
    }

    FriendTabs[0].IsActive = true;
    // The initial filter is set here directly because setting IsActive does not call OnActive;
    // only MFSTab's click handler does.
    _tabFriendFilter = FriendTabs[0].Filter;

    base.Start();
  }

  private void OnTabSelected(MFSTab tab)
  {
    // Deactivates every other tab, resets to a first fetch and rebuilds the list with the clicked
    // tab's filter.
    foreach (MFSFilterTab otherTab in FriendTabs)
    {
      if (otherTab != tab)
      {
        otherTab.IsActive = false;
      }
    }

    _firstFetch = true;
    _tabFriendFilter = (tab as MFSFilterTab).Filter;
    Refresh();
  }

  /// <summary>
  /// Builds the list in stages: choose the source (all social friends, or invitable non-app
  /// friends), optionally keep only players of another app, drop current alliance members, then
  /// filter each friend.
  /// </summary>
  protected override List<Friend> GetFriendsToShow()
  {
    // Reset on every build. Only the other-app filter turns it off.
    _showFriendPlaysGame = true;

    // Filter by tab/base flag
    FriendFilter friendFilter = _baseFriendFilter | _tabFriendFilter;

    List<Friend> friends = new List<Friend>(0);
    List<Friend> friendSource = SocialManager.Instance.SocialFriends.Values.ToList<Friend>();

    // No Filter, Non-App Friends
    if ((friendFilter & FriendFilter.NonAppFriend) == FriendFilter.NonAppFriend)
    {
      friendSource = SocialManager.Instance.InvitableUserFriends.Values.ToList<Friend>();
    }

    // Farm2 Friends
    if ((friendFilter & FriendFilter.Farm2Friend) == FriendFilter.Farm2Friend)
    {
      // Combined with NonAppFriend, this narrows the invitable list rather than the full friend
      // list.
      friendSource = WellezoApps.GetFriendsThatPlay(WellezoApps.AppCode.FarmVille_2, friendSource);
      _showFriendPlaysGame = false;
    }

    // Filter Alliance
    if ((friendFilter & FriendFilter.NonGuildFriend) == FriendFilter.NonGuildFriend)
    {
      // Members are collected first and removed afterwards, because removing from friendSource
      // while enumerating it would throw.
      List<Friend> guildFriend = new List<Friend>(0);
      HashSet<string> memberIDs = new HashSet<string>();

      foreach (AllianceMemberInfo member in AllianceManager.CurrentAlliance.Members)
      {
        memberIDs.Add(member.Id);
      }

      foreach (Friend friend in friendSource)
      {
        if (memberIDs.Contains(friend.PlayerID))
        {
          guildFriend.Add(friend);
        }
      }

      foreach (Friend friend in guildFriend)
      {
        friendSource.Remove(friend);
      }
    }

    // Filter by pending/game query
    foreach (Friend friend in friendSource)
    {
      // With no search text, friends who have a still-valid pending request are hidden. Invites
      // are keyed by invite code, and friends without one stay; other request types are keyed by
      // ZID. Any search text shows these friends again.
      if (_searchString == string.Empty)
      {
        if (_requestType == SocialManager.RequestType.Invite)
        {
          if (!string.IsNullOrEmpty(friend.InviteCode) && !SocialManager.Instance.IsFriendRequestOutdated(friend.InviteCode, _requestType))
          {
            continue;
          }
        }
        else if (!SocialManager.Instance.IsFriendRequestOutdated(friend.ZID, _requestType))
        {
          continue;
        }
      }

      if (friend.PlayerID == SVGameManager.PlayerID.ToStringInvariant())
      {
        continue;
      }

      // Search is a case-insensitive substring match on the name; for example, ann matches Joanna.
      if (_searchString != string.Empty && friend.Name.IndexOf(_searchString, StringComparison.OrdinalIgnoreCase) < 0)
      {
        continue;
      }

      // Only Facebook-network friends are returned. SnId is compared as the string form of the
      // network enum's number.
      if (friend.SnId == ((int)SocialManager.SourceNetworks.Facebook).ToStringInvariant())
      {
        friends.Add(friend);
      }
    }

    return friends;
  }

  /// <summary>
  /// Returns the game title and the Android market URL from runtime config, separated by a space.
  /// Returns an empty string when that URL setting is missing or empty.
  /// </summary>
  public static string GetFBRequestMessage()
  {
    string androidUrl = null;
    string message = string.Empty;
    string marketUrlKey = string.Empty;

    marketUrlKey = "AndroidMarketURL";
    androidUrl = SVZRuntime.GetOrDefault(marketUrlKey, string.Empty);

    if (string.IsNullOrEmpty(androidUrl))
    {
      return string.Empty;
    }

    message = WellezoConstants.gameTitle + " " + androidUrl;

    return message;
  }

  /// <summary>
  /// Sends the request through the native Facebook flow without opening this dialog. textLocKey
  /// selects the same MFS_FB_ title and message keys that Setup uses, and the source arguments are
  /// passed on for tracking.
  /// </summary>
  public static void ShowNativeMFS(string source, string sourceArgName = "", string sourceArgValue = "", string textLocKey = "DEFAULT", Action<bool, List<Friend>> callback = null)
  {
    Action<List<string>> successCallback = delegate(List<string> snuids)
    {
      StaticFBRequestSuccessCallback(snuids, source, sourceArgName, sourceArgValue, callback);
    };

    Action errorCallback = delegate()
    {
      StaticFBRequestErrorCallback(callback);
    };

    WellezoMiSocial.SendRequestToFriendsWithSnuids(
      null,
      ZDKSNID.Facebook,
      ZLoc.T("Dialogs", "MFS_FB_" + textLocKey + "_Title"),
      ZLoc.T("Dialogs", "MFS_FB_" + textLocKey + "_Msg"),
      null,
      successCallback,
      errorCallback
    );
  }

  /// <summary>
  /// Maps each returned Facebook user id to a known friend, tracks one request per matched friend
  /// and reports success with the matches. Unmatched ids are dropped. A missing manager or id list
  /// returns without calling the callback.
  /// </summary>
  private static void StaticFBRequestSuccessCallback(List<string> snuids, string source, string sourceArgName, string sourceArgValue, Action<bool, List<Friend>> customCallback = null)
  {
    SocialManager socialManager = SocialManager.Instance;

    if (socialManager == null)
    {
      return;
    }

    if (snuids == null)
    {
      return;
    }

    List<Friend> selectedFriends = new List<Friend>(0);

    foreach (string snuid in snuids)
    {
      Friend foundFriend = socialManager.GetFriendBySnIdAndUserId(((int)SocialManager.SourceNetworks.Facebook).ToStringInvariant(), snuid);

      if (foundFriend != null)
      {
        TrackRequestSent(foundFriend.ZID, source, sourceArgName, sourceArgValue);

        selectedFriends.Add(foundFriend);
      }
    }

    if (customCallback != null)
    {
      customCallback(true, selectedFriends);
    }
  }

  private static void StaticFBRequestErrorCallback(Action<bool, List<Friend>> customCallback = null)
  {
    if (customCallback != null)
    {
      customCallback(false, null);
    }
  }

  /// <summary>
  /// Opens the dialog for sending speed seeds to any friend. On success it records the sent gifts
  /// with the gifting manager and passes the chosen user ids to the caller.
  /// </summary>
  public static void ShowSpeedSeedGiftMFS(Action<bool, List<string>> callback = null)
  {
    Action<bool, List<Friend>> mfsCallback = delegate(bool success, List<Friend> friends)
    {
      // Failure is passed on as false with null. A missing gifting manager or friend list ends
      // without calling back.
      if (!success)
      {
        if (callback != null)
        {
          callback(false, null);
        }

        return;
      }

      FacebookGiftingManager giftingManager = FacebookGiftingManager.Instance;

      if (giftingManager == null || friends == null)
      {
        return;
      }

      List<string> selectedUserIds = new List<string>(0);

      foreach (Friend friend in friends)
      {
        selectedUserIds.Add(friend.UserId);
      }

      giftingManager.OnSentGifts(selectedUserIds, false);

      if (callback != null)
      {
        callback(true, selectedUserIds);
      }
    };

    // Extra Facebook request arguments that mark the request as a gift sent from mobile.
    Dictionary<string, string> fbArgs = new Dictionary<string, string>();
    fbArgs.Add("type", "gift");
    fbArgs.Add("source", "mobile");

    MFSMainDialog dialog = SVUIManager.Instance.OpenCustomDialog<MFSMainDialog>();
    dialog.Setup("SpeedSeedSend", SocialManager.RequestType.SendSpeedSeed, fbArgs, FriendFilter.AllFriend, MFSCustomSorting.SortForSpeedSeed);
    dialog.SetupTracking("gifting", "gift_sent", "speedseed");
    dialog.OnRequestSent = mfsCallback;
  }

  /// <summary>
  /// Works like ShowSpeedSeedGiftMFS for asking friends for speed seeds, with its own loc key,
  /// request type, type argument and tracking, and it records through OnSentRequests.
  /// </summary>
  public static void ShowSpeedSeedRequestMFS(Action<bool, List<string>> callback = null)
  {
    Action<bool, List<Friend>> mfsCallback = delegate(bool success, List<Friend> friends)
    {
      if (!success)
      {
        if (callback != null)
        {
          callback(false, null);
        }

        return;
      }

      FacebookGiftingManager giftingManager = FacebookGiftingManager.Instance;

      if (giftingManager == null || friends == null)
      {
        return;
      }

      List<string> selectedUserIds = new List<string>(0);

      foreach (Friend friend in friends)
      {
        selectedUserIds.Add(friend.UserId);
      }

      giftingManager.OnSentRequests(selectedUserIds);

      if (callback != null)
      {
        callback(true, selectedUserIds);
      }
    };

    Dictionary<string, string> fbArgs = new Dictionary<string, string>();
    fbArgs.Add("type", "gift_request");
    fbArgs.Add("source", "mobile");

    MFSMainDialog dialog = SVUIManager.Instance.OpenCustomDialog<MFSMainDialog>();
    dialog.Setup("SpeedSeedRequest", SocialManager.RequestType.RequestSpeedSeed, fbArgs, FriendFilter.AllFriend, MFSCustomSorting.SortForSpeedSeed);
    dialog.SetupTracking("gifting", "gift_request", "speedseed");
    dialog.OnRequestSent = mfsCallback;
  }

  /// <summary>
  /// Lists friends outside the current alliance. On success it toasts how many were sent and sends
  /// one alliance invite per chosen friend, ignoring each invite's result.
  /// </summary>
  public static void ShowAllianceInviteMFS()
  {
    Action<bool, List<Friend>> mfsCallback = delegate(bool success, List<Friend> listFriends)
    {
      if (success == false)
      {
        return;
      }

      if (listFriends != null && listFriends.Count > 0)
      {
        ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "ToasterInviteSent", "count", listFriends.Count), 2.0f);
      }
      else
      {
        ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "ToasterInviteNoneSent"), 2.0f);
      }

      AllianceInfo guild = AllianceManager.CurrentAlliance;

      if (guild != null)
      {
        foreach(Friend friend in listFriends) 
        {
          AllianceInviteManager.Invite invite = new AllianceInviteManager.Invite(guild);
          AllianceInviteManager.SendInvite(friend, invite, delegate(string result)
          {
          });
        }
      }
    };

    MFSMainDialog dialog = SVUIManager.Instance.OpenCustomDialog<MFSMainDialog>();
    dialog.Setup("AllianceRequest", SocialManager.RequestType.AllianceInvite, null, FriendFilter.NonGuildFriend, MFSCustomSorting.SortForAllianceInvite);
    dialog.SetupTracking("invite", "hud_invite", string.Empty);
    dialog.OnRequestSent = mfsCallback;
  }

  /// <summary>
  /// Lists invitable friends who do not play yet. The callback ignores its success flag: any
  /// friends raise the FriendInvite event and toast the count, otherwise a none-sent toast shows.
  /// </summary>
  public static void ShowInstallInviteMFS(string source, string argName, string argValue, string locKey, SocialManager.RequestType reqType=SocialManager.RequestType.Invite)
  {
    Action<bool, List<Friend>> mfsCallback = delegate(bool success, List<Friend> friends)
    {
      if (friends != null && friends.Count > 0)
      {
        SocialManager.RaiseSocialManagerEvent("FriendInvite");
        ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "ToasterInviteSent", "count", friends.Count), 2.0f);
      }
      else
      {
        ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "ToasterInviteNoneSent"), 2.0f);
      }
    };

    MFSMainDialog dialog = SVUIManager.Instance.OpenCustomDialog<MFSMainDialog>();
    dialog.Setup(locKey, reqType, null, FriendFilter.NonAppFriend, MFSCustomSorting.SortForInstallInvite);
    dialog.SetupTracking(source, argName, argValue);
    dialog.OnRequestSent = mfsCallback;
  }
}
