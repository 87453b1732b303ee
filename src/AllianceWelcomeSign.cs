/*
 * Runs an alliance welcome sign in the world. It swaps the in-alliance and not-in-alliance objects
 * and the banner, and floats a tappable card above the sign. The card shows pending membership
 * requesters and received invites, or else a join prompt when there is no alliance. Invite,
 * request and member events mark the card dirty; alliance and visit-mode events restyle the sign.
 * Update rebuilds the card on a throttle, and tapping either card forwards a synthetic tap to
 * OpenAllianceDialogOnTap. In visit mode the card is hidden and the visited neighbour's banner is
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllianceWelcomeSign : MonoBehaviour
{
	private const int UPDATE_INTERVAL_SECONDS = 3;
	public GameObject InCoopGameObject;
	public GameObject NotInCoopGameObject;
	public GameObject NoClubPrefab; //"Tap to join a coop" picture
	public float FriendPickUIOffsetY = 40;
	public float FriendPickUIOffsetX = -16;
	public GameObject DefaultBanner;
	public UISprite CustomBanner;

	private GameObject _friendPick;
	private GameObject _noClubPick;
	/// <summary>
	/// Starts dirty so the first Update builds the card.
	/// </summary>
	private bool _isDirty = true;
	private long _lastUpdate;

	void Start()
	{
		AllianceManager.CurrentAllianceChanged += OnCurrentAllianceChanged;
		AllianceManager.AllianceJoin += OnAllianceJoined;
		AllianceManager.AllianceQuit += OnAllianceQuit;
		SVGameManager.VisitModeChanged += OnVisitModeChanged;
		AllianceInviteManager.OnAllianceInviteReceived += OnAllianceInviteChanged;
		AllianceInviteManager.OnAllianceInviteRemoved += OnAllianceInviteChanged;
		AllianceV2ManagerDialog.OnAllianceMembersRefreshed += OnAllianceMembersRefreshed;
		AllianceInfo.OnAllianceRequestReceived += OnAllianceRequestReceived;

		// If the chunk entities are already loaded, style the sign now; otherwise wait for the
		// load event.
		if (SVEntityChunkManager.AllEntitiesLoaded)
		{
			SVEntityChunkManager_LoadAddedEntitiesComplete();
		}
		else
		{
			SVEntityChunkManager.LoadAddedEntitiesComplete += SVEntityChunkManager_LoadAddedEntitiesComplete;
		}
	}

	void OnDestroy()
	{
		AllianceManager.CurrentAllianceChanged -= OnCurrentAllianceChanged;
		AllianceManager.AllianceJoin -= OnAllianceJoined;
		AllianceManager.AllianceQuit -= OnAllianceQuit;
		SVGameManager.VisitModeChanged -= OnVisitModeChanged;
		AllianceInviteManager.OnAllianceInviteReceived -= OnAllianceInviteChanged;
		AllianceInviteManager.OnAllianceInviteRemoved -= OnAllianceInviteChanged;
		AllianceV2ManagerDialog.OnAllianceMembersRefreshed -= OnAllianceMembersRefreshed;
		AllianceInfo.OnAllianceRequestReceived -= OnAllianceRequestReceived;
		SVEntityChunkManager.LoadAddedEntitiesComplete -= SVEntityChunkManager_LoadAddedEntitiesComplete;
	}

	void Update()
	{
		var serverTimeSeconds = SVTime.CurrentUnix();
		// _lastUpdate is set three seconds ahead and the test is strict, so rebuilds are at least
		// four seconds apart. Example: a rebuild at 100 sets 103, and the next can happen at 104.
		if (_isDirty && serverTimeSeconds > _lastUpdate)
		{
			_lastUpdate = serverTimeSeconds + UPDATE_INTERVAL_SECONDS;
			// The card is built in the callback; _isDirty clears right away, so events that arrive
			// meanwhile mark it dirty again.
			AllianceInviteManager.FilterOutDisbandedInvites(SetupFriendPick);
			_isDirty = false;
		}
	}

	private void SetupFriendPick()
	{
		if (_friendPick != null)
		{
			Destroy(_friendPick);
			_friendPick = null;
		}

		// Collects requesters still asking to join, then one Friend per filtered invite carrying
		// only the sender's picture.
		var friends = new List<Friend>();
		var allianceInfo = AllianceManager.CurrentAlliance;
		if (allianceInfo != null)
		{
			foreach (var requester in allianceInfo.Requesters)
			{
				if (requester.IsRequestingMembership)
				{
					friends.Add(requester.FriendInfo);
				}
			}
		}

		var invites = AllianceInviteManager.FilteredInvites;
		foreach (var invite in invites)
		{
			var friendInfo = new Dictionary<string, string>{ { "pic", invite.SenderPicUrl } };
			friends.Add(new Friend(friendInfo));
		}

		if (friends.Count > 0)
		{
			_friendPick = FriendGiftingHUDCard.CreateInstance();
			var uiFollowTarget = _friendPick.GetComponent<SVUIFollowTarget>();
			uiFollowTarget.UIOffsetX = FriendPickUIOffsetX;
			uiFollowTarget.UIOffsetY = FriendPickUIOffsetY;
			if (uiFollowTarget != null)
			{
				uiFollowTarget.Target = gameObject.transform;
			}
			var hudCard = _friendPick.GetComponent<FriendGiftingHUDCard>();
			if (hudCard != null)
			{
				hudCard.Setup(friends, true);
			}

			var touchMessage = _friendPick.AddComponent<UIButtonMessage>();
			touchMessage.target = this.gameObject;
			touchMessage.functionName = "OnTouchPick";

			// The requests card replaces any join prompt.
			if (_noClubPick != null)
			{
				Destroy(_noClubPick);
			}
			_friendPick.SetActive(!SVGameManager.VisitMode);
		}
		else if (AllianceManager.IsUnlocked)
		{
			SetupNoClubPick();
		}
	}

	private void SetupNoClubPick()
	{
		if (_noClubPick != null)
		{
			Destroy(_noClubPick);
		}

		// The join prompt never appears alongside the requests card, and appears only when the
		// player has no alliance and the prefab is set.
		if (_friendPick != null)
		{
			return;
		}

		if (AllianceManager.CurrentAlliance == null && NoClubPrefab != null)
		{
			_noClubPick = Instantiate(NoClubPrefab);
			var uiFollowTarget = _noClubPick.GetComponent<SVUIFollowTarget>();
			uiFollowTarget.UIOffsetX = FriendPickUIOffsetX;
			uiFollowTarget.UIOffsetY = FriendPickUIOffsetY;
			if (uiFollowTarget != null)
			{
				uiFollowTarget.Target = gameObject.transform;
			}
			var touchMessage = _noClubPick.AddComponent<UIButtonMessage>();
			touchMessage.target = this.gameObject;
			touchMessage.functionName = "OnTouchPick";
		}
	}

	private void OnTouchPick()
	{
		// Requires an OpenAllianceDialogOnTap on the same object; both cards route their taps
		// here.
		this.gameObject.GetComponent<OpenAllianceDialogOnTap>().OnTouch(new SVTapEvent(new TapGesture()));
	}

	void OnAllianceRequestReceived(AllianceMemberInfo allianceMemberInfo)
	{
		_isDirty = true;
	}

	void OnAllianceMembersRefreshed()
	{
		_isDirty = true;
	}

	void OnAllianceInviteChanged(AllianceInviteManager.Invite invite)
	{
		_isDirty = true;
	}

	void OnAllianceQuit(string allianceId)
	{
		// Joining and quitting both just restyle the sign from the current alliance.
		OnCurrentAllianceChanged();
	}

	void OnAllianceJoined(string allianceId, bool isOwner)
	{
		OnCurrentAllianceChanged();
	}

	void OnCurrentAllianceChanged()
	{
		if (AllianceManager.CurrentAlliance != null)
		{
			SetBanner(true, AllianceManager.CurrentAlliance.BannerIcon);
			if (InCoopGameObject != null)
			{
				InCoopGameObject.SetActive(true);
			}
			if (NotInCoopGameObject != null)
			{
				NotInCoopGameObject.SetActive(false);
			}
		}
		else
		{
			SetBanner(false);
			if (InCoopGameObject != null)
			{
				InCoopGameObject.SetActive(false);
			}
			if (NotInCoopGameObject != null)
			{
				NotInCoopGameObject.SetActive(true);
			}
		}

		if (AllianceManager.IsUnlocked)
		{
			SetupNoClubPick();
		}
	}

	private void SetBanner(bool enabled, string bannerIcon = "")
	{
		if(DefaultBanner != null)
		{
			// The default banner shows exactly when the custom one is hidden.
			DefaultBanner.SetActive(!enabled);
		}

		if(CustomBanner != null)
		{
			CustomBanner.SetSprite(bannerIcon);
			CustomBanner.gameObject.SetActive(enabled);
		}
	}

	void OnVisitModeChanged(bool visitMode)
	{
		if (!visitMode)
		{
			OnCurrentAllianceChanged();
		} 
		else
		{
			SetBanner(false);
			if (!string.IsNullOrEmpty(NeighborVisitManager.NeighborGuild))
			{
				AllianceInfo.GetInfoFromServerCached(NeighborVisitManager.NeighborGuild, info =>
				{
					// The callback may arrive after the sign is destroyed, which Unity's == treats
					// as null, or after visit mode ends; either way the result is ignored.
					if(this == null || !SVGameManager.VisitMode)
					{
						return;
					}

					var enabled = info != null;
					SetBanner(enabled, enabled ? info.BannerIcon : string.Empty);
				});
			}
		}

		if (_friendPick != null)
		{
			_friendPick.SetActive(!visitMode);
		}
	}

	void SVEntityChunkManager_LoadAddedEntitiesComplete()
	{
		// Styles the sign for whichever mode is active once entities finish loading.
		if (SVGameManager.VisitMode)
		{
			OnVisitModeChanged(true);
		}
		else
		{
			OnCurrentAllianceChanged();
		}
	}
}
