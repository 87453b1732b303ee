using System.Collections.Generic;
using System.Linq;

/// <summary>
/// View model of the returning-player message of the day (MOTD_RUX): the day's reward of the
/// daily drip, collected through RUXManager once a day for NumDailyDrips days, and when the next
/// one is due. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class RUXMOTDViewModel : ViewModelBase, IMotdData
{
	public ProtoMotd MotdData { get; set; }
	public MotdMainDialog MotdMainDialog { get; set; }

	private Dictionary<string, int> _collected = new Dictionary<string, int>();

	private static RUXManager RUX
	{
		get { return RUXManager.Instance; }
	}

	public void Start()
	{
		Initialize(null, null);
	}

	[Observe(ObserveFrequency.Second)]
	public bool canCollect
	{
		get { return RUX != null && RUX.CanCollectDailyDrip; }
	}

	public int getNumRewardsCollected
	{
		get { return RUX != null ? RUX.NumRewardsCollected : 0; }
	}

	public int getNumDailyDrips
	{
		get { return RUX != null ? RUX.NumDailyDrips : 0; }
	}

	/// <summary>The days of the drip, 1 to NumDailyDrips.</summary>
	public int[] getDays
	{
		get { return Enumerable.Range(1, getNumDailyDrips).ToArray(); }
	}

	[Observe(ObserveFrequency.Second)]
	public string getTimeUntilNextDrip
	{
		get { return RUX == null ? string.Empty : SVTime.SecondsAsFormattedString(System.Math.Max(0, RUX.TimeUntilNextDailyDrip), 2); }
	}

	/// <summary>The items of the reward collected last, one an entry.</summary>
	public string[] getCollectedRewards
	{
		get { return _collected.Keys.ToArray(); }
	}

	/// <summary>Collects today's reward into the inventory; nothing while it is not due yet.</summary>
	public void OnCollectClick()
	{
		if (!canCollect)
		{
			return;
		}
		_collected = RUX.ConfirmDailyDripRewardCollect();
		SVGameManager.RequestSaveUserBlob();
		NotifyPropertyChanged("canCollect");
		NotifyPropertyChanged("getNumRewardsCollected");
		NotifyPropertyChanged("getCollectedRewards");
	}

	public void OnCloseClick()
	{
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog != null)
		{
			dialog.CloseDialog();
		}
		else if (MotdMainDialog != null)
		{
			MotdMainDialog.DismissCardNow(this);
		}
	}
}
