/*
 * View model for the paid-frenzy login series dialog, which can also be hosted as a MOTD card. It
 * initializes from the active paid series. A purchased date whose boost is still running counts as
 * the active date ahead of the date in its time range. It closes through its own SVDialog, or
 * through MotdMainDialog when hosted as a card.
 */
using System;

public class LoginSeriesReward_Series_PaidFrenzy_ViewModel : LoginSeriesReward_Series_ViewModel, IMotdData
{
	public ProtoMotd MotdData { get; set; }

	public MotdMainDialog MotdMainDialog { get; set; }

	public override void Start()
	{
		// base.Start repeats the IsInitialized check, so initializing here first decides that the
		// paid series, not the one base.Start would fetch, is passed in.
		if (!this.IsInitialized)
		{
			this.Initialize(null, new object[]
			{
				LoginSeriesRewardManager.Instance.GetActivePaidSeries()
			});
		}
		base.Start();
	}

	public override ProtoLoginSeriesReward_Date ActiveDate
	{
		get
		{
			ProtoLoginSeriesReward_Date result = null;
			try
			{
				// A purchased date with an active boost overrides the time-range date from the
				// base class. Any exception during the scan leaves the result null.
				foreach (ProtoLoginSeriesReward_Date protoLoginSeriesReward_Date in base.Dates)
				{
					if (this.series.dateIdsRewarded.ContainsKey(protoLoginSeriesReward_Date.id))
					{
						ProtoLoginSeriesReward_Reward reward = protoLoginSeriesReward_Date.reward;
						if (reward != null)
						{
							if (reward.type == ProtoLoginSeriesReward_Reward.Type.BOOST)
							{
								Boost activeBoostById = BoostManager.GetActiveBoostById(reward.rewardId);
								if (activeBoostById != null && activeBoostById.GetRemainingDuration() > 0L)
								{
									return protoLoginSeriesReward_Date;
								}
							}
						}
					}
				}
				result = base.ActiveDate;
			}
			catch (Exception)
			{
			}
			return result;
		}
	}

	public override ProtoLoginSeriesReward_Reward ActiveReward
	{
		get
		{
			ProtoLoginSeriesReward_Date activeDate = this.ActiveDate;
			if (activeDate != null)
			{
				// A purchased boost date returns its own reward. Otherwise the reward is matched
				// by rewardId in the manager's rewardSeries, and the result is null if no id
				// matches.
				if (this.series.dateIdsRewarded.ContainsKey(activeDate.id))
				{
					ProtoLoginSeriesReward_Reward reward = activeDate.reward;
					if (reward != null)
					{
						if (reward.type == ProtoLoginSeriesReward_Reward.Type.BOOST)
						{
							if (BoostManager.GetActiveBoostById(reward.rewardId) != null)
							{
								return reward;
							}
						}
					}
				}
				string rewardId = activeDate.rewardId;
				foreach (ProtoLoginSeriesReward_Reward protoLoginSeriesReward_Reward in LoginSeriesRewardManager.Instance.rewardSeries)
				{
					if (protoLoginSeriesReward_Reward.id == rewardId)
					{
						return protoLoginSeriesReward_Reward;
					}
				}
			}
			return null;
		}
	}

	public bool IsRewardPurchased
	{
		get
		{
			ProtoLoginSeriesReward_Date activeDate = this.ActiveDate;
			return activeDate != null && this.series.dateIdsRewarded.ContainsKey(activeDate.id);
		}
	}

	public void OnCloseClicked()
	{
		SVDialog component = base.GetComponent<SVDialog>();
		// Without an SVDialog the view is a MOTD card and is dismissed through MotdMainDialog. If
		// that is also missing, it only logs.
		if (component == null)
		{
			if (this.MotdMainDialog == null)
			{
				SVDebugLog.SplunkLog("EventBoardEventViewModel.OnCloseClick dialog=null && MotdMainDialog=null", string.Empty, string.Empty, false);
				return;
			}
			this.MotdMainDialog.DismissCardNow(this);
		}
		else
		{
			component.CloseDialog(false, false);
		}
	}
}
