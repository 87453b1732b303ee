/*
 * Backs a profile dialog for one player. It holds the Friend being shown and fills in that
 * player's alliance, either passed in or fetched. It exposes many read-only properties the view
 * binds to, most of them read straight from the Friend, the graph manager or the alliance. The
 * static Open overloads resolve a player to a Friend, open the dialog and call Initialize, which
 * has to run before the view reads properties because most of them dereference _friend. The action
 * methods (like, block, report, invite, remove, visit) call managers asynchronously. Their
 * callbacks flip IsInviting or IsClubInviting, raise property change notices and show toasts that
 * last ToastTimeout.
 */
using UnityEngine;
public class RichProfileDialog : ViewModelBase
{
    /// <summary>
    /// Localization keys in the Dialogs table for the toasts shown after invites and after friend
    /// removal. The invite pair is shared by SendBeachClubInvite and SendFriendRequest.
    /// </summary>
    public const string InviteSuccessKey = "InviteFriendsDialog_Success";
    public const string InviteFailKey = "InviteFriendsDialog_Fail";
    public const string RemoveSuccessKey = "RichProfile_RemoveFriend_Success";
    public const string RemoveFailKey = "RichProfile_RemoveFriend_Fail";
    public const string BG_SPRITE_ID = "square_4x4";
    private GraphFriend _connection = null;
    /// <summary>
    /// The player being shown. It is set in Initialize, and most properties dereference it without
    /// a check, so it must be set before the view binds.
    /// </summary>
    private Friend _friend = null;
    /// <summary>
    /// Only SetAlliance fills this and _allianceMemberInfo. The member entry stays null when the
    /// player is not in the member list, and RoleLocKey and IsLeader treat that as no role.
    /// </summary>
    private AllianceInfo _alliance;
    private AllianceMemberInfo _allianceMemberInfo;
    /// <summary>
    /// True from the moment Initialize starts a cached server fetch until SetAlliance runs.
    /// IsLoadingBeachClub combines it with a null _alliance.
    /// </summary>
    private bool _isLoadingAlliance;
    
    /// <summary>
    /// Passed as the timeout to each info toaster this class shows.
    /// </summary>
    public float ToastTimeout = 1; // 1s
    /// <summary>
    /// Buckets that LastSeen maps elapsed time into. Unknown covers gaps of 364 days or more.
    /// </summary>
    public enum LastSeenTime
    {
        Unknown,
        Today,
        Yesterday,
        Week,
        Month,
        Year
    }
    /// <summary>
    /// models[0] is the Friend and the optional models[1] an AllianceInfo. A supplied alliance is
    /// applied at once. Otherwise, when the friend has a guild id, the loading flag is raised and a
    /// cached server lookup reports back through SetAlliance. The viewed-profile interaction is
    /// raised only once the model check has passed.
    /// </summary>
    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // Because && binds tighter than ||, this reads as models.Length < 1 || (!(models[0] is
        // Friend) && models[0] != null).
        if (models.Length < 1 || !(models[0] is Friend) && models[0] != null)
        {
            return;
        }
        _friend = models[0] as Friend;

        // Open passes null as the second model, so it always takes the fetch branch below when the
        // friend has a guild id.
        if (models.Length > 1 && models[1] != null)
        {
            SetAlliance(models[1] as AllianceInfo);
        }
        else
        {
            if (HasBeachClub)
            {
                _isLoadingAlliance = true;
                // The callback can arrive after the dialog has been destroyed, which is why
                // SetAlliance checks that this object still exists before touching state.
                AllianceInfo.GetInfoFromServerCached(_friend.GuildId, SetAlliance);
            }
        }
        GraphManager.RaiseFriendableInteraction(_friend.PlayerID, GraphManager.FriendReason.VIEWED_PROFILE);
    }

    /// <summary>
    /// Stores the alliance, finds this player's member entry by matching member ids against
    /// _friend.PlayerID, clears the loading flag and rebinds everything. A null alliance still
    /// clears the flag, which leaves both IsBeachClubLoaded and IsLoadingBeachClub false.
    /// </summary>
    private void SetAlliance(AllianceInfo alliance)
    {
        // It's possible that this model doesn't exist anymore. Yikes!
        if (this)
        {
            // Reached only while the component exists: Unity's implicit bool conversion on the
            // object is false after destruction, so a late callback changes nothing.
            _alliance = alliance;
            // Now find that member
            if (_alliance != null && _alliance.Members != null)
            {
                // The loop does not break, so if an id appears twice, the last matching member
                // entry wins.
                for (int i = 0; i < alliance.Members.Count; i++)
                {
                    if (alliance.Members[i].Id == _friend.PlayerID)
                    {
                        _allianceMemberInfo = alliance.Members[i];
                    }
                }
            }
            _isLoadingAlliance = false;
            // Name, icon, role and the loading flags all change together here, so every binding is
            // refreshed rather than single properties.
            NotifyAllPropertiesChanged();
        }
    }

    /// <summary>
    /// Opens the dialog through the UI manager and initializes it with the friend and no alliance,
    /// so the alliance is fetched when the friend has a guild id. A null friend opens nothing.
    /// </summary>
    public static void Open(Friend friend)
    {
        if (friend == null)
        {
            return;
        }

        RichProfileDialog d = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
        if (d != null)
        {
            d.Initialize(null, friend, null);
        }
    }

    /// <summary>
    /// The local player's own id maps to SocialManager's PlayerAsFriend, and any other id is looked
    /// up among friends. When that lookup yields null, the Friend overload returns without opening
    /// anything.
    /// </summary>
    public static void Open(string friendPid)
    {
        if (friendPid.IsNullOrEmpty())
        {
            return;
        }

        Friend friend = null;
        if (friendPid == SVGameManager.PlayerIDString)
        {
            friend = SocialManager.Instance.PlayerAsFriend;
        }
        else
        {
            friend = SocialManager.Instance.GetFriendByPID(friendPid);
        }

        Open(friend);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Queried on every read, so each rebind picks up the current graph service state.
    /// </summary>
    public bool GraphServiceAvailable
    {
        get
        {
            return GraphManager.CheckGraphServiceAvailable();
        }
    }

    /// <summary>
    /// Sends the like through the append-blob manager and rebinds when it reports back, which lets
    /// Liked reflect the new state. The lambda compares this with null using Unity's overloaded
    /// equality, so a dialog destroyed in the meantime is not refreshed. Nothing happens when the
    /// manager instance is missing.
    /// </summary>
    public void AddLike()
    {
        FriendAppendBlobManager appendBlob = FriendAppendBlobManager.Instance;
        if (appendBlob != null)
        {
            appendBlob.LikePlayer(_friend.PlayerID, () =>
            {
                if (this != null)
                {
                    NotifyAllPropertiesChanged();
                }
            });
        }
    }

    /// <summary>
    /// Mirror of AddLike for removing the like, with the same guard against a destroyed dialog in
    /// the callback.
    /// </summary>
    public void Unlike()
    {
        FriendAppendBlobManager appendBlob = FriendAppendBlobManager.Instance;
        if (appendBlob != null)
        {
            appendBlob.UnlikePlayer(_friend.PlayerID, () =>
            {
                if (this != null)
                {
                    NotifyAllPropertiesChanged();
                }
            });
        }
    }

    /// <summary>
    /// Decides whether the visit/home button is disabled. For the local player, it is enabled only
    /// while visiting, so that it can take them home. For anyone else, it is disabled while
    /// visiting the island of the very player being shown. Example: while visiting neighbor 42,
    /// viewing player "42" gives true and viewing "43" gives false.
    /// </summary>
    public bool DisableButton
    {
        get
        {
            bool disable = false;
            if (IsSelf)
            {
                disable = !IsVisiting;
            }
            else if (IsVisiting)
            {
                disable = System.Convert.ToInt64(_friend.PlayerID) == NeighborVisitManager.NeighborPlayerID;
            }

            return disable;
        }
    }

    public bool IsVisiting
    {
        get
        {
            return SVGameManager.VisitMode;
        }
    }

    /// <summary>
    /// Follows the same split as DisableButton. The local player while visiting goes home, and
    /// every other case, including the local player at home (which DisableButton marks disabled),
    /// tries to visit the shown player's island.
    /// </summary>
    public void HandleButtonClick()
    {
        if (IsVisiting && IsSelf)
        {
            GoHome();
        }
        else
        {
            VisitIsland();
        }
    }

    /// <summary>
    /// Closes all dialogs, this one included, before the delayed visit to the shown friend starts.
    /// </summary>
    public void VisitIsland()
    {
        SVUIManager.Instance.CloseAllDialogs();
        NeighborVisitManager.Instance.DelayedVisit(_friend, "social_center");
    }

    /// <summary>
    /// Does nothing unless visits are allowed and the current game state is the visit state. Only
    /// then are the dialogs closed and the visit state popped to return home.
    /// </summary>
    public void GoHome()
    {
        if (!NeighborVisitManager.VisitsAllowed())
        {
            return;
        }

        SVGameStateManager stateManager = SVGameStateManager.Instance;
        if (stateManager != null && stateManager.CurrentState() == VisitState.Instance)
        {
            SVUIManager.Instance.CloseAllDialogs();
            stateManager.PopGameState();
        }
    }

    /// <summary>
    /// Hands the confirm, progress, success and failure steps to the alliance admin helper using
    /// these localization keys. The delegate it runs files a report for this player with a fixed
    /// category and reason text, and it passes callWhenDone through so the helper learns the
    /// outcome.
    /// </summary>
    public void ConfirmReportPlayer()
    {
        AllianceV2MemberCardAdmin.CommonAsyncProcess("AllianceAR_ReportPlayer", "AllianceAR_ReportPlayerName_AreYouSure", "AllianceAR_SendingReport", "AllianceAR_Success", "AllianceAR_Failure", null, delegate(System.Action<bool> callWhenDone)
        {
            AllianceContextMenus.MakeCSReport(_friend.PlayerID, "guilds", "The player is offensive.", callWhenDone);
        });
    }

    /// <summary>
    /// Shows a Yes/No confirmation. The first callback (Yes) closes it and blocks the player, and
    /// the second only closes it. The lambdas capture mfd, which is assigned before any button can
    /// be pressed.
    /// </summary>
    public void ConfirmBlockPlayer()
    {
        SVGenericMultifunctionDialog mfd = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton(
            "SocialCenter_BlockConfirm_Title",
            "RichProfile_Block_Description",
            new string[] { "Yes", "No" });
        mfd.SetButtonCallbacks(
            () =>
            {
                mfd.Close();
                BlockPlayer();
            },
            () =>
            {
                mfd.Close();
            });
    }

    /// <summary>
    /// Looks the player up in the graph friend list and blocks them. Either way it shows a toast,
    /// with the farm name from Name filled into the name placeholder.
    /// </summary>
    private void BlockPlayer()
    {
        var toasterReplacements = new System.Collections.Generic.Dictionary<string, object>();
        toasterReplacements["name"] = Name;

        GraphFriend graphFriend = GraphManager.Instance.Friends.GetFriendByPid(_friend.PlayerID);
        graphFriend.Block((success, result) =>
        {
            if (success)
            {
                ToasterHelper.ShowInfoToaster(Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "Block_Success", toasterReplacements), ToastTimeout);
            }
            else
            {
                ToasterHelper.ShowInfoToaster(Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "Block_Fail", toasterReplacements), ToastTimeout);
            }
        });
    }

    /// <summary>
    /// Acts only when the local player is in an alliance. The confirmation shows the friend's farm
    /// name, anonymous name and the alliance name. Its buttons are Cancel then Yes, so here the
    /// second callback sends the invite, the reverse of the Yes/No dialogs in this class.
    /// </summary>
    public void ConfirmSendBeachClubInvite()
    {
        AllianceInfo currentAlliance = AllianceManager.CurrentAlliance;
        if (currentAlliance != null)
        {
            System.Collections.Generic.Dictionary<string, object> locReplacements = new System.Collections.Generic.Dictionary<string, object>();
            locReplacements.Add("friendFarmName", _friend.FarmName);
            locReplacements.Add("friendName", _friend.AnonymousName);
            locReplacements.Add("allianceName", currentAlliance.Name);

            SVGenericMultifunctionDialog mfd = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton(
                "SocialCenter_ClubInviteConfirm_Title",
                "SocialCenter_ClubInviteConfirm_Description",
                true, "Cancel", "Yes");
            mfd.SetLocReplacements(locReplacements);
            mfd.SetButtonCallbacks(
                () =>
                {
                    mfd.Close();
                },
                () =>
                {
                    mfd.Close();
                    SendBeachClubInvite();
                });
        }
    }

    /// <summary>
    /// Sets IsClubInviting and raises CannotInviteToClub so the invite button disables while the
    /// request runs, then clears both in the callback. The callback string is treated as an error:
    /// null shows the success toast and any non-null value shows the failure toast.
    /// </summary>
    public void SendBeachClubInvite()
    {
        AllianceInfo currentAlliance = AllianceManager.CurrentAlliance;
        if (currentAlliance != null)
        {
            IsClubInviting = true;
            NotifyPropertyChanged("CannotInviteToClub");

            AllianceInviteManager.SendInvite(
                _friend,
                new AllianceInviteManager.Invite(currentAlliance),
                delegate(string result)
                {

                    IsClubInviting = false;
                    NotifyPropertyChanged("CannotInviteToClub");

                    if (result != null)
                    {
                        ToasterHelper.ShowInfoToaster(Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", InviteFailKey, null), ToastTimeout);
                    }
                    else
                    {
                        ToasterHelper.ShowInfoToaster(Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", InviteSuccessKey, null), ToastTimeout);
                    }
                });
        }
    }

    /// <summary>
    /// Written only by SendBeachClubInvite and read through CannotInviteToClub.
    /// </summary>
    public bool IsClubInviting { get; private set; }

    /// <summary>
    /// Checks invite eligibility with an empty source before showing the confirmation, and
    /// SendFriendRequest checks again with "rich_profile". Yes is the second button, so the second
    /// callback sends the request.
    /// </summary>
    public void ConfirmSendFriendRequest()
    {
        if (GraphManager.VerifyAbleToSendInvites(null, string.Empty))
        {
            System.Collections.Generic.Dictionary<string, object> locReplacements = new System.Collections.Generic.Dictionary<string, object>();
            locReplacements.Add("friendFarmName", _friend.FarmName);
            locReplacements.Add("friendName", _friend.AnonymousName);

            SVGenericMultifunctionDialog mfd = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton(
                "SocialCenter_InviteConfirm_Title",
                "SocialCenter_InviteConfirm_Description",
                true, "Cancel", "Yes");
            mfd.SetLocReplacements(locReplacements);
            mfd.SetButtonCallbacks(
                () =>
                {
                    mfd.Close();
                },
                () =>
                {
                    mfd.Close();
                    SendFriendRequest();
                });
        }
    }

    /// <summary>
    /// Tracks the click, then sets IsInviting and rebinds so IsFriendOrInvited turns true while the
    /// request is in flight. On success it shows the invite success toast and logs a request
    /// message stat for the player. On failure it shows the fail toast.
    /// </summary>
    public void SendFriendRequest()
    {
        if (GraphManager.VerifyAbleToSendInvites(null, "rich_profile"))
        {
            StatManager.Instance.TrackCount("hud_clicks", "social_center", "rich_profile", "invite", string.Empty,
                _friend.PlayerID, 1);

            IsInviting = true;
            NotifyAllPropertiesChanged();

            GraphManager.Instance.Invites.SendFriendInvite(_friend.PlayerID,
                (bool success, Wellezo.Zdk.Services.Graph.SendInviteResult result) =>
                {
                    IsInviting = false;

                    if (success)
                    {
                        ToasterHelper.ShowInfoToaster(Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", InviteSuccessKey, null), ToastTimeout);

                        // -1 is only the starting value, because TryParse overwrites it. When
                        // PlayerID is not a valid long, the message stat is skipped.
                        long longId = -1;
                        if (long.TryParse(_friend.PlayerID, out longId))
                        {
                            StatManager.Instance.TrackMessage(new System.Collections.Generic.List<long>
                            {
                                longId
                            }, "request", "ok", "invite", "rich_profile", string.Empty, string.Empty);
                        }

                    }
                    else
                    {
                        ToasterHelper.ShowInfoToaster(Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", InviteFailKey, null), ToastTimeout);
                    }
                });
        }
    }

    /// <summary>
    /// Yes/No confirmation. The Yes lambda hands the dialog to DeleteFriend, which does the closing
    /// itself.
    /// </summary>
    public void ConfirmDeleteFriend()
    {
        SVGenericMultifunctionDialog mfd = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton(
            "SocialCenter_RemoveConfirm_Title",
            "SocialCenter_RemoveConfirm_Description",
            new string[] { "Yes", "No" });
        mfd.SetButtonCallbacks(
            () =>
            {
                DeleteFriend(mfd);
            },
            () =>
            {
                mfd.Close();
            });
    }

    /// <summary>
    /// Closes the confirmation, marks IsInviting and starts the removal. The callback later clears
    /// IsInviting and shows the removal success or failure toast.
    /// </summary>
    public void DeleteFriend(SVGenericMultifunctionDialog mfd)
    {
        mfd.Close();
        IsInviting = true;
        GraphManager.Instance.Friends.DeleteFriend(_friend.PlayerID, (bool success) =>
        {
            IsInviting = false;

            if (success)
            {
                ToasterHelper.ShowInfoToaster(Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", RemoveSuccessKey, null), ToastTimeout);
            }
            else
            {
                ToasterHelper.ShowInfoToaster(Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", RemoveFailKey, null), ToastTimeout);
            }
        });
        // Closes the profile without waiting for the removal callback, so the result toast can
        // appear after the dialog is gone.
        SVUIManager.Instance.CloseDialog(gameObject);
    }

    /// <summary>
    /// Set by both SendFriendRequest and DeleteFriend while their requests run, and counted by
    /// IsFriendOrInvited.
    /// </summary>
    public bool IsInviting
    {
        get;
        private set;
    }

    /// <summary>
    /// Returns false when there is no SocialManager instance.
    /// </summary>
    public bool Liked
    {
        get
        {
            return SocialManager.Instance != null ? SocialManager.Instance.IsLiked(_friend.PlayerID) : false;
        }
    }

    /// <summary>
    /// The farm name rather than a personal name; ActualName supplies the latter.
    /// </summary>
    public string Name
    {
        get
        {
            return _friend.FarmName;
        }
    }

    /// <summary>
    /// For the local player, this is the player name, or the localized "Me" when that is null or
    /// empty. For others, it is the context-sensitive name only when the friend has a name and it
    /// differs from the farm name, so the view never repeats the same text; otherwise it is empty.
    /// Example: farm "Sunny Bay" with context name "Sunny Bay" gives an empty string.
    /// </summary>
    public string ActualName
    {
        get
        {
            string result;
            if (IsSelf)
            {
                result = SocialManager.Instance.PlayerName;
                if (string.IsNullOrEmpty(result))
                {
                    result = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "Me", null);
                }
            }
            else
            {
                if (_friend.HasName && _friend.FarmName != _friend.ContextSensitiveName)
                {
                    result = _friend.ContextSensitiveName;
                }
                else
                {
                    result = string.Empty;
                }
            }

            return result;
        }
    }

    public string ProfileIcon
    {
        get
        {
            return _friend.Picture;
        }
    }

    public Friend Friend
    {
        get
        {
            return _friend;
        }
    }

    /// <summary>
    /// Excludes the local player even if the graph lists them as a friend.
    /// </summary>
    public bool IsAlreadyFriend
    {
        get
        {
            return GraphManager.Instance.IsAlreadyFriend(_friend.PlayerID) && !IsSelf;
        }
    }

    /// <summary>
    /// True when anything rules out a new friend request: already friends, an invite pending in
    /// either direction, a request in flight, viewing oneself, or the local friend list being full.
    /// </summary>
    public bool IsFriendOrInvited
    {
        get
        {
            return IsAlreadyFriend ||
                GraphManager.Instance.Invites.SentInviteTo(_friend.PlayerID) ||
                GraphManager.Instance.Invites.HasInviteFrom(_friend.PlayerID) ||
                IsInviting || IsSelf || GraphManager.IsAtFriendMax();
        }
    }

    /// <summary>
    /// True while a club invite is in flight, when the friend is already in the local player's
    /// alliance, when the local player has no alliance, or when SocialManager reports that an
    /// earlier alliance invite to this ZID is not yet outdated. With no alliance the id becomes
    /// "-1", but the third clause already yields true in that case.
    /// </summary>
    public bool CannotInviteToClub
    {
        get
        {
            string currentGuildId = AllianceManager.CurrentAlliance != null ?
                AllianceManager.CurrentAlliance.Id : "-1";
            return IsClubInviting || _friend.GuildId == currentGuildId || AllianceManager.CurrentAlliance == null ||
                !SocialManager.Instance.IsFriendRequestOutdated(_friend.ZID, SocialManager.RequestType.AllianceInvite);
        }
    }

    /// <summary>
    /// Compares numerically: PlayerID is parsed with Convert.ToInt64 and checked against the local
    /// player's long id.
    /// </summary>
    public bool IsSelf
    {
        get
        {
            return System.Convert.ToInt64(_friend.PlayerID) == SVGameManager.PlayerID;
        }
    }

    /// <summary>
    /// Asks the help manager whether this player should be badged; the countdown out value is
    /// discarded.
    /// </summary>
    public bool NeedsHelp
    {
        get
        {
            bool showingCountdown = false;
            return SocialHelpManager.Instance.ShouldShowBadgingForPlayer(_friend, out showingCountdown);
        }
    }

    public string BeachClubName
    {
        get
        {
            return _alliance != null ? _alliance.Name : string.Empty;
        }
    }

    public bool IsLeader
    {
        get
        {
            return _allianceMemberInfo != null && _allianceMemberInfo.IsLeader;
        }
    }

    /// <summary>
    /// Returns the localization key for the member's role, checking leader before moderator. "??"
    /// comes back when no member entry was found, including while the alliance has not loaded.
    /// </summary>
    public string RoleLocKey
    {
        get
        {
            if (_allianceMemberInfo == null)
            {
                return "??";
            }
            if (_allianceMemberInfo.IsLeader)
            {
                return "RichProfile_Guild_Leader";
            }
            if (_allianceMemberInfo.IsModerator)
            {
                return "RichProfile_Guild_Moderator";
            }
            else
            {
                return "RichProfile_Guild_Member";
            }
        }
    }

    public string BeachClubIcon
    {
        get
        {
            return _alliance != null ? _alliance.BannerIcon : string.Empty;
        }
    }

    /// <summary>
    /// Banner of the local player's own alliance, unlike BeachClubIcon, which shows the viewed
    /// player's.
    /// </summary>
    public string InvitersBeachClubIcon
    {
        get
        {
            return AllianceManager.CurrentAlliance != null ? AllianceManager.CurrentAlliance.BannerIcon : string.Empty;
        }
    }

    public bool HasBeachClub
    {
        get
        {
            return !string.IsNullOrEmpty(_friend.GuildId);
        }
    }

    /// <summary>
    /// True only between the fetch started in Initialize and SetAlliance supplying a non-null
    /// alliance. An alliance passed into Initialize never raises the flag.
    /// </summary>
    public bool IsLoadingBeachClub
    {
        get
        {
            return _alliance == null && _isLoadingAlliance;
        }
    }

    public bool IsBeachClubLoaded
    {
        get
        {
            return _alliance != null;
        }
    }

    /// <summary>
    /// Not allowed while visiting someone, when the player has no guild id, or while the alliance
    /// manager dialog is still waiting for info to open.
    /// </summary>
    public bool CanVisitBeachClub
    {
        get
        {
            return !SVGameManager.VisitMode && HasBeachClub && !AllianceV2ManagerDialog.WaitingForInfoToOpen;
        }
    }

    /// <summary>
    /// Checks CanVisitBeachClub again at click time, then opens the manager or locked dialog for
    /// the friend's guild in the Join view.
    /// </summary>
    public void VisitBeachClub()
    {
        if (CanVisitBeachClub)
        {
            AllianceManager.OpenManagerOrLockedDialog(false, _friend.GuildId, BeachClubDialog.ViewState.Join);
        }
    }

    /// <summary>
    /// Available only for the local player, compared here by string (PlayerID against the long id's
    /// ToString) rather than numerically as in IsSelf. It also requires the avatar feature to be
    /// active.
    /// </summary>
    public bool CanEditAvatar
    {
        get
        {
            if (_friend != null)
            {
                if (_friend.PlayerID == SVGameManager.PlayerID.ToString())
                {
                    return AvatarManager.Instance.IsFeatureActive;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// When the connectivity check passes, closes every dialog and opens avatar customization;
    /// otherwise shows the MDS toaster.
    /// </summary>
    public void EditAvatar()
    {
        if (SocialManager.FastConnectivityCheck())
        {
            SVUIManager.Instance.CloseAllDialogs();
            AvatarCustomizationViewModel avc = SVUIManager.Instance.OpenCustomDialog<AvatarCustomizationViewModel>();
            if (avc != null)
            {
                avc.Initialize(null);
            }
        }
        else
        {
            ToasterHelper.WaitAndShowMDSToaster(0.25f, 5f);
        }
    }

    public int Level
    {
        get
        {
            return _friend.Level;
        }
    }

    public int Likes
    {
        get
        {
            return _friend.NumLikes;
        }
    }

    public int CurrentResortRating
    {
        get
        {
            return _friend.WCCurrent;
        }
    }

    public int AverageResortRating
    {
        get
        {
            return _friend.WCAverage;
        }
    }

    public int MaxResortRating
    {
        get
        {
            return _friend.WCMax;
        }
    }

    /// <summary>
    /// False when there is no current weekly challenge context or it has no tournament; otherwise
    /// returns the tournament's own CanSurfaceFeature flag.
    /// </summary>
    public bool canSurfaceTournament
    {
        get
        {
            bool result = false;
            WeeklyChallengeEventV2Manager.EventContext currentContext = WeeklyChallengeEventV2Manager.GetCurrentContext();
            if (currentContext != null && currentContext != null && currentContext.Tournament != null)
            {
                result = currentContext.Tournament.CanSurfaceFeature;
            }
            return result;
        }
    }

    public int TournamentGold
    {
        get
        {
            return _friend.WCFirst;
        }
    }

    public int TournamentSilver
    {
        get
        {
            return _friend.WCSecond;
        }
    }

    public int TournamentBronze
    {
        get
        {
            return _friend.WCThird;
        }
    }

    public int WCTier1
    {
        get
        {
            return _friend.WCTier1;
        }
    }
    
    public int WCTier2
    {
        get
        {
            return _friend.WCTier2;
        }
    }

    public int WCTier3
    {
        get
        {
            return _friend.WCTier3;
        }
    }

    public int Achievements
    {
        get
        {
            return _friend.AchievementsEarned;
        }
    }

    public int GuestsSent
    {
        get
        {
            return _friend.GuestsSent;
        }
    }

    public int HelicopterHelps
    {
        get
        {
            return _friend.HelpsSent;
        }
    }

    /// <summary>
    /// The explicit cast narrows the friend's value to int, as XPPerDay and CraftsPerDay do; any
    /// fractional part would be truncated toward zero.
    /// </summary>
    public int CoinsPerDay
    {
        get
        {
            return (int)_friend.CoinsPerDay;
        }
    }

    public int XPPerDay
    {
        get
        {
            return (int)_friend.XPPerDay;
        }
    }

    public int CraftsPerDay
    {
        get
        {
            return (int)_friend.CraftsPerDay;
        }
    }

    public int DailyRequestStreak
    {
        get
        {
            return _friend.DQStreak;
        }
    }

    /// <summary>
    /// A timestamp of zero or less means no last-seen time is known.
    /// </summary>
    public bool HasLastSeen
    {
        get
        {
            return _friend.LastSeenTimestamp > 0;
        }
    }

    /// <summary>
    /// Hidden for the local player and whenever no timestamp is known.
    /// </summary>
    public bool ShowStatusLabel
    {
        get
        {
            return HasLastSeen && !IsSelf;
        }
    }

    /// <summary>
    /// Buckets the seconds since LastSeenTimestamp by whole-day thresholds: under 1 day is Today,
    /// under 2 Yesterday, under 7 Week, under 30 Month, under 364 Year, and anything longer
    /// Unknown. Example: with an 86400-second day, a gap of 259200 seconds is at least 2 days but
    /// under 7, so Week. A zero timestamp makes the gap the whole current Unix time, which lands in
    /// Unknown.
    /// </summary>
    public LastSeenTime LastSeen
    {
        get
        {
            long timeSinceUpdate = SVTime.CurrentUnix() - _friend.LastSeenTimestamp;

            LastSeenTime result;
            if (timeSinceUpdate < SVTime.DAY_SECONDS)
            {
                result = LastSeenTime.Today;
            }
            else
            {
                if (timeSinceUpdate < 2 * SVTime.DAY_SECONDS)
                {
                    result = LastSeenTime.Yesterday;
                }
                else
                {
                    if (timeSinceUpdate < 7 * SVTime.DAY_SECONDS)
                    {
                        result = LastSeenTime.Week;
                    }
                    else
                    {
                        if (timeSinceUpdate < 30 * SVTime.DAY_SECONDS)
                        {
                            result = LastSeenTime.Month;
                        }
                        else
                        {
                            if (timeSinceUpdate < 364 * SVTime.DAY_SECONDS)
                            {
                                result = LastSeenTime.Year;
                            }
                            else
                            {
                                result = LastSeenTime.Unknown;
                            }
                        }
                    }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Cache for getCurrentLeague. Only a non-null lookup is kept, so a failed lookup is retried on
    /// the next read.
    /// </summary>
    private ProtoRealLeague _currentLeague = null;
    /// <summary>
    /// For the local player this is the leaderboard's current league. For others it resolves the
    /// friend's WCLeagueId in the proto database, staying null when the id is empty or not found.
    /// </summary>
    private ProtoRealLeague getCurrentLeague
    {
        get
        {
            if (_currentLeague == null)
            {
                if (IsSelf)
                {
                    _currentLeague = LeaderboardManager.GetCurrentLeague() as ProtoRealLeague;
                }
                else
                {
                    if (!string.IsNullOrEmpty(_friend.WCLeagueId))
                    {
                        _currentLeague = SVProtoDatabase.GetDataByTypeAndId<ProtoRealLeague>(_friend.WCLeagueId);
                    }
                }
            }

            return _currentLeague;
        }
    }

    /// <summary>
    /// Reading this triggers the lazy league lookup.
    /// </summary>
    public bool canSurfaceLeagues
    {
        get
        {
            return getCurrentLeague != null;
        }
    }

    public string getCurrentLeagueIcon
    {
        get
        {
            ProtoRealLeague curLeague = getCurrentLeague;
            if (curLeague != null)
            {
                return curLeague.leagueIcon;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// True only for a resolved league whose leagueLevel is positive.
    /// </summary>
    public bool doesCurrentLeagueHaveNumber
    {
        get
        {
            ProtoRealLeague curLeague = getCurrentLeague;
            if (curLeague != null)
            {
                return curLeague.leagueLevel > 0;
            }
            else
            {
                return false;
            }
        }
    }

    public string getCurrentLeagueNumber
    {
        get
        {
            ProtoRealLeague curLeague = getCurrentLeague;
            if (curLeague != null)
            {
                return curLeague.GetLeagueNumber();
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public string getCurrentLeagueName
    {
        get
        {
            ProtoRealLeague curLeague = getCurrentLeague;
            if (curLeague != null)
            {
                return curLeague.GetLeagueName();
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Not cached like the current league, so each read repeats the lookup. When the best league
    /// cannot be resolved, it falls back to the current league, so the max-league properties then
    /// show the current league instead of empty values.
    /// </summary>
    private ProtoRealLeague getMaxLeague
    {
        get
        {
            ProtoRealLeague result = null;
            if (IsSelf)
            {
                result = LeaderboardManager.GetMaxLeague() as ProtoRealLeague;
            }
            else
            {
                if (!string.IsNullOrEmpty(_friend.WCMaxLeagueId))
                {
                    result = SVProtoDatabase.GetDataByTypeAndId<ProtoRealLeague>(_friend.WCMaxLeagueId);
                }
            }

            if (result == null)
            {
                result = getCurrentLeague;
            }

            return result;
        }
    }

    public string getMaxLeagueIcon
    {
        get
        {
            ProtoRealLeague maxLeage = getMaxLeague;
            if (maxLeage != null)
            {
                return maxLeage.leagueIcon;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public bool doesMaxLeagueHaveNumber
    {
        get
        {
            ProtoRealLeague maxLeage = getMaxLeague;
            if (maxLeage != null)
            {
                return maxLeage.leagueLevel > 0;
            }
            else
            {
                return false;
            }
        }
    }

    public string getMaxLeagueNumber
    {
        get
        {
            ProtoRealLeague maxLeage = getMaxLeague;
            if (maxLeage != null)
            {
                return maxLeage.GetLeagueNumber();
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public string getMaxLeagueName
    {
        get
        {
            ProtoRealLeague maxLeage = getMaxLeague;
            if (maxLeage != null)
            {
                return maxLeage.GetLeagueName();
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Judged on getMaxLeague, which may be the current league through that fallback.
    /// </summary>
    public bool hasReachedDiamond
    {
        get
        {
            ProtoRealLeague maxLeage = getMaxLeague;
            if (maxLeage != null)
            {
                return maxLeage.leagueCategory == LeagueCategory.Diamond;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Reads the leaderboard count for the local player and the friend's WCWeeksDiamond for others.
    /// A count of 0 becomes 1 when the current league is in the Diamond category, so a player in
    /// Diamond never shows zero weeks.
    /// </summary>
    public int getWeeksDiamond
    {
        get
        {
            int result = 0;
            if (IsSelf)
            {
                result = LeaderboardManager.GetWeeksDiamond();
            }
            else
            {
                result = _friend.WCWeeksDiamond;
            }

            if (result == 0)
            {
                // Check for overriden value
                ProtoRealLeague curLeague = getCurrentLeague;
                if (curLeague != null && curLeague.leagueCategory == LeagueCategory.Diamond)
                {
                    result = 1;
                }
            }

            return result;
        }
    }
}
