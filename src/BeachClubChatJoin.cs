/*
 * Shows one recommended club and offers to view featured clubs or to join it. On Start, if not yet
 * initialized, it requests recommendations and keeps the first one, then initializes and refreshes
 * the bound properties. Until that callback succeeds, the display properties return empty strings.
 * Joining closes the community dialog first, and the request is sent only when that dialog is
 * open. A successful join forces an alliance refresh before going to chat.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Legacy.Wellezo.Zdk.GuildsV2;
using System.Linq;


public class BeachClubChatJoin : ViewModelBase
{
	private bool IsPlayerAlliance
	{
		// True only when a recommendation exists and it is the alliance the player is already in,
		// in which case joining is skipped.
		get {return (this._recommendedAlliance != null && AllianceManager.CurrentAlliance != null && AllianceManager.CurrentAlliance.Id == this._recommendedAlliance.Id);}
	}
	
	private AllianceInfo _recommendedAlliance;

	private void Start()
	{
	    if (!IsInitialized)
	    {
		    AllianceManager.RecommendedAlliances(5, delegate(bool result, System.Collections.Generic.List<AllianceInfo> alliances)
	        {
	            // A failed or empty result leaves the view uninitialized, so the bound properties
	            // stay empty.
	            if (result && alliances.Count > 0)
	            {
	                this._recommendedAlliance = alliances.First();
	                this.Initialize(null);
	                this.NotifyAllPropertiesChanged();
	            }
	            return ;
	        }, true);
	    }
	}

	public void CloseDialog()
	{
		SVUIManager.Instance.CloseDialog(this.gameObject, false);
	}

	public void OnSeeMoreButton()
	{
		// Navigate to beach club and pan camera
		var badgeTransform = AllianceManager.GetBeachClubGO();
		if (badgeTransform != null)
		{
			if (CommunityDialog.Instance != null)
			{
				CommunityDialog.Instance.Close();
			}
			// The featured clubs view opens only after the camera pan toward the club object
			// finishes.
			GameActionUtils.PanCameraUninterrupted(
				badgeTransform.transform.position, 50.0f,
				delegate()
				{
					AllianceManager.OpenManagerOrLockedDialog(false, null, BeachClubDialog.ViewState.FeaturedClubs);	
				},
				false, false);
			if (_recommendedAlliance != null)
			{
				StatManager.Instance.TrackCount("hud_clicks", "social", "beach_club", "see_more", _recommendedAlliance.Id, 1);
			}
		}
		else
		{
			var msg = "ButtonOpenClubManager.PerformAction beach club game object is null?!";
			SVDebugLog.SplunkLog(msg, string.Empty, string.Empty, false);
		}
	}

	public void OnJoinClubButton()
	{
		if (CommunityDialog.Instance != null)
		{
			CommunityDialog.Instance.Close();
			if (!IsPlayerAlliance && this._recommendedAlliance != null)
			{
				StatManager.Instance.TrackCount("hud_clicks", "social", "beach_club", "join", _recommendedAlliance.Id, 1);
				AllianceManager.JoinAlliance(this._recommendedAlliance, delegate(CallbackArgs<GuildMembersDataModel> result)
				{
					if (result.Result == Result.NetworkFail)
					{
						return ;
					}

					switch (result.ResponseCodeAsEnum)
					{
						// A request to join a closed club needs no further step here; only the
						// accepted cases refresh and open chat.
						case ResultCode.REQUEST_JOIN_CLOSED_GUILD_SUCCEEDED:
						{
							break;
						}

						case ResultCode.SUCCESS:
						case ResultCode.REQUEST_JOIN_INVITE_ACCEPTED:
						case ResultCode.REQUEST_JOIN_OPEN_GUILD_SUCCEEDED:
						{
							AllianceManager.forcePollRequest = true;
	
							AllianceManager.Refresh(delegate(CallbackArgs res)
							{
								SVUIManager.Instance.StartCoroutine(AllianceManager.DelayedGotoChat());
							});
							break;
						}
					}
				});
			}
		}
	}

	public string RecommendedClubIcon
	{
		get {return (this._recommendedAlliance != null) ? this._recommendedAlliance.BannerIcon : string.Empty;}
	}

	public string RecommendedClubName
	{
		get {return (this._recommendedAlliance != null) ? this._recommendedAlliance.Name : string.Empty;}
	}

	public string MemberCountText
	{
		// Example: 12 members with a maximum of 30 gives "12/30".
		get {return (this._recommendedAlliance != null) ? this._recommendedAlliance.MemberCount + "/" + AllianceManager.MaximumMembersPerAlliance : string.Empty;}
	}
}
