using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// One reward entry in the cleanup summary; a null date stands for the series' final bonus reward.
/// </summary>
public class LoginSeriesReward_Cleanup_Reward_ViewModel : ViewModelBase {
	public Transform dooberAnchor;

	protected ProtoLoginSeriesReward_Date lsrDate;		// could be null
	protected LoginSeriesReward_Cleanup_ViewModel seriesVM;

	public override void Initialize (ViewModelBase parent, params object[] models) {
		base.Initialize(parent, models);

		// Null is accepted on purpose as the first model, because it marks the bonus entry.
		if (models.Length < 1 || (!(models[0] is ProtoLoginSeriesReward_Date) && models[0] != null)) {
			SVDebugLog.SplunkLogError("LoginSeriesReward_Cleanup_ViewModel.Initialize wrong inputs", string.Empty, string.Empty);
			return;
		}

		lsrDate = models[0] as ProtoLoginSeriesReward_Date;
		seriesVM = parent as LoginSeriesReward_Cleanup_ViewModel;

		// Collection is tied to the dialog's close, so every reward row collects when the summary
		// is dismissed.
		var logOutDialog = seriesVM.GetComponent<SVDialog>();
		logOutDialog.CloseDelegate += OnClose;
	}

	// Observed properties. Compare to LoginSeriesReward_Date_ViewModel
	public string icon {
		get {
			// this logic was tweaked to handle the case of a Bonus series
			string rewardId = (lsrDate != null) ? lsrDate.reward.rewardId : seriesVM.series.data.rewardId;
		
			IProtoItem proto = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(rewardId);
			if (proto == null) {
				SVDebugLog.SplunkLog("LoginSeriesReward_Cleanup_Reward_ViewModel rewardId="+rewardId+" NOT FOUND", string.Empty, string.Empty);
				return null;
			}
			
			return proto.icon;
		}
	}
	public int count {
		get { 
			return (lsrDate != null) ? lsrDate.reward.count : 1;
		}
	}
	public int dateFriendlyIndex {
		get {
			if (lsrDate == null) {
				return 0;
			}
			// One-based day number, e.g. the third date gives 3; 0 means the bonus entry.
			return lsrDate.series.data.Dates.IndexOf(lsrDate) + 1;
		}
	}
	public bool isBonus {
		get { 
			return lsrDate == null;
		}
	}
	public ILocalizerToken rewardToken {
		get { 
			// this logic was tweaked to handle the case of a Bonus series
			string rewardId = (lsrDate != null) ? lsrDate.reward.rewardId : seriesVM.series.data.rewardId;
			
			// item rewards will have one of these
			ProtoInventoryItem itemProto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(rewardId);
			if (itemProto != null) {
				return itemProto.GetItemNameToken(this.count);
			}
			
			// market item rewards will have one of these, so we should fix the issue of having to check both above
			ProtoMarketItem marketProto = SVProtoDatabase.GetDataByTypeAndId<ProtoMarketItem>(rewardId);
			if (marketProto != null) {
				return marketProto.GetItemNameToken(this.count);
			}

			return null;
		}
	}

	public void OnClose() {
		if (lsrDate != null) {
			seriesVM.series.CollectRewards(lsrDate.id, dooberAnchor.transform.position);
		} else {
			seriesVM.series.CollectFinalReward();
		}
	}
}
