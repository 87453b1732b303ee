/*
 * Base view model for a login series dialog. It holds the LoginSeriesReward_Series passed at
 * initialization and exposes its dates, text keys and reward state to bindings. The active date is
 * the first date whose time range contains now. The active reward is found by matching that date's
 * rewardId in the manager's rewardSeries. Initialize also hooks the dialog close and network
 * events: going offline closes the dialog, and closing on the final date with an unclaimed reward
 * opens the cleanup dialog.
 */
using System;
using System.Collections.Generic;

public class LoginSeriesReward_Series_ViewModel : ViewModelBase
{
	public LoginSeriesReward_Series series;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// models[0] must be a LoginSeriesReward_Series. Otherwise this logs and returns, leaving
		// series unset and the close and network hooks unregistered.
		if (models.Length <= 0 || !(models[0] is LoginSeriesReward_Series))
		{
			SVDebugLog.SplunkLogError("LoginSeriesReward_Series_ViewModel.Initialize wrong inputs", string.Empty, string.Empty);
			return;
		}
		this.series = (models[0] as LoginSeriesReward_Series);
		SVDialog component = base.GetComponent<SVDialog>();
		if (component == null)
		{
			SVDebugLog.SplunkLogError("LoginSeriesReward_Series_ViewModel.Initialize name=" + base.name + " no SVDialog component!", string.Empty, string.Empty);
		}
		else
		{
			// OnClose is chained onto the dialog's existing close delegate rather than replacing
			// it.
			component.CloseDelegate = (Action)Delegate.Combine(component.CloseDelegate, new Action(this.OnClose));
		}
		// Paired with the unsubscribe in OnDestroy, so the static event stops calling this view
		// model once it is destroyed.
		NetStatus.ConnectionEvent += this.OnNetConnection;
	}

	public void OnDestroy()
	{
		NetStatus.ConnectionEvent -= this.OnNetConnection;
	}

	[Unbindable]
	public virtual void Start()
	{
		if (!this.IsInitialized)
		{
			this.Initialize(null, new object[]
			{
				LoginSeriesRewardManager.Instance.GetActiveSeries()
			});
		}
	}

	public List<ProtoLoginSeriesReward_Date> Dates
	{
		get
		{
			return this.series.data.Dates;
		}
	}

	public int ActiveDateIndex
	{
		get
		{
			// Returns the index of the first date in its time range, or -1 if none is. For
			// example, with dates [past, current, future] it returns 1.
			for (int i = 0; i < this.series.data.Dates.Count; i++)
			{
				if (this.series.data.Dates[i].IsInTimeRange())
				{
					return i;
				}
			}
			return -1;
		}
	}

	public virtual ProtoLoginSeriesReward_Date ActiveDate
	{
		get
		{
			// Exceptions during lookup are swallowed and yield null, which IsSeriesActive reports
			// as an inactive series.
			try
			{
				int activeDateIndex = this.ActiveDateIndex;
				if (activeDateIndex >= 0)
				{
					ProtoLoginSeriesReward_Date result = this.Dates[this.ActiveDateIndex];
					return result;
				}
			}
			catch (Exception)
			{
			}
			return null;
		}
	}

	public virtual ProtoLoginSeriesReward_Reward ActiveReward
	{
		get
		{
			ProtoLoginSeriesReward_Date activeDate = this.ActiveDate;
			if (activeDate != null)
			{
				string rewardId = activeDate.rewardId;
				List<ProtoLoginSeriesReward_Reward> rewardSeries = LoginSeriesRewardManager.Instance.rewardSeries;
				foreach (ProtoLoginSeriesReward_Reward protoLoginSeriesReward_Reward in rewardSeries)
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

	[Observe(ObserveFrequency.Second)]
	public virtual bool IsSeriesActive
	{
		get
		{
			return this.ActiveDate != null;
		}
	}

	public string TitleKey
	{
		get
		{
			return this.series.data.titleKey;
		}
	}

	public string RewardPossibleDescriptionKey
	{
		get
		{
			return this.series.data.rewardPossibleDescriptionKey;
		}
	}

	public string RewardImpossibleDescriptionKey
	{
		get
		{
			return this.series.data.rewardImpossibleDescriptionKey;
		}
	}

	public string RewardImpossibleLastDateDescriptionKey
	{
		get
		{
			return this.series.data.rewardImpossibleLastDateDescriptionKey;
		}
	}

	public bool canGetReward
	{
		get
		{
			return this.series.CanGetReward();
		}
	}

	public bool isLastDate
	{
		get
		{
			// True only while the series' last date is in its time range.
			ProtoLoginSeriesReward_Date protoLoginSeriesReward_Date = this.series.data.Dates[this.series.data.Dates.Count - 1];
			return protoLoginSeriesReward_Date.IsInTimeRange();
		}
	}

	public string rewardIcon
	{
		get
		{
			IProtoItem rewardItem = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(this.series.data.rewardId);
			return rewardItem.icon;
		}
	}

	public bool hasCollectedReward
	{
		get
		{
			return this.series.collectedFinalReward;
		}
	}

	private void OnNetConnection(bool online)
	{
		// The online flag is ignored; a fresh connectivity check decides whether to close the
		// dialog.
		if (!SocialManager.FastConnectivityCheck())
		{
			SVDialog component = base.GetComponent<SVDialog>();
			if (component == null)
			{
				SVDebugLog.SplunkLogError("LoginSeriesReward_Series_ViewModel.OnNetConnection name=" + base.name + " no SVDialog component!", string.Empty, string.Empty);
				return;
			}
			component.CloseDialog(false, false);
		}
	}

	public void OnClose()
	{
		// The cleanup dialog gets this view model as its parent and the same series as its model.
		if (this.isLastDate && this.series.HasUnclaimedReward())
		{
			LoginSeriesReward_Cleanup_ViewModel loginSeriesReward_Cleanup_ViewModel = SVUIManager.Instance.OpenCustomDialog<LoginSeriesReward_Cleanup_ViewModel>();
			if (loginSeriesReward_Cleanup_ViewModel == null)
			{
				SVDebugLog.SplunkLogError("LoginSeriesReward_Series_ViewModel.OnClose LoginSeriesReward_Cleanup_ViewModel dialog not found!", string.Empty, string.Empty);
				return;
			}
			loginSeriesReward_Cleanup_ViewModel.Initialize(this, new object[]
			{
				this.series
			});
		}
	}
}
