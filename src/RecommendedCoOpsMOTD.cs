/*
 * View model for a card that recommends one co-op and lets the player look at the beach club or
 * join that co-op. Start asynchronously loads recommended alliances, stores the first, initializes
 * and notifies the bindings. The three string properties read that stored alliance and stay empty
 * until then. Joining either goes straight through JoinAlliance or, when the player already has a
 * co-op, through a chooser dialog. The chooser leads to LeaveAndJoinNewAlliance, which joins only
 * after a successful leave.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RecommendedCoOpsMOTD : GenericMOTDViewModel
{
	/// <summary>
	/// Set only by the Start callback; null until a non-empty recommendation list arrives.
	/// </summary>
	protected AllianceInfo _recommendedAlliance;
	protected bool IsPlayerAlliance
	{
		get
		{
			// True only when both alliances are known and their Ids match; comparison is by Id,
			// not by reference.
			return ((this._recommendedAlliance != null) && (AllianceManager.CurrentAlliance != null) && (AllianceManager.CurrentAlliance.Id == _recommendedAlliance.Id));
		}
	}
	
	public override void Start()
	{
		if (!IsInitialized)
		{
			AllianceManager.RecommendedAlliances(
				5,
				delegate(bool result, System.Collections.Generic.List<AllianceInfo> alliances) {
					if (result && 0 < alliances.Count)
					{
						this._recommendedAlliance = alliances.First();
						this.Initialize(null);
						this.NotifyAllPropertiesChanged();
					}
				}
				, true);
			
			int numTimesSeenRecommendedAlliance = InventoryHelper.GetFlag(AllianceManager.TimesSeenRecommendedCoopMOTD);
			InventoryHelper.SetFlag(AllianceManager.TimesSeenRecommendedCoopMOTD, (InventoryHelper.GetFlag(AllianceManager.TimesSeenRecommendedCoopMOTD) + 1));
		}
	}
	
	public void OnSeeMoreButton()
	{
		GameObject buildBeachGO;
		// Without the beach club object the card stays open and only a log entry is written.
		if ((buildBeachGO = AllianceManager.GetBeachClubGO()) != null)
		{
			CloseMainDialog();
			
			// The dialog is opened in its Join view only in the callback passed to the
			// uninterrupted camera pan toward the beach club.
			GameActionUtils.PanCameraUninterrupted(buildBeachGO.transform.position, 50f, delegate() {
				AllianceManager.OpenManagerOrLockedDialog(false, null, BeachClubDialog.ViewState.Join); }, false, false);
			
			StatManager.Instance.TrackCount("hud_clicks", "motd", "motd_recommendedcoops", "see_more", 1);
		}
		else
		{
			string s = "ButtonOpenClubManager.PerformAction beach club game object is null?!";
			SVDebugLog.SplunkLog(s);
		}
	}
	
	public void OnJoinClubButton()
	{
		CloseMainDialog();
		// If the player is already in the recommended co-op, no join is attempted but the click is
		// still tracked.
		if (!this.IsPlayerAlliance)
		{
			if (AllianceManager.CurrentAlliance != null)
			{
				GameObject allianceChooserDialogGO = SVUIManager.Instance.OpenDialogByName("AllianceV2ChooseCoop");
				AllianceV2ChooseCoop dialog = allianceChooserDialogGO.GetComponent<AllianceV2ChooseCoop>();
				if (dialog == null)
				{
					return;
				}
				else
				{
					// Chooser shows the current and the recommended co-op. Choosing the current
					// one only closes the chooser.
					dialog.Setup(new AllianceInfo[] {AllianceManager.CurrentAlliance, this._recommendedAlliance},
					delegate (AllianceV2AllianceCard chosenAlliance) {
						
						// close co-op chooser dialog
						SVUIManager.Instance.CloseDialog(allianceChooserDialogGO);
						
						if (chosenAlliance.AllianceInfo == AllianceManager.CurrentAlliance)
						{
							return;
						}

						LeaveAndJoinNewAlliance(this._recommendedAlliance);
					});
				}
			}
			else
			{
				JoinAlliance(this._recommendedAlliance);
			}
		}
		
		StatManager.Instance.TrackCount("hud_clicks", "motd", "motd_recommendedcoops", "join", this._recommendedAlliance.Id, 1);
	}
	
	#region Alliance helper functions
	
	/// <summary>
	/// Does nothing when the player has no co-op. Otherwise it joins the new alliance only from the
	/// leave callback after a successful leave, so the two requests never overlap. A failed leave
	/// shows the error dialog and skips the join.
	/// </summary>
	public void LeaveAndJoinNewAlliance(AllianceInfo alliance)
	{
		if (null == AllianceManager.CurrentAlliance)
		{	
			return;
		}

		AllianceManager.CurrentAlliance.Leave(
			delegate(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result) {
				
				if (Legacy.Wellezo.Zdk.GuildsV2.Result.Success == result.Result)
				{
					this.JoinAlliance(alliance);
				}
				else
				{
					AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
				}
			});
	}
	
	/// <summary>
	/// A network failure ends silently and a closed-guild join request ends without further steps.
	/// Open-guild joins, accepted invites and plain success force a poll, refresh the alliance data
	/// and then start the delayed coroutine that goes to chat. Any other response code shows the
	/// error dialog.
	/// </summary>
	public void JoinAlliance(AllianceInfo alliance)
	{
		AllianceManager.JoinAlliance(alliance, 
			delegate(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs<Legacy.Wellezo.Zdk.GuildsModelV2.GuildMembersDataModel> result) {
				if (result.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.NetworkFail)
				{
					return;
				}
				switch (result.ResponseCodeAsEnum)
				{
					case (Legacy.Wellezo.Zdk.GuildsModelV2.ResultCode.REQUEST_JOIN_CLOSED_GUILD_SUCCEEDED):
						return;
					case (Legacy.Wellezo.Zdk.GuildsModelV2.ResultCode.REQUEST_JOIN_OPEN_GUILD_SUCCEEDED):
					case (Legacy.Wellezo.Zdk.GuildsModelV2.ResultCode.REQUEST_JOIN_INVITE_ACCEPTED):
					case (Legacy.Wellezo.Zdk.GuildsModelV2.ResultCode.SUCCESS):
					{
						AllianceManager.forcePollRequest = true;
						AllianceManager.Refresh(delegate(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs res) {
							SVUIManager.Instance.StartCoroutine(AllianceManager.DelayedGotoChat());
						});
					}
					break;
					default:
						AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
					break;
				}
			});
	}
	
	#endregion
	
	#region data resolver functions for the prefab bindings below
	
	/// <summary>
	/// Binding properties return empty strings while no alliance is loaded, so the labels stay
	/// blank until NotifyAllPropertiesChanged runs.
	/// </summary>
	public string RecommendedClubIcon
	{
		get
		{
			return this._recommendedAlliance != null ? this._recommendedAlliance.BannerIcon : string.Empty;
		}
	}
	
	public string RecommendedClubName
	{
		get
		{
			return this._recommendedAlliance != null ? this._recommendedAlliance.Name : string.Empty;
		}
	}
	
	public string MemberCountText
	{
		get
		{
			// Shows members against the per-alliance maximum; 12 members with a maximum of 30
			// reads "12/30".
			return this._recommendedAlliance != null ? this._recommendedAlliance.MemberCount+"/"+AllianceManager.MaximumMembersPerAlliance : string.Empty;
		}
	}
	
	#endregion
}
