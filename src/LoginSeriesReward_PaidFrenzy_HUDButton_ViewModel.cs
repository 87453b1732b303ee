/// <summary>
/// Drives the HUD button for the paid login series. The icon shows only while paid frenzy is
/// enabled and a paid series is active. The shown reward and countdown come from the Reward
/// property, which prefers a purchased boost that is still running over the reward of the date
/// currently in its time range. Both rewardIcon and TimeLeft read Reward, so each polling tick
/// makes the same choice again. A click logs a stat and opens the MOTD dialog named by
/// PaidSeriesMOTDName.
/// </summary>
public class LoginSeriesReward_PaidFrenzy_HUDButton_ViewModel : LoginSeriesReward_HUDButton_ViewModel
{
	/// <summary>
	/// Id that is looked up as a ProtoMotd when the button is clicked.
	/// </summary>
	public string PaidSeriesMOTDName;

	[Observe(ObserveFrequency.Second)]
	public override bool ShouldShowIcon
	{
		get
		{
			bool flag = LoginSeriesRewardManager.Instance.IsPaidFrenzyEnabled() && LoginSeriesRewardManager.Instance.GetActivePaidSeries() != null;
			return flag;
		}
	}

	public ProtoLoginSeriesReward_Reward Reward
	{
		get
		{
			LoginSeriesReward_Series activePaidSeries = LoginSeriesRewardManager.Instance.GetActivePaidSeries();
			if (activePaidSeries == null)
			{
				return null;
			}
			// First pass: a date already in dateIdsRewarded whose boost is still active with time
			// left wins, even if that date's window has passed.
			foreach (ProtoLoginSeriesReward_Date date in activePaidSeries.data.Dates)
			{
				if (activePaidSeries.dateIdsRewarded.ContainsKey(date.id))
				{
					ProtoLoginSeriesReward_Reward reward = date.reward;
					if (reward != null)
					{
						if (reward.type == ProtoLoginSeriesReward_Reward.Type.BOOST)
						{
							Boost activeBoostById = BoostManager.GetActiveBoostById(reward.rewardId);
							if (activeBoostById != null && activeBoostById.GetRemainingDuration() > 0L)
							{
								return reward;
							}
						}
					}
				}
			}
			// Second pass: otherwise take the first date whose time range contains now. If there
			// is none, the result is null and rewardIcon returns null too.
			ProtoLoginSeriesReward_Date protoLoginSeriesReward_Date = null;
			foreach (ProtoLoginSeriesReward_Date date2 in activePaidSeries.data.Dates)
			{
				if (date2.IsInTimeRange())
				{
					protoLoginSeriesReward_Date = date2;
					break;
				}
			}
			if (protoLoginSeriesReward_Date != null)
			{
				return protoLoginSeriesReward_Date.reward;
			}
			return null;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public string rewardIcon
	{
		get
		{
			ProtoLoginSeriesReward_Reward reward = this.Reward;
			if (reward == null)
			{
				return null;
			}
			// Boost and item rewards take their icon from different proto tables, and any other
			// reward type shows no icon.
			switch (reward.type)
			{
			case ProtoLoginSeriesReward_Reward.Type.BOOST:
			{
				ProtoBoost dataByTypeAndId = SVProtoDatabase.GetDataByTypeAndId<ProtoBoost>(reward.rewardId);
				return dataByTypeAndId.icon;
			}
			case ProtoLoginSeriesReward_Reward.Type.ITEM:
			{
				IProtoItem dataByTypeAndId2 = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(reward.rewardId);
				return dataByTypeAndId2.icon;
			}
			default:
				return null;
			}
		}
	}

	[Observe(ObserveFrequency.Second)]
	public override long TimeLeft
	{
		get
		{
			ProtoLoginSeriesReward_Reward reward = this.Reward;
			if (reward != null)
			{
				// While a purchased boost runs, the countdown is its remaining duration; otherwise
				// the base class's time is used.
				if (reward.type == ProtoLoginSeriesReward_Reward.Type.BOOST)
				{
					Boost activeBoostById = BoostManager.GetActiveBoostById(reward.rewardId);
					if (activeBoostById != null && activeBoostById.GetRemainingDuration() > 0L)
					{
						return activeBoostById.GetRemainingDuration();
					}
				}
			}
			return base.TimeLeft;
		}
	}

	public virtual void OnPaidFrenzyClickForBinding()
	{
		// Logs and returns without opening anything when no paid series is active.
		LoginSeriesReward_Series activeSeriesOfType = LoginSeriesRewardManager.Instance.GetActiveSeriesOfType(LoginSeriesRewardType.Paid);
		if (activeSeriesOfType == null)
		{
			SVDebugLog.SplunkLogError("LoginSeriesReward_PaidSeries_HudButton_ViewModel.OnClickForBinding activeSeries=null", string.Empty, string.Empty);
			return;
		}
		StatManager.Instance.TrackCount("hud_clicks", "hud", activeSeriesOfType.data.id, "view", 1);
		ProtoMotd dataByTypeAndId = SVProtoDatabase.GetDataByTypeAndId<ProtoMotd>(this.PaidSeriesMOTDName);
		MotdMainDialog.OpenCustomMotd(dataByTypeAndId, false, false, false);
	}
}
