/*
 * Runs the friend-invite referral flow for both sides. It shares invite links; when an incoming
 * referral arrives, it records the inviter, friend-requests them, shows a thank-you reward, and
 * sends gifts back to the inviter. Friend invites and gifts go through two queues stored in the
 * user blob, which UpdateSendQ drains on each enqueue and on the PeriodicUpdate9Sec event; a
 * record leaves its queue only after its send reports success. Inviter details are resolved
 * through the social manager, with a bare Friend holding only the player id until real data
 * arrives. A per-player log of rewarded quest ids and a tag-to-market-id map decide which incoming
 * rewards may be accepted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

using Wellezo.Zdk.Services.Graph;

public class Invitesv2Manager : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
	public const string InviteSuccessKey = "InviteFriendsDialog_Success";

	public const string InviteTooManyFriendsKey = "InviteFriendsDialog_Fail_TooManyFriends";

	private const string DIALOGS_STRING = "Dialogs";

	public const string INVITESV2_FEATURE_KEY = "invitesv2";

	public const string INVITESV2_ONOFF_EXPERIMENT_NAME = "tt_invites_onoff";

	public const string INVITESV2_COPY_EXPERIMENT_NAME = "tt_invites_copy";

	public const string INVITESV2_ONOFF_EXPERIMENT_ON_VARIANT = "Variant1";

	/// <summary>
	/// Same value as the ON variant; Invitesv2ExperimentIsOn compares against string literals
	/// rather than these constants.
	/// </summary>
	public const string INVITESV2_ONOFF_EXPERIMENT_ON_3X_OFF_VARIANT = "Variant1";

	public const string INVITESV2_ONOFF_EXPERIMENT_ON_3X_REACTS_VARIANT = "Variant2";

	public const string INVITESV2_ONOFF_EXPERIMENT_ON_3X_INVITES_VARIANT = "Variant3";

	private const string INVITES_COPY_PREFIX = "Invites_InviteMessageVersion";

	private const string SUNSHINE_ID = "speedseed";

	private const string FIRST_STORY_MOMENT_QUEST_ID = "QST_KATE_GRAND_OPENING_3";

	private const string STORY_MOMENT_LOC_KEY = "Invites_Invitee_Story_Moment";

	private const string REWARD_DIALOG_ID = "InviteThanksDialog";

	private const string REWARD_DIALOG_LOOT_TABLE_ID = "Invitesv2_InviteThanksReward";

	/// <summary>
	/// Used as the duration for both toasts SendInvite shows.
	/// </summary>
	public float ToastTimeout = 1f;

	/// <summary>
	/// Null until GetFriendData first runs; after that it is either the resolved friend or a bare
	/// Friend with only PlayerID set, while _usingDummyInviter is true.
	/// </summary>
	private Friend inviter;

	private ProtoLootTable rewardDialogTable;

	private ProtoFixedLootInfo[] rewardFixedLoot;

	/// <summary>
	/// Maps a player id to the highest quest id already rewarded; saved under rLog.
	/// </summary>
	private Dictionary<string, int> rewardLog = new Dictionary<string, int>();

	/// <summary>
	/// Maps a reward tag to the first market id recorded for it; it is not written to the blob, so
	/// it starts empty each run.
	/// </summary>
	private Dictionary<string, string> inboxRewards = new Dictionary<string, string>();

	/// <summary>
	/// Pending gift and invite sends; both are saved in the blob so unsent records carry over
	/// between sessions.
	/// </summary>
	private List<GiftQRecord> _giftQ = new List<GiftQRecord>();

	private List<InviteQRecord> _inviteQ = new List<InviteQRecord>();

	private string _inviterPID;

	/// <summary>
	/// Saved with the inviter id only when true; restore defaults it to false.
	/// </summary>
	private bool _installedFromReferral;

	public string InviterPID => _inviterPID;

	public bool InstalledFromReferral => _installedFromReferral;

	private static Invitesv2Manager _instance;

	public static Invitesv2Manager Instance => _instance;

	private GameObject rewardDialog;

	private bool _usingDummyInviter;

	private bool _updatingInviterData;

	private const int SUNSHINE_GIFT_AMOUNT = 3;

	/// <summary>
	/// The experiment variant is shifted by one into a key suffix, so variant 2 selects
	/// Invites_InviteMessageVersion3. A key missing from the Dialogs table falls back to version 1.
	/// </summary>
	public string GetInviteMessage
	{
		get
		{
			int version = EosManager.Instance.GetExperimentVariantAsInt("tt_invites_copy");
			version++;
			string key = "Invites_InviteMessageVersion" + version;
			if (!ZLoc.Exists("Dialogs", key))
			{
				key = "Invites_InviteMessageVersion1";
			}
			return ZLoc.T2("Dialogs", key);
		}
	}

	public string GetInviteTitle => ZLoc.T2("Dialogs", "Invites_InviteTitle");

	public string GetInviteDescription => ZLoc.T2("Dialogs", "Invites_InviteDescription");

	/// <summary>
	/// Only the literals Variant1 and Variant2 count as on; any other variant, including Variant3,
	/// reports off.
	/// </summary>
	public bool Invitesv2ExperimentIsOn
	{
		get
		{
			string experimentVariant = EosManager.Instance.GetExperimentVariant("tt_invites_onoff");
			return experimentVariant == "Variant1" || experimentVariant == "Variant2";
		}
	}

	/// <summary>
	/// Reading this has a side effect: with no cached inviter it calls GetFriendData, which at
	/// least creates a bare Friend. The returned FarmName may therefore come from that friend
	/// before real data loads.
	/// </summary>
	public string GetInviterIslandName
	{
		get
		{
			if (inviter == null)
			{
				GetFriendData();
			}
			return (inviter != null) ? inviter.FarmName : string.Empty;
		}
	}

	/// <summary>
	/// Only the first fixed drop is used; the value is 1 when no fixed drops were loaded, for
	/// example before Start runs.
	/// </summary>
	public int GetInviteThanksLootAmount
	{
		get
		{
			if (rewardFixedLoot != null && rewardFixedLoot.Length > 0)
			{
				return rewardFixedLoot[0].amount;
			}
			return 1;
		}
	}

	public ILocalizerToken GetInviteThanksLootItemNameToken
	{
		get
		{
			if (rewardFixedLoot != null && rewardFixedLoot.Length > 0)
			{
				return ZLoc.TK("Item", rewardFixedLoot[0].item + "_name", string.Empty, GetInviteThanksLootAmount);
			}
			return null;
		}
	}

	public Friend GetInviterFriend => inviter;

	/// <summary>
	/// Only an instance of exactly this type claims the singleton, and only the first one does.
	/// Every instance, however, subscribes to the events below and registers for blob saves.
	/// </summary>
	public void Awake()
	{
		if (GetType() == typeof(Invitesv2Manager) && _instance == null)
		{
			_instance = this;
		}
		SVBranchManager.ReferralReceived += HandleBranchReferral;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		SVGameNotifications.PeriodicUpdate9Sec += UpdateSendQ;
		// Rerunning GetFriendData once the friend graph is ready lets a bare inviter be replaced
		// by real friend data.
		GraphManager.FriendManager.OnFullyInitialized += GetFriendData;
	}

	/// <summary>
	/// The reward loot table loads here, so the loot amount and name helpers return their defaults
	/// until Start has run.
	/// </summary>
	private void Start()
	{
		GetFriendData();
		rewardDialogTable = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>("Invitesv2_InviteThanksReward");
		if (rewardDialogTable != null)
		{
			rewardFixedLoot = rewardDialogTable.fixedDrops;
		}
	}

	private void OnDestroy()
	{
		SVBranchManager.ReferralReceived -= HandleBranchReferral;
		GraphManager.FriendManager.OnFullyInitialized -= GetFriendData;
		SVGameNotifications.PeriodicUpdate9Sec -= UpdateSendQ;
	}

	/// <summary>
	/// Referrals for other features, or without a player id, are ignored. A friend invite to the
	/// referring player is queued for every matching referral, and the channel, when present, is
	/// tracked as an install or a react.
	/// </summary>
	public void HandleBranchReferral(string feature, string playerId, bool installed, string channel)
	{
		if (!(feature != "invitesv2") && !playerId.IsNullOrEmpty())
		{
			// The inviter is recorded only on a fresh install with no stored inviter and with
			// QST_KATE_GRAND_OPENING_3 incomplete, so a later link cannot replace the first
			// inviter.
			if (installed && !InstalledFromReferral && InviterPID.IsNullOrEmpty() && !SVQuestManager.isQuestCompleted("QST_KATE_GRAND_OPENING_3"))
			{
				SetInviterPID(playerId);
			}
			MakeInviteeAndInviterFriends(playerId);
			if (!channel.IsNullOrEmpty())
			{
				if (installed)
				{
					StatManager.Instance.TrackCount("game_stats", "session_start", "invite_install", channel, 1);
				}
				else
				{
					StatManager.Instance.TrackCount("game_actions", "session_start", "invite_react", channel, 1);
				}
			}
		}
	}

	public void SendInviterFriendRequest()
	{
		if (InstalledFromReferral && !InviterPID.IsNullOrEmpty() && Invitesv2ExperimentIsOn)
		{
			MakeInviteeAndInviterFriends(InviterPID);
		}
	}

	private void MakeInviteeAndInviterFriends(string playerId)
	{
		QSendInvite(playerId);
	}

	/// <summary>
	/// The callback's bool tells UpdateSendQ whether to drop the queued record. It is false when
	/// the graph services are missing or not initialized, so the record is retried. It is true when
	/// the player is already a friend, was already invited, or the invite cap is reached after a
	/// toast. A null callback makes the method do nothing.
	/// </summary>
	private void SendInvite(string playerId, Action<bool> callback)
	{
		if (callback == null)
		{
			return;
		}
		if (GraphManager.Instance == null || GraphManager.Instance.Invites == null)
		{
			callback(false);
			return;
		}
		if (!GraphManager.Instance.Friends.IsInitialized() || !GraphManager.Instance.Invites.IsInitialized())
		{
			callback(false);
			return;
		}
		if (GraphManager.Instance.Friends.GetFriendByPid(playerId) != null || GraphManager.Instance.Invites.SentInviteTo(playerId))
		{
			callback(true);
			return;
		}
		if (!GraphManager.IsAtInviteMax())
		{
			// this == null uses Unity's destroyed-object check, so a reply that arrives after the
			// manager is destroyed is ignored.
			GraphManager.Instance.Invites.SendFriendInvite(playerId, delegate(bool success, SendInviteResult result)
			{
				if (this == null || callback == null)
				{
					return;
				}
				if (success)
				{
					ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "InviteFriendsDialog_Success"), ToastTimeout);
				}
				callback(success);
			});
			return;
		}
		ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "InviteFriendsDialog_Fail_TooManyFriends"), ToastTimeout);
		callback(true);
	}

	/// <summary>
	/// Each fixed drop is spawned from the open reward dialog's position, or from the camera focus
	/// when there is none. After that, the close is tracked, the thanks gift to the inviter is
	/// queued and the dialog is closed. The gift and tracking happen even when no loot table was
	/// loaded.
	/// </summary>
	public void GrantInviteThanksReward()
	{
		if (rewardFixedLoot != null)
		{
			Vector3 cameraFocus = SVRtsCameraController.Instance.GetCameraFocus(default(Vector3));
			if (rewardDialog != null)
			{
				cameraFocus = rewardDialog.transform.position;
			}
			string itemSource = "Invite_" + InviterPID;
			foreach (ProtoFixedLootInfo protoFixedLootInfo in rewardFixedLoot)
			{
				UIHelper.DooberReward(protoFixedLootInfo.item, protoFixedLootInfo.amount, cameraFocus, 0, true, false, false, false, false, false, 0.5f, itemSource);
			}
		}
		StatManager.Instance.TrackCount("game_stats", "dialog", "invite_reward", "close", 1);
		SendSunshineThanksTo(InviterPID);
		if (rewardDialog != null)
		{
			SVUIManager.Instance.CloseDialog(rewardDialog, false);
			rewardDialog = null;
		}
	}

	/// <summary>
	/// Queues SUNSHINE_GIFT_AMOUNT (3) of SUNSHINE_ID to pid's inbox as a plain gift, neither
	/// evergreen nor tagged.
	/// </summary>
	public void SendSunshineThanksTo(string pid)
	{
		QSendGift(pid, "speedseed", SUNSHINE_GIFT_AMOUNT, SocialGiftManager.RequestType.SendGift, SocialGiftManager.DestinationType.INBOX);
	}

	/// <summary>
	/// Opens only for referred installs where either this player or the inviter has the experiment
	/// on. The stored reference lets GrantInviteThanksReward spawn rewards at the dialog and close
	/// it.
	/// </summary>
	public void OpenRewardDialog()
	{
		if (InstalledFromReferral && (Invitesv2ExperimentIsOn || InviterHasExperimentOn()))
		{
			rewardDialog = SVUIManager.Instance.OpenDialogByName("InviteThanksDialog");
			StatManager.Instance.TrackCount("game_stats", "dialog", "invite_reward", "view", 1);
		}
	}

	/// <summary>
	/// The gift is evergreen and tagged with this player's id and questID; for example, player 42
	/// and quest 7 give Invite_42_7, so each quest's reward carries its own tag. It is sent only
	/// after QST_KATE_GRAND_OPENING_3 is complete.
	/// </summary>
	public void GrantInviterRewards(string rewardID, int rewardAmount, int questID)
	{
		if (InstalledFromReferral && (Invitesv2ExperimentIsOn || InviterHasExperimentOn()) && SVQuestManager.isQuestCompleted("QST_KATE_GRAND_OPENING_3"))
		{
			string tag = "Invite_" + SVGameManager.PlayerIDString + "_" + questID;
			QSendGift(InviterPID, rewardID, rewardAmount, SocialGiftManager.RequestType.SendInviteReward, SocialGiftManager.DestinationType.INBOX, true, tag);
			PushNotificationManager.Instance.Invites_InviteeStoryMoment(InviterPID, "Invites_Invitee_Story_Moment");
		}
	}

	/// <summary>
	/// A blob save is requested immediately so the referral is persisted, and the install
	/// notification to the inviter waits until the device is online.
	/// </summary>
	public void SetInviterPID(string pid)
	{
		_inviterPID = pid;
		_installedFromReferral = true;
		SVGameManager.RequestSaveUserBlob();
		NetStatus.RunWhenOnline(delegate
		{
			PushNotificationManager.Instance.Invites_InviteeInstalled(pid);
		});
	}

	private bool InviterHasExperimentOn()
	{
		if (InstalledFromReferral && inviter != null && !InviterPID.IsNullOrEmpty())
		{
			return inviter.Invitesv2ExperimentIsOn;
		}
		return false;
	}

	/// <summary>
	/// First it reuses a known friend for InviterPID, and once one is found it returns. Otherwise
	/// it makes sure inviter is at least a bare Friend carrying the id, then requests game data for
	/// that id. _updatingInviterData blocks overlapping requests, and both the success and the
	/// failure callback clear it so a later call can retry.
	/// </summary>
	private void GetFriendData()
	{
		Friend tempInviter = null;
		// Once a real inviter is held, no lookup happens, so a resolved inviter is not swapped
		// out.
		if (SocialManager.Instance != null && (inviter == null || _usingDummyInviter))
		{
			tempInviter = SocialManager.Instance.GetFriendByPID(InviterPID);
		}
		if (tempInviter != null)
		{
			inviter = tempInviter;
			_usingDummyInviter = false;
			return;
		}
		if (inviter == null)
		{
			inviter = new Friend(null);
			inviter.PlayerID = _inviterPID;
			_usingDummyInviter = true;
		}
		if (!_updatingInviterData && SocialManager.Instance != null)
		{
			_updatingInviterData = true;
			SocialManager.Instance.GetGameDataForFriends(new List<string>
			{
				InviterPID
			}, delegate
			{
				tempInviter = SocialManager.Instance.GetFriendByPID(InviterPID);
				if (tempInviter != null)
				{
					inviter = tempInviter;
					_usingDummyInviter = false;
				}
				_updatingInviterData = false;
			}, delegate
			{
				_updatingInviterData = false;
			});
		}
	}

	/// <summary>
	/// The image address comes from the runtime setting Invitesv2ImageURL, or from the built-in
	/// default when that setting is absent.
	/// </summary>
	private string GetShareImageURL()
	{
		string result = SVZRuntime.GetOrDefault("Invitesv2ImageURL", "http://assets.example/branch/invitesv2_a2.png");
		return result;
	}

	/// <summary>
	/// Nothing is shared without the link manager instance, or when any text or the image address
	/// is empty. When the scrim dialog opens, it stays up during the share and the callback closes
	/// it; if the dialog fails to open, the share still runs and only the channel is tracked.
	/// </summary>
	public void ShareInviteLink()
	{
		if ((bool)SVBranchManager.Instance)
		{
			string feature = "invitesv2";
			string shareMessage = GetInviteMessage;
			string inviteTitle = GetInviteTitle;
			string inviteDescription = GetInviteDescription;
			string shareImageURL = GetShareImageURL();
			if (feature.IsNullOrEmpty() || shareMessage.IsNullOrEmpty() || inviteTitle.IsNullOrEmpty() || inviteDescription.IsNullOrEmpty() || shareImageURL.IsNullOrEmpty())
			{
				return;
			}
			GameObject scrim = SVUIManager.Instance.OpenDialogByName("ScrimDialog");
			if ((bool)scrim)
			{
				SVBranchManager.Instance.ShareLink(feature, inviteTitle, shareMessage, inviteDescription, shareImageURL, delegate(string shareChannel)
				{
					if (!shareChannel.IsNullOrEmpty())
					{
						StatManager.Instance.TrackCount("hud_clicks", "social_center", "beach_buddies", "invite", "invite_send", shareChannel, 1);
					}
					// If the captured scrim reference no longer tests true, the callback searches
					// the scene for an object named ScrimDialog and closes that instead.
					if ((bool)scrim)
					{
						SVUIManager.Instance.CloseDialog(scrim, false);
					}
					else
					{
						scrim = GameObject.Find("ScrimDialog");
						if ((bool)scrim)
						{
							SVUIManager.Instance.CloseDialog(scrim, false);
						}
					}
				});
			}
			else
			{
				SVBranchManager.Instance.ShareLink(feature, inviteTitle, shareMessage, inviteDescription, shareImageURL, delegate(string shareChannel)
				{
					if (!shareChannel.IsNullOrEmpty())
					{
						StatManager.Instance.TrackCount("hud_clicks", "social_center", "beach_buddies", "invite", "invite_send", shareChannel, 1);
					}
				});
			}
		}
	}

	/// <summary>
	/// Keeps the highest quest id per pid: logging 3 and then 5 stores 5, and a later 4 leaves it
	/// at 5.
	/// </summary>
	public void AddRewardToDict(string pid, int questID)
	{
		if (!rewardLog.ContainsKey(pid))
		{
			rewardLog[pid] = questID;
			return;
		}
		int loggedQuestId = rewardLog[pid];
		if (loggedQuestId < questID)
		{
			rewardLog[pid] = questID;
		}
	}

	/// <summary>
	/// The first market id for a tag wins; later calls with the same tag change nothing.
	/// </summary>
	public void SetMarketIDForTag(string tag, string marketID)
	{
		if (!inboxRewards.ContainsKey(tag))
		{
			inboxRewards.Add(tag, marketID);
		}
	}

	/// <summary>
	/// Returns false if any argument is null or empty; otherwise it accepts an unseen pid or a
	/// questID strictly above the logged one. With 5 logged, quest 5 is refused and quest 6
	/// accepted. The check records nothing; only AddRewardToDict updates rewardLog.
	/// </summary>
	public bool CanAcceptReward(string pid, int questID, string tag, string marketID)
	{
		if (!pid.IsNullOrEmpty() && !tag.IsNullOrEmpty() && !marketID.IsNullOrEmpty())
		{
			if (!rewardLog.ContainsKey(pid))
			{
				return true;
			}
			int loggedQuestId = rewardLog[pid];
			if (loggedQuestId < questID)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// An unknown tag passes; a known tag passes only with exactly its stored market id.
	/// </summary>
	public bool GiftIsValidMarketID(string tag, string marketID)
	{
		if (inboxRewards.ContainsKey(tag))
		{
			if (inboxRewards[tag] == marketID)
			{
				return true;
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// The record is appended and a save requested before the first send attempt, so a gift that
	/// fails or is interrupted is restored from the blob next session.
	/// </summary>
	private void QSendGift(string targetPlayerId, string itemId, int amount, SocialGiftManager.RequestType reqType, SocialGiftManager.DestinationType dest, bool isEvergreen = false, string tag = null)
	{
		GiftQRecord giftQRecord = new GiftQRecord();
		giftQRecord.targetPlayerId = targetPlayerId;
		giftQRecord.itemId = itemId;
		giftQRecord.amount = amount;
		giftQRecord.reqType = reqType;
		giftQRecord.dest = dest;
		giftQRecord.isEvergreen = isEvergreen;
		giftQRecord.tag = tag;
		GiftQRecord item = giftQRecord;
		_giftQ.Add(item);
		SVGameManager.RequestSaveUserBlob();
		UpdateSendQ();
	}

	private void QSendInvite(string targetPlayerId)
	{
		InviteQRecord inviteQRecord = new InviteQRecord();
		inviteQRecord.targetPlayerId = targetPlayerId;
		InviteQRecord item = inviteQRecord;
		_inviteQ.Add(item);
		SVGameManager.RequestSaveUserBlob();
		UpdateSendQ();
	}

	/// <summary>
	/// Does nothing while the social gift manager is inactive. Records marked sending are skipped,
	/// so the periodic tick does not send the same record twice while it is in flight. A failed
	/// send clears the flag and leaves the record for the next pass. Walking from the end keeps
	/// indices valid if a callback runs synchronously and removes its own record.
	/// </summary>
	private void UpdateSendQ()
	{
		if (!SocialGiftManager.Instance.IsSocialGiftManagerActive())
		{
			return;
		}
		for (int i = _giftQ.Count - 1; i >= 0; i--)
		{
			GiftQRecord gift = _giftQ[i];
			if (gift.sending)
			{
				continue;
			}
			List<string> tags = new List<string>();
			if (gift.tag != null)
			{
				tags.Add(gift.tag);
			}
			gift.sending = true;
			SocialGiftManager.Instance.SendSocialEntityToPlayerId(gift.targetPlayerId, gift.itemId, gift.amount, gift.reqType, gift.dest, delegate(bool success)
			{
				if (!(this == null) && gift != null)
				{
					gift.sending = false;
					if (success)
					{
						_giftQ.Remove(gift);
						// Stats are logged only when the target id parses as a number; a
						// non-numeric id still leaves the queue on success.
						long playerId = -1L;
						if (long.TryParse(gift.targetPlayerId, out playerId))
						{
							StatManager.Instance.TrackMessage(new List<long>
							{
								playerId
							}, "request", "ok", "gifting", "gift_send", "invite:" + gift.itemId, string.Empty);
						}
						SVGameManager.RequestSaveUserBlob();
					}
				}
			}, gift.isEvergreen, tags);
		}
		for (int i = _inviteQ.Count - 1; i >= 0; i--)
		{
			InviteQRecord invite = _inviteQ[i];
			if (invite.sending)
			{
				continue;
			}
			invite.sending = true;
			SendInvite(invite.targetPlayerId, delegate(bool success)
			{
				// SendInvite also reports true for existing friends, earlier invites and the
				// invite cap, so those records leave the queue here as well.
				invite.sending = false;
				if (success)
				{
					_inviteQ.Remove(invite);
					long playerId = -1L;
					if (long.TryParse(invite.targetPlayerId, out playerId))
					{
						StatManager.Instance.TrackMessage(new List<long>
						{
							playerId
						}, "request", "ok", "invite", "invites_v2", string.Empty, string.Empty);
					}
					SVGameManager.RequestSaveUserBlob();
				}
			});
		}
	}

	/// <summary>
	/// The referral fields are written only for referred installs. The sending flag is not saved,
	/// so every restored record is treated as unsent and retried.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();
		if (InstalledFromReferral)
		{
			blobSaveDictionary.Add("invPID", InviterPID);
			blobSaveDictionary.Add("invited", InstalledFromReferral);
		}
		BlobSaveList blobSaveList = new BlobSaveList();
		using (List<GiftQRecord>.Enumerator enumerator = _giftQ.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				blobSaveList.Add(enumerator.Current.Save());
			}
		}
		blobSaveDictionary.Add("giftQ", blobSaveList);
		blobSaveList = new BlobSaveList();
		using (List<InviteQRecord>.Enumerator enumerator = _inviteQ.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				blobSaveList.Add(enumerator.Current.Save());
			}
		}
		blobSaveDictionary.Add("inviteQ", blobSaveList);
		BlobSaveDictionary rewardLogSave = new BlobSaveDictionary();
		if (rewardLog != null)
		{
			foreach (KeyValuePair<string, int> entry in rewardLog)
			{
				rewardLogSave.Add(entry.Key, entry.Value);
			}
			blobSaveDictionary.Add("rLog", rewardLogSave);
		}
		return blobSaveDictionary;
	}

	/// <summary>
	/// Restored records and log entries are appended to whatever the fields already hold.
	/// rewardLog.Add throws for a pid that is already present.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> ht)
	{
		_installedFromReferral = ht.GetOrDefault("invited", false);
		_inviterPID = ht.GetOrDefault("invPID", string.Empty);
		List<object> list = ht.GetList<object>("giftQ");
		if (list != null && list.Count > 0)
		{
			foreach (object record in list)
			{
				// Entries that are not dictionaries are skipped without error.
				Dictionary<string, object> giftData = record as Dictionary<string, object>;
				if (giftData != null)
				{
					GiftQRecord giftQRecord = new GiftQRecord();
					giftQRecord.Restore(giftData);
					_giftQ.Add(giftQRecord);
				}
			}
		}
		list = ht.GetList<object>("inviteQ");
		if (list != null && list.Count > 0)
		{
			foreach (object record in list)
			{
				Dictionary<string, object> inviteData = record as Dictionary<string, object>;
				if (inviteData != null)
				{
					InviteQRecord inviteQRecord = new InviteQRecord();
					inviteQRecord.Restore(inviteData);
					_inviteQ.Add(inviteQRecord);
				}
			}
		}
		Dictionary<string, int> savedRewardLog = ht.GetDictionary<string, int>("rLog");
		if (savedRewardLog != null)
		{
			foreach (KeyValuePair<string, int> entry in savedRewardLog)
			{
				rewardLog.Add(entry.Key, entry.Value);
			}
		}
	}

	[Conditional("DIAG")]
	private static void Diag(string msg)
	{
	}

	/// <summary>
	/// Writes the class name on a new line, then one tab-indented key/value line per pair, with
	/// null values printed as the word null. For example, an InviteQRecord with no target yields
	/// its base text followed by "InviteQRecord:" and "targetPlayerId: null" on separate lines.
	/// </summary>
	public static string FormatToString(string baseString, string className, IDictionary<string, string> propertiesAndValues)
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		if (baseString != null)
		{
			stringBuilder.Append(baseString);
		}
		stringBuilder.AppendFormat("\n{0}:", className);
		foreach (KeyValuePair<string, string> propertiesAndValue in propertiesAndValues)
		{
			string arg = (propertiesAndValue.Value != null) ? propertiesAndValue.Value : "null";
			stringBuilder.AppendFormat("\n\t{0}: {1}", propertiesAndValue.Key, arg);
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// A queued gift. sending exists only at runtime; Save stores the other fields under one-letter
	/// keys, with enums written as ints, and Restore reads them back, falling back to null, zero or
	/// false.
	/// </summary>
	private class GiftQRecord
	{
		public bool sending;

		public string targetPlayerId;

		public string itemId;

		public int amount;

		public SocialGiftManager.RequestType reqType;

		public SocialGiftManager.DestinationType dest;

		public bool isEvergreen;

		public string tag;

		public BlobSaveDictionary Save()
		{
			return new BlobSaveDictionary
			{
				{ "p", targetPlayerId },
				{ "i", itemId },
				{ "a", amount },
				{ "r", (int)reqType },
				{ "d", (int)dest },
				{ "e", isEvergreen },
				{ "t", tag }
			};
		}

		public void Restore(Dictionary<string, object> st)
		{
			targetPlayerId = st.GetOrDefault("p", (string)null);
			itemId = st.GetOrDefault("i", (string)null);
			amount = st.GetOrDefault("a", 0);
			reqType = (SocialGiftManager.RequestType)st.GetOrDefault("r", 0);
			dest = (SocialGiftManager.DestinationType)st.GetOrDefault("d", 0);
			isEvergreen = st.GetOrDefault("e", false);
			tag = st.GetOrDefault("t", (string)null);
		}

		public override string ToString()
		{
			return FormatToString(base.ToString(), GetType().Name, new Dictionary<string, string>
			{
				{ "targetPlayerId", targetPlayerId },
				{ "itemId", itemId },
				{ "amount", WellezoConvert.ToStringInvariant(amount) },
				{ "reqType", WellezoConvert.ToStringInvariant(reqType) },
				{ "dest", WellezoConvert.ToStringInvariant(dest) },
				{ "isEvergreen", WellezoConvert.ToStringInvariant(isEvergreen) },
				{ "tag", tag }
			});
		}
	}

	/// <summary>
	/// A queued friend invite, saved under the key p; its sending flag is runtime-only, like the
	/// gift record's.
	/// </summary>
	private class InviteQRecord
	{
		public bool sending;

		public string targetPlayerId;

		public BlobSaveDictionary Save()
		{
			return new BlobSaveDictionary
			{
				{ "p", targetPlayerId }
			};
		}

		public void Restore(Dictionary<string, object> st)
		{
			targetPlayerId = st.GetOrDefault("p", (string)null);
		}

		public override string ToString()
		{
			return FormatToString(base.ToString(), GetType().Name, new Dictionary<string, string>
			{
				{ "targetPlayerId", targetPlayerId }
			});
		}
	}
}
