/*
 * Shows a recommended co-op card that also pays out a fixed reward when the player presses its
 * join button. Start asks the alliance manager for recommended alliances and keeps the first one.
 * It then initializes the view model, refreshes its bindings and counts how often the card was
 * seen. The join handler first closes the dialog and grants the reward. It then joins directly,
 * offers a choice between the current and the recommended co-op, or does nothing more if the
 * player is already in the recommended one. Every press records a click stat.
 */
using UnityEngine;
using System.Linq;
using Wellezo.Core.Util;

public class RecommendedCoOpsGemMOTD : RecommendedCoOpsMOTD
{
	
	/// <summary>
	/// Id of the loot table whose fixed drops grantMOTDReward pays out.
	/// </summary>
	public static string lootTableId = "MOTD_RecommendedCoOpsGem_Reward";
	
	public RecommendedCoOpsGemMOTD () {}
	
	/// <summary>
	/// Pays out only the fixed drops of the loot table. A missing table, or a table without fixed
	/// drops, grants nothing. Each drop is shown as a doober reward; hard-currency drops are also
	/// recorded as economy inflow and as a game action count.
	/// </summary>
	public void grantMOTDReward()
	{
		ProtoLootTable lootTable = null;
		ProtoFixedLootInfo[] fixedLoot = null;
		
		lootTable = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(lootTableId);
		if (lootTable != null)
		{
			fixedLoot = lootTable.fixedDrops;
		}
		
		if (fixedLoot != null)
		{
			// Every doober starts from the same fixed position.
			Vector3 targetPos = Vector3.one;
			
			foreach (ProtoFixedLootInfo info in fixedLoot)
			{
				UIHelper.DooberReward(info.item, info.amount, targetPos);
				if (info.item == GameProtoDatabase.GetHardCostCurrencyName())
				{
					StatManager.Instance.TrackEconomy(info.amount, GameProtoDatabase.GetHardCostCurrencyName(), "inflow", "game_grant", "recommendedMOTD");
					StatManager.Instance.TrackCount("game_actions", GameProtoDatabase.GetHardCostCurrencyName(), "recommendedMOTD", info.amount);
				}
			}
		}
	}
	
	/// <summary>
	/// Same flow as the base Start, but it increments its own seen flag. The callback fills
	/// _recommendedAlliance only on success with a non-empty list, so the card otherwise stays
	/// uninitialized with no alliance.
	/// </summary>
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
			
			int numTimesSeenRecommendedAlliance = InventoryHelper.GetFlag(AllianceManager.TimesSeenRecommendedCoopGemMOTD);
			// The stored counter goes up by one on each uninitialized Start, for example from 2 to
			// 3.
			InventoryHelper.SetFlag(AllianceManager.TimesSeenRecommendedCoopGemMOTD, (InventoryHelper.GetFlag(AllianceManager.TimesSeenRecommendedCoopGemMOTD) + 1));
		}
	}
	
	public void OnJoinGemClubButton()
	{
		CloseMainDialog();
		// The reward is granted before any join attempt, whatever that attempt's outcome, and even
		// when the player is already in the recommended co-op.
		grantMOTDReward();
		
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
					// The chooser lists the current co-op and the recommended one. Picking the
					// current one only closes the chooser; picking the other leaves the current
					// co-op and then joins.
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
		
		// Reading Id here needs _recommendedAlliance to have been set by the Start callback.
		StatManager.Instance.TrackCount("hud_clicks", "motd", "motd_recommendedcoopsgem", "join", this._recommendedAlliance.Id, 1);
	}
	
	/// <summary>
	/// This hides the base JoinAlliance rather than overriding it, so only calls made through this
	/// type reach it. Unlike the base version, its default case shows no error dialog.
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
					break;
				}
			});
	}
}
