/// <summary>
/// View model for any parent events.
/// This view model is generic and not meant to be overridden.
/// It serves to expose common data that a building (like the EventBoard building) would want
/// to expose when invoking this building as a child event.
/// The viewmodel is initialized via it's artSchedule, or in other words, the Custom Art Layout for the parent prefab.
/// </summary>
public class EventV2BuildingViewModel : ViewModelBase, IArtScheduleCallbacks {
	
	protected string _eventID;
	protected EventTypeV2Context _eventContext;
	
	public EventV2BuildingViewModel(){
	
	}
	
	/// <summary>
	/// Any model list other than exactly one string leaves _eventID and _eventContext unset, so the
	/// properties below fall back to false or null.
	/// </summary>
	public override void Initialize(ViewModelBase parent, params object[] models){
		base.Initialize(parent, models);
		//Only 1 model can be passed in, the eventID for the parent event.
		if(models.Length != 1 || !(models[0] is string)){
			return;
		}
		//Store the eventID so we can track the state of event.
		_eventID = (string)models[0];
		//Also store the event's context so we can get state from it.
		_eventContext = EventV2Manager.GetEventContextStatic(_eventID) as EventTypeV2Context;
	}
	
	public virtual void Start(){
		SubscribeToEvents();
	}
	
	/// <summary>
	/// Every handler added here must be removed in UnsubscribeFromEvents, which OnDestroy calls, or
	/// the static events keep this destroyed object alive.
	/// </summary>
	public override void SubscribeToEvents(){
		//Monitor the state of the event.  This is the most common operation that all events would want to have.
		EventV2Manager.OnEventTransition += OnEventStateTransition;
		//Tracking the player's level can also be a common operation that all event models have, such as a min req level to participate or level restrictions.
		SVLevelManager.LevelUp += OnLevelUp;
		//On network connectivity updates, we can toggle things based on the state of the network
		NetStatus.ConnectionEvent += OnConnectionUpdated;
	}
	
	public override void UnsubscribeFromEvents(){
		EventV2Manager.OnEventTransition -= OnEventStateTransition;
		SVLevelManager.LevelUp -= OnLevelUp;
		NetStatus.ConnectionEvent -= OnConnectionUpdated;
	}
	
	protected override void OnDestroy(){
		base.OnDestroy();
		UnsubscribeFromEvents();
	}
	
	/// <summary>
	/// The online flag is ignored because isOnline reads connectivity itself.
	/// </summary>
	private void OnConnectionUpdated(bool online){
		NotifyPropertyChanged("isOnline");
	}
	
	//Whenever we level up, update the view model
	private void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel){
		NotifyPropertyChanged("isUnlockedByLevel");
		NotifyPropertyChanged("isEventEligibleForMe");
	}
	

	// Callback for an active event context entering an new event state
	private void OnEventStateTransition(IEventTypeV2Context context, EventV2StateBase newState){
		//Refresh all state-related notify properties
		NotifyPropertyChanged("getEventStateName");
		NotifyPropertyChanged("isEventActiveForMe");
		NotifyPropertyChanged("isEventActiveForAll");
		NotifyPropertyChanged("isEventEligibleForMe");
		NotifyPropertyChanged("isUnlockedByLevel");
		NotifyPropertyChanged("isTutorialComplete");
	}

	// Implements IArtScheduleCallbacks
	// Called whenever we create an object that has a LyoutComponent
	// that refers to this view model's ArtSchedule
	public void ArtScheduleActivate(ArtSchedule artSchedule, params object[] parameters){
		// An art schedule activation passes its parameters straight to Initialize, so they must be
		// the single event ID string.
		Initialize(null, parameters);
	}

	// Implements IArtScheduleCallbacks
	public void ArtScheduleCleanup(){
	}

	// Returns on the event context for the current event
	public IEventTypeV2Context getEventContext{
		get{
			return _eventContext;
		}
	}
	
	/// <summary>
	/// Is the event active for me now
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public bool isEventActiveForMe{
		get{
			// The manager may not exist yet, so these checks report false instead of throwing.
			if(EventV2Manager.Instance == null){
				return false;
			}
			return EventV2Manager.Instance.IsEventActiveForMe(_eventID);
		}
	}
	
	/// <summary>
	/// Is the event allowed to start now
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public bool isEventActiveForAll{
		get{
			if(EventV2Manager.Instance == null){
				return false;
			}
			return EventV2Manager.Instance.IsEventActiveForAll(_eventID);
		}
	}
	
	/// <summary>
	/// Is the event eligible to start now
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public bool isEventEligibleForMe{
		get{
			if(EventV2Manager.Instance == null){
				return false;
			}
			return EventV2Manager.Instance.IsEventEligibleForMe(_eventID);
		}
	}
	
	/// <summary>
	/// Returns the event's ID
	/// </summary>
	public string getEventID{
		get{
			return _eventID;
		}
	}
	
	/// <summary>
	/// Returns the name of the current event state
	/// </summary>
	public string getEventStateName{
		get{
			// Unlike the properties above and below, this one does not check for a
			// missing manager.
			return EventV2Manager.Instance.GetEventStateName(_eventID);
		}
	}
	
	/// <summary>
	/// Is allowed to participate because they're at the correct level
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public bool isUnlockedByLevel{
		get{
			if(_eventContext == null){
				return false;
			}
			return _eventContext.isUnlockedByLevel();
		}
	}
	
	/// <summary>
	/// Is the player's tutorial part of the current event complete
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public bool isTutorialComplete{
		get{
			if(EventV2Manager.Instance == null){
				return false;
			}
			return EventV2Manager.Instance.IsEventTutorialComplete(_eventID);
		}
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
	
	/// <summary>
	/// Are we connected to the server?
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public bool isOnline{
		get{
			// An active FTUE counts as online so the tutorial is not blocked by connectivity.
			return (NetStatus.IsOnline() || FTUEManager.IsFTUEActive());
		}
	}
}
