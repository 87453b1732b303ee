using UnityEngine;


/// <summary>
/// View model for an  Event GEM Dialog. Handles quest progress for an event's bonus quest progress panel. Contains dynamic state logic
/// </summary>
public class EventV2_GEM_ProgressViewModel : ViewModelBase {

	protected IEventTypeV2Context _eventContext;
	
	public EventV2_GEM_ProgressViewModel(){
	
	}

	public virtual void Start(){
		SubscribeToEvents();
	}
	
	/// <summary>
	/// Subscribe to events where common event data is handled
	/// </summary>
	public override void SubscribeToEvents(){
		SVGameNotifications.UITimerUpdate += OnUITimerUpdate;
	}

	public override void UnsubscribeFromEvents(){
		SVGameNotifications.UITimerUpdate -= OnUITimerUpdate;
	}
	
	private void OnUITimerUpdate(){
		NotifyPropertyChanged("getSecondsLeft");
	}
	
	protected override void OnDestroy(){
		base.OnDestroy();
		UnsubscribeFromEvents();
	}
	
	public override void Initialize(ViewModelBase parent, params object[] models){
		base.Initialize(parent, models);
		//The only model param allowed is the active context
		if(models.Length != 1 || !(models[0] is IEventTypeV2Context)){
			return;
		}
		_eventContext = models[0] as IEventTypeV2Context;
	}
	
	/// <summary>
	/// Returns the local event's eventID
	/// </summary>
	public string eventName{
		get{
			// Unlike the getters in other view models, these two do not check for a null context.
			return _eventContext.ID;
		}
	}

	/// <summary>
	/// Returns the number of seconds until this event ends
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public long getSecondsLeft{
		get{
			// The result goes negative once the end time has passed.
			return _eventContext.EndTimestamp - SVTime.CurrentUnix();
		}
	}
}
