using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class EventV2_HUDViewModel<ContextType> : ViewModelBase, IArtScheduleCallbacks
	where ContextType : EventTypeV2Context
{
	private const int MIN_REQUIRED_ARGUMENT_COUNT = 1; // The event ID

	/// <summary>
	/// Context reference
	/// </summary>
	protected ContextType _eventContext;

	//Base constructor
	protected EventV2_HUDViewModel()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent,models);
		//The only model param allowed is an event ID
		if(models.Length < MIN_REQUIRED_ARGUMENT_COUNT || !(models[0] is string))
		{
			LogError(string.Format("Expecting at least {0} argument(s): [string]", MIN_REQUIRED_ARGUMENT_COUNT));
			return;
		}

		string eventId = models[0] as string;

		// Context
		_eventContext = EventV2Manager.GetEventContextStatic(eventId) as ContextType;
		if(_eventContext == null)
		{
			LogError("Cannot get event context");
			return;
		}
	}
	
	/// <summary>
	/// Initialize this ViewModel and subscribe to events
	/// </summary>
	public virtual void Start()
	{
		SubscribeToEvents();
	}

	public override void SubscribeToEvents()
	{
		//Boost, active event, and next event boosts all affect the view, so re-compute the visible boost if one of these updates
		BoostManager.OnBoostActivated += OnBoostActivated;
		BoostManager.OnBoostExpired += OnBoostExpired;
		
		//Watch for state updates
		EventV2Manager.OnEventTransition += OnEventTransition;

		//Hide the hat if the neighbor bar is open
		NeighborBar.OnNeighborBarClosed += HandleOnNeighborBarClosed;
		NeighborBar.OnNeighborBarOpened += HandleOnNeighborBarOpened;

		// Update time remaining
		SVGameNotifications.UITimerUpdate += OnUITimerUpdated;
	}
	
	public override void UnsubscribeFromEvents()
	{
		BoostManager.OnBoostActivated -= OnBoostActivated;
		BoostManager.OnBoostExpired -= OnBoostExpired;

		EventV2Manager.OnEventTransition -= OnEventTransition;

		NeighborBar.OnNeighborBarClosed -= HandleOnNeighborBarClosed;
		NeighborBar.OnNeighborBarOpened -= HandleOnNeighborBarOpened;

		// Update time remaining
		SVGameNotifications.UITimerUpdate -= OnUITimerUpdated;
	}
	
	protected override void OnDestroy(){
		base.OnDestroy();
		UnsubscribeFromEvents();
	}

	protected virtual void OnUITimerUpdated()
	{
		NotifyPropertyChanged("getSecondsLeft");
		NotifyPropertyChanged("zeroSecondsLeft");
		NotifyPropertyChanged("getBoostLeftSeconds");
	}
	
	/// <summary>
	/// Called when layout is activated for the model
	/// </summary>
	public virtual void ArtScheduleActivate(ArtSchedule artSchedule, params object[] parameters)
	{
		Initialize(null, parameters);
	}

	/// <summary>
	/// Called when the layout is cleaned.
	/// Useful for resetting state between screens if this instance is a singleton.
	/// </summary>
	public virtual void ArtScheduleCleanup()
	{
	}

	/// <summary>
	/// Call if the neighbor bar is closing
	/// </summary>
	public virtual void HandleOnNeighborBarClosed(NeighborBar bar)
	{
		// The whole view object is hidden while the neighbor bar is open and shown again when it
		// closes.
		gameObject.SetActive(true);
		NotifyPropertyChanged("toggleForNeighborBar");
	}

	/// <summary>
	/// Code for what to do when the neigbor bar opens
	/// </summary>
	public virtual void HandleOnNeighborBarOpened(NeighborBar bar)
	{
		gameObject.SetActive(false);
		NotifyPropertyChanged("toggleForNeighborBar");
	}

	/// <summary>
	/// Update the started state when this event changes state
	/// </summary>
	protected virtual void OnEventTransition(IEventTypeV2Context context, EventV2StateBase newState)
	{
		// Reference comparison, so only transitions of this view's own context refresh it.
		if(context == _eventContext)
		{
			NotifyPropertyChanged("isEventStartedForMe");
		}
	}

	private void OnBoostActivated(Boost boost)
	{
		NotifyPropertyChanged("isBoostActive");
		NotifyPropertyChanged("getBoostLeftSeconds");
		NotifyPropertyChanged("getActiveBoostId");
		NotifyPropertyChanged("getActiveBoostPercent");
		NotifyPropertyChanged("getActiveBoostIcon");
		NotifyPropertyChanged("getActiveBoostIdByCurrentEvent");
	}

	/// <summary>
	/// Only isBoostActive is refreshed on expiry; the countdown updates on the next timer tick.
	/// </summary>
	private void OnBoostExpired(Boost boost)
	{
		NotifyPropertyChanged("isBoostActive");
	}

	/// <summary>
	/// Returns the number of seconds until this event ends (will be automatically ended)
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public virtual long getSecondsLeft
	{
		get
		{
			if(_eventContext != null)
			{
				return _eventContext.EndTimestamp - SVTime.CurrentUnix();
			}

			return 0;
		}
	}
	
	/// <summary>
	/// Returns if there are no seconds left in the event
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public bool zeroSecondsLeft{
		get{
			// The result goes negative after the end time passes, so this is true only during the
			// exact second the end is reached.
			return getSecondsLeft == 0;
		}
	}
	
	//General properties shared across all events
	/// <summary>
	/// Returns the event Context
	/// </summary>
	public IEventTypeV2Context getEventContext{
		get{
			return _eventContext;
		}
	}

	/// <summary>
	/// Is the event started for the user in the current state manager? Only returns true if the local player started the event
	/// </summary>
	public bool isEventStartedForMe
	{
		get
		{
			if(_eventContext == null)
			{
				return false;
			}

			EventV2StateBase state = EventV2Manager.GetEventStateStatic(_eventContext.ID);
			if(state == null)
			{
				return false;
			}

			return state.IsActiveForMeState;
		}
	}

	/// <summary>
	/// Returns true if the neighbor bar is open
	/// </summary>
	[Observe(ObserveFrequency.Frame)]
	public bool toggleForNeighborBar
	{
		get
		{
			return NeighborBar.IsOpen() ? true : false;
		}
	}
	
	/// <summary>
	/// Returns the event's id
	/// </summary>
	public string getEventId {
		get {
			if(_eventContext == null) {
				LogError("Context is null");
				return string.Empty;
			}

			if(_eventContext.ProtoEventV2 == null) {
				LogError("Context does not have proto data");
				return string.Empty;
			}

			return _eventContext.ProtoEventV2.id;
		}
	}
	
	/// <summary>
	/// Returns true if any boost for this event is active
	/// </summary>
	public bool isBoostActive
	{
		get
		{
			// Groups are looked up by the proto id, so a missing context means an empty-string
			// group lookup.
			List<Boost> boosts = BoostManager.GetActiveBoostsByGroupId(getEventId);
			return boosts.Count > 0 ? true : false;
		}
	}

	/// <summary>
	/// Returns the event's boost amount left
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public int getBoostLeftSeconds{
		get{
			List<Boost> boosts = BoostManager.GetActiveBoostsByGroupId(getEventId);

			// Starting from now means no boosts or only expired ones give zero seconds left;
			// otherwise the latest boost end wins.
			long endTime = SVTime.CurrentUnix();
			foreach(Boost boost in boosts) {
				if(endTime < boost.endTime) {
					endTime = boost.endTime;
				}
			}

			long secondsLeft = (long)SVTime.SecondsUntil(endTime);
			// The long result is narrowed to int for binding.
			return (int)secondsLeft;
		}
	}

	/// <summary>
	/// Returns the currently active boost id
	/// </summary>
	public string getActiveBoostId{
		get{
			int boostAmount = 0;
			Boost boost = getActiveBoost(out boostAmount);
			if(boost == null){
				return string.Empty;
			}
			return boost.id;
		}
	}

	/// <summary>
	/// Returns the currently active boost among active boost in current event
	/// </summary>
	public string getActiveBoostIdByCurrentEvent {
		get {
			int boostAmount = 0;
			Boost boost = getActiveBoost(out boostAmount, false);
			if(boost == null){
				return string.Empty;
			}
			return boost.id;
		}
	}

	/// <summary>
	/// Returns the currently active boost icon
	/// </summary>
	public string getActiveBoostIcon {
		get {
			int boostAmount = 0;
			Boost boost = getActiveBoost(out boostAmount, false);
			if(boost == null || boost.Data == null){
				return string.Empty;
			}
			return boost.Data.icon;
		}
	}
	
	/// <summary>
	/// Return the currently active boost percent (maybe convert to percent if necessary)
	/// </summary>
	public int getActiveBoostPercent{
		get{
			int boostAmount = 0;
			getActiveBoost(out boostAmount);
			return boostAmount;
		}
	}

	/// <summary>
	/// Returns the active Boost and its amount for this event based on the filters
	/// </summary>
	/// <returns>The found <see cref="Boost"/> or null.</returns>
	protected Boost getActiveBoost(out int amount, bool onlyEventPointsBoost = true, bool convertBoostAmountToPercent = false){ 
		List<Boost> boosts = BoostManager.GetActiveBoostsByGroupId(getEventId);

		Boost activeBoost = null;
		amount = 0;

		foreach(Boost boost in boosts){
			if(boost.Data == null || boost.Data.mods == null){
				continue;
			}
			
			if(onlyEventPointsBoost){
				//We only want to check for event points boosts right now
				foreach(ProtoBoostModifier mod in boost.Data.mods){
					if(mod.type == BoostModifierType.EventPoints && mod.amount > amount){
						activeBoost = boost;
						amount = mod.amount;
					}
				}
			}else{
				//We want to check for pretty much anything
				activeBoost = boost;
				if(convertBoostAmountToPercent){
					//Convert any boosts to a percent
					foreach(ProtoBoostModifier mod in boost.Data.mods){
						// This compares the raw amount against the amount already converted to a
						// percent.
						if(mod.amount > amount){
							// Amounts are treated as multipliers, e.g. a modifier of 2 gives 100
							// percent.
							amount = ((mod.amount - 1) * 100);
						}
					}
				}
			}
		}

		return activeBoost;
	}
	
	/// <summary>
	/// Returns the name of the prefab to use for the GEM Dialog
	/// </summary>
	public string getGEMDialogName{
		get{
			if(_eventContext == null)
				return null;
			return _eventContext.ProtoEventV2.GemDialog;
		}
	}
	
}
