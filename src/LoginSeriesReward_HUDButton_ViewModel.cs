/*
 * Drives the login-series HUD button. The icon shows only while an active regular series exists,
 * but TimeLeft reads GetActiveSeries, which is a separate lookup. A click logs a view stat and
 * opens the series dialog.
 */
using UnityEngine;

public class LoginSeriesReward_HUDButton_ViewModel : ViewModelBase {

	// ViewModelBase overrides
	[Unbindable]
	public void Start() {
		// Initializes with no parent or models, because every property reads its state from
		// LoginSeriesRewardManager.
		this.Initialize(null, null);
	}

	// Observed properties
	[Observe(ObserveFrequency.Second)]
	public virtual bool ShouldShowIcon {
		get {
			return (LoginSeriesRewardManager.Instance.GetActiveRegularSeries() != null);
		}
	}

	[Observe(ObserveFrequency.Second)]
	public virtual long TimeLeft {
		get {
			LoginSeriesReward_Series series = LoginSeriesRewardManager.Instance.GetActiveSeries();
			if (series == null) {
				// With no active series, the countdown shows zero.
				return 0;
			} else {
				return series.GetTimeLeft();
			}
		}
	}
	
	// Commands
	public virtual void OnClickForBinding() {

		var activeSeries = LoginSeriesRewardManager.Instance.GetActiveRegularSeries();
		// Without an active regular series, a click only logs an error and opens no dialog.
		if (activeSeries == null) {
			SVDebugLog.SplunkLogError("LoginSeriesReward_HudButton_ViewModel.OnClickForBinding activeSeries=null", string.Empty, string.Empty);
			return;
		}

		StatManager.Instance.TrackCount("hud_clicks", "hud", activeSeries.data.id, "view", 1);
		SVUIManager.Instance.OpenCustomDialog<LoginSeriesReward_Series_ViewModel>();
	}
}
