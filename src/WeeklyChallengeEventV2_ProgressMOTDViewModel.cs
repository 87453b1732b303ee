/*
 * Message-of-the-day progress panel for the weekly challenge: it shows the attained tier, points,
 * a cached progress slider value and the time left. Initialize caches the context, tier count and
 * slider value. Start and Destroy add and remove the resource and reset handlers as a pair, and
 * the handlers re-notify bindings. Closing or opening the main dialog first starts the manual
 * cooldown for this message.
 */
using UnityEngine;

public class WeeklyChallengeEventV2_ProgressMOTDViewModel : EventV2_MOTDViewModel<WeeklyChallengeEventV2Manager.EventContext>
{
	private WeeklyChallengeEventV2Manager.EventContext _weeklyEventContext;
	private float _sliderValue;
	private int _tierSize;

	public WeeklyChallengeEventV2_ProgressMOTDViewModel()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		_weeklyEventContext = _eventContext;
		// The attained tier index plus one, so -1 (no tier) gives 0 and bronze (index 0) gives 1.
		_tierSize = _weeklyEventContext.getTierAttained() + 1;
		updateProgressSlider();
	}

	public void Start()
	{
		SVEngineNotifications.ResourceChanged += OnResourceChanged;
		WeeklyChallengeEventV2Manager.OnResetState += onResetState;
	}

	public void Destroy()
	{
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		WeeklyChallengeEventV2Manager.OnResetState -= onResetState;
	}

	/// <summary>
	/// A reset zeroes the tier count and re-notifies bindings; the cached slider value is not
	/// recomputed here.
	/// </summary>
	public void onResetState(IEventTypeV2Context context)
	{
		_tierSize = 0;
		NotifyPropertyChanged("getTierAttained");
		NotifyPropertyChanged("getPointsSlider");
		NotifyPropertyChanged("getPointsSlider");
		NotifyPropertyChanged("getCurrentEventPoints");
	}

	public void updateProgressSlider()
	{
		_sliderValue = _weeklyEventContext.getTierNormalizedProgress();
	}

	/// <summary>
	/// Only changes to the event's points item refresh the cached slider value.
	/// </summary>
	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (_weeklyEventContext != null && _weeklyEventContext.ProtoWeeklyChallengeEvent != null && itemName.Equals(_weeklyEventContext.ProtoWeeklyChallengeEvent.eventPointsItemId)) {
			updateProgressSlider();

			NotifyPropertyChanged("getPointsSlider");//Get the tween. For first win works since GEM is closed and no progress was made.
			NotifyPropertyChanged("getCurrentEventPoints"); //update for back to back games while GEM is open.
		}
	}

	public string getStateName
	{
		get
		{
			if (_weeklyEventContext == null)
				return string.Empty;

			return EventV2Manager.GetEventStateNameStatic(_weeklyEventContext.ProtoWeeklyChallengeEvent.id);
		}
	}

	public int getTierAttained
	{
		get
		{
			return _tierSize;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public long getChallengeTimeLeft
	{
		get
		{
			// The clock never runs backwards: the latest time seen is stored on the context and
			// used whenever the current time is earlier. For example, with a last time of 1000, a
			// current time of 990 and an end of 1600, it returns 600; an end of 0 or less returns
			// 0.
			long now = SVTime.CurrentUnix();
			if (now > _weeklyEventContext.ChallengeLastTimestamp)
				_weeklyEventContext.ChallengeLastTimestamp = now;
			else
				now = _weeklyEventContext.ChallengeLastTimestamp;

			if (_weeklyEventContext.ChallengeEndTimestamp <= 0)
				return 0;
			else
				return _weeklyEventContext.ChallengeEndTimestamp - now;
		}
	}

	public int getCurrentEventPoints
	{
		get
		{
			return InventoryHelper.Currency.GetCount(_weeklyEventContext.ProtoWeeklyChallengeEvent.eventPointsItemId);
		}
	}

	public float getPointsSlider
	{
		get 
		{
			return _sliderValue;
		}
	}

	public int[] getTierPoints
	{
		get
		{
			if (_weeklyEventContext == null) {
				return null;
			}

			var thresholds = _weeklyEventContext.GetRewardThresholdFromSaveData;
			return thresholds;
		}
	}

	/// <summary>
	/// Starts this message's manual cooldown before closing.
	/// </summary>
	public override void OnCloseClick()
	{
		MotdManager pMgr = MotdManager.Instance;
		if(pMgr != null)
		{
			pMgr.BeginManualCooldown(MotdData);
		}
		
		Close();
	}

	public void openGEMDialog()
	{
		MotdManager pMgr = MotdManager.Instance;
		if(pMgr != null)
		{
			pMgr.BeginManualCooldown(MotdData);
		}

		Close();

		if(_weeklyEventContext == null)
		{
			return;
		}

		// The dialog's ViewModelBase gets the context as its only model, which is the one form
		// WeeklyChallengeEventV2_GEM_MainViewModel.Initialize acts on.
		var dialog = SVUIManager.Instance.OpenDialogByName(_weeklyEventContext.ProtoEventV2.GemDialog);
		if(dialog != null)
		{
			ViewModelBase viewModelBase = dialog.GetComponent<ViewModelBase>();
			if(viewModelBase != null)
			{
				viewModelBase.Initialize(null, new object[] { _weeklyEventContext });
			}
		}
	}
}
