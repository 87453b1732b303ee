using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Summary shown when a login series is cleaned up: unclaimed final reward and active item rewards.
/// </summary>
public class LoginSeriesReward_Cleanup_ViewModel : ViewModelBase {
	public LoginSeriesReward_Series series;

	// ViewModelBase overrides
	public override void Initialize (ViewModelBase parent, params object[] models) {
		base.Initialize (parent, models);

		if (models.Length < 1 || !(models[0] is LoginSeriesReward_Series)) {
			SVDebugLog.SplunkLogError("LoginSeriesReward_Cleanup_ViewModel.Initialize wrong inputs", string.Empty, string.Empty);
			return;
		}

		series = models[0] as LoginSeriesReward_Series;
	}

	// Observed properties
	public string titleKey {
		get {
			return series.data.cleanupTitleKey;
		}
	}
	public string descriptionKey {
		get {
			// The wording depends on whether the final reward can still be claimed.
			if (series.CanGetReward()) {
				return series.data.cleanupBonusDescriptionKey;
			} else {
				return series.data.cleanupNoBonusDescriptionKey;
			}
		}
	}
	public Legacy.Wellezo.Zdk.ZLocalization.ILocalizerToken rewardToken {
		get {
			ProtoMarketItem proto = SVProtoDatabase.GetDataByTypeAndId<ProtoMarketItem>(series.data.rewardId);
			if (proto != null) {
				return proto.GetItemNameToken(1);
			}
			return null;
		}
	}

	// this allows us to show the last unclaimed day, any special rewards, and the final "all collected" reward
	// note: there may be overlap between these reward objects and those below
	public ProtoLoginSeriesReward_Date[] rewardDates {
		get {
			List<ProtoLoginSeriesReward_Date> res = new List<ProtoLoginSeriesReward_Date>();
			// A leading null entry marks the final reward; it is added only while the reward is
			// still collectable.
			if (series.CanGetReward()) {
				
				// check for state bug: if CanGetReward is true then we shouldnt have finished this series
				if (series.collectedFinalReward) {
					SVDebugLog.SplunkLogError("LoginSeriesReward_Cleanup_ViewModel.rewardDates series="+series.data.id+" CanGetReward but collectedFinalReward -- shouldn't be naturally possible", string.Empty, string.Empty);
				} else {
					res.Add(null);		// null is our signal for the final reward
				}
			}
			
			// add any special "active" rewards (non-COIN), because we know people dont usually collect these
			foreach (ProtoLoginSeriesReward_Date val in series.data.Dates) {
				// if they already collected one, they know about this, dont show
				bool hasIap = !string.IsNullOrEmpty(val.reward.iapId);
				if (hasIap) {
					continue;
				}

				// The state is refreshed before it is read, so this getter changes the date
				// objects it returns.
				val.UpdateState();
				if (val.state == ProtoLoginSeriesReward_Date.State.Active && val.reward.type == ProtoLoginSeriesReward_Reward.Type.ITEM) {
					res.Add(val);
				}
			}
			return res.ToArray();
		}
	}
	
	// commands
	public void CloseButtonTapped() {
		// The stat fires only when a collectable final reward is being left behind.
		if (series.CanGetReward() && !series.collectedFinalReward) {
			// theres a special monetizing flow. add this one in case we want to see if we need it
			StatManager.Instance.TrackCount("hud_clicks", "hud", series.data.id, "cleanup", series.data.rewardId, 1);
		}
		SVUIManager.Instance.CloseDialog (this.gameObject, false);
	}
}
