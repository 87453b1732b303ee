/// <summary>
/// View model of the button that shows the returning-player message (MOTD_RUX) again: shown while
/// the daily drip runs, with the seconds until its next reward. Its bindable members are resolved
/// by name through ViewModelCacheManager.
/// </summary>
public class RUXMOTDRepopButton : ViewModelBase
{
	public const string MotdId = "MOTD_RUX";

	public void Start()
	{
		Initialize(null, null);
	}

	[Observe(ObserveFrequency.Second)]
	public bool isVisible
	{
		get { return RUXManager.IsInitialized && RUXManager.Instance.ShouldShowDailyDrip(); }
	}

	[Observe(ObserveFrequency.Second)]
	public int getTimeUntilNextDrip
	{
		get { return RUXManager.Instance != null ? System.Math.Max(0, RUXManager.Instance.TimeUntilNextDailyDrip) : 0; }
	}

	public void OnClick()
	{
		if (isVisible)
		{
			MotdMainDialog.OpenCustomMotd(SVProtoDatabase.GetDataByTypeAndId<ProtoMotd>(MotdId));
		}
	}
}
