/*
 * Exposes one login-series date to bound views. This includes times to start and end measured
 * against server time, its state, its localization keys, and an icon and name token chosen by
 * reward type. Initialize refreshes the date's state once, the properties are marked for
 * observation every second, and Collect grants the rewards and then notifies only state.
 */
using UnityEngine;

public class LoginSeriesReward_Date_ViewModel : ViewModelBase {
	public Transform dooberSpawnLocation;

	protected ProtoLoginSeriesReward_Date lsrDate;

	public override void Initialize (ViewModelBase parent, params object[] models) {
		base.Initialize (parent, models);

		// When the check fails, lsrDate stays null. Of the properties, only timeToEnd and
		// timeToStart guard against that null.
		if (models.Length < 1 || !(models[0] is ProtoLoginSeriesReward_Date)) {
			SVDebugLog.SplunkLogError("LoginSeriesReward_Date_ViewModel.Initialize wrong inputs", string.Empty, string.Empty);
			return;
		}
		lsrDate = models[0] as ProtoLoginSeriesReward_Date;
		if (lsrDate == null) {
			SVDebugLog.SplunkLogError("LoginSeriesReward_Date_ViewModel.initialize lsrDate NULL", string.Empty, string.Empty);
			return;
		}
		
		// Recomputes the state before any bound view first reads it.
		lsrDate.UpdateState();
	}

	// Observed properties
	[Observe(ObserveFrequency.Second)]
	public long timeToEnd {
		get {
			if (lsrDate == null) {
				SVDebugLog.SplunkLogError("LoginSeriesReward_Date_ViewModel.timeToEnd lsrDate NULL!", string.Empty, string.Empty);
				return 0;
			}

			// Clamped at zero. For example, with an end time of 1000 and a server time of 1200,
			// the result is 0 and not -200.
			return System.Math.Max( lsrDate.endTimeEvaluated - NetStatus.ServerTime, 0);
		}
	}
	[Observe(ObserveFrequency.Second)]
	public long timeToStart {
		get {
			if (lsrDate == null) {
				SVDebugLog.SplunkLogError("LoginSeriesReward_Date_ViewModel.timeToStart lsrDate NULL!", string.Empty, string.Empty);
				return 0;
			}
			
			// This one is not clamped, so it turns negative once the date has started. For
			// example, a start time of 900 and a server time of 1000 give -100.
			return lsrDate.startTimeEvaluated - NetStatus.ServerTime;
		}
	}
	[Observe(ObserveFrequency.Second)]
	public ProtoLoginSeriesReward_Date.State state {
		get {
			return lsrDate.state;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public virtual bool shouldShowTimer {
		get { 
			// The timer is shown only for BOOST rewards while the date is within its time range.
			return lsrDate.IsInTimeRange() && lsrDate.reward.type == ProtoLoginSeriesReward_Reward.Type.BOOST;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public string rewardTitleKey {
		get {
			return lsrDate.reward.titleKey;
		}
	}
	
	[Observe(ObserveFrequency.Second)]
	public string rewardDescriptionKey {
		get {
			return lsrDate.reward.descriptionKey;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public string rewardTitleActiveKey {
		get {
			return lsrDate.reward.titleActiveKey;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public string rewardDescriptionActiveKey {
		get {
			return lsrDate.reward.descriptionActiveKey;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public string bonusKey {
		get {
			return lsrDate.reward.bonusKey;
		}
	}
	
	[Observe(ObserveFrequency.Second)]
	public string rewardIcon {
		get {
			// BOOST rewards read the boost proto and ITEM rewards read the item proto. Any other
			// type gives null.
			switch(lsrDate.reward.type) {
			case ProtoLoginSeriesReward_Reward.Type.BOOST:
				ProtoBoost boostProto = SVProtoDatabase.GetDataByTypeAndId<ProtoBoost>(lsrDate.reward.rewardId);
				return boostProto.icon;
				
			case ProtoLoginSeriesReward_Reward.Type.ITEM:
				IProtoItem itemProto = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(lsrDate.reward.rewardId);
				return itemProto.icon;
			}
			return null;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public int rewardCount { 				// used for boost duration part of type_descriptionKey
		get {
			return lsrDate.reward.count;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public Legacy.Wellezo.Zdk.ZLocalization.ILocalizerToken rewardToken {
		get {
			switch(lsrDate.reward.type) {
			case ProtoLoginSeriesReward_Reward.Type.BOOST:
				ProtoBoost boostProto = SVProtoDatabase.GetDataByTypeAndId<ProtoBoost>(lsrDate.reward.rewardId);
				// The count is passed so the name token can reflect the reward quantity.
				return boostProto.GetItemNameToken(rewardCount);

			case ProtoLoginSeriesReward_Reward.Type.ITEM:
				ProtoInventoryItem itemProto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(lsrDate.reward.rewardId);
				return itemProto.GetItemNameToken(rewardCount);
			}
			return null;
		}
	}
	
	// Commands
	public void Collect() {
		StatManager.Instance.TrackCount("hud_clicks", "hud", lsrDate.seriesId, "collect", 1);
		// Doobers spawn at dooberSpawnLocation, so that transform must be assigned before Collect.
		lsrDate.series.CollectRewards (lsrDate.id, dooberSpawnLocation.position);

		NotifyPropertyChanged("state");		// only notify state -- dont want to change anything else
	}
}
