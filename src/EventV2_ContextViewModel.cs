using UnityEngine;
using System;


/// <summary>
/// View model for all events.
/// This class should only contain things that relate to the global event context, and not a specific
/// event model.  If you have data that is restricted to a specific event model, please put it into the specific event ViewModel.
/// This is useful for context-centric things such as Event GEM Dialogs.
/// </summary>
public class EventV2_ContextViewModel : ViewModelBase {
	

	protected IEventTypeV2Context _eventContext;
	protected string _eventID = string.Empty;

	public EventV2_ContextViewModel(){}
	
	/// <summary>
	/// models[0] is read without a length check, so an empty model list throws here.
	/// </summary>
	public override void Initialize(ViewModelBase parent, params object[] models){
		base.Initialize(parent,models);
		//Models can either be an eventID or an event context
		if(models[0] is string){
			_eventID = (string)models[0];
		}else if(models[0] is IEventTypeV2Context){
			_eventContext = models[0] as IEventTypeV2Context;
		}		
	}
	
	public void Start(){
		SubscribeToEvents();
	}
	
	public override void SubscribeToEvents(){
		
	}
	
	public override void UnsubscribeFromEvents(){
		
	}
	
	protected override void OnDestroy(){
		base.OnDestroy();
		UnsubscribeFromEvents();
	}

	//Common properties relating to base events

	
	/// <summary>
	/// Returns the Event Context's eventID
	/// </summary>
	public string getEventID{
		get{
			if(_eventContext != null){
				return _eventContext.ID;
			}
			return _eventID;
		}
	}

	/// <summary>
	/// Returns the IEventTypeV2Context of the current event (or a descendent context)
	/// </summary>
	public IEventTypeV2Context getEventContext{
		get{
			return _eventContext;
		}
	}
	
	/// <summary>
	/// Returns the name of the prefab to use for the Bonus Quest Progress Panel
	/// </summary>
	public string getBonusQuestPanelPrefabName{
		// These prefab name getters return an empty string, never null, when the context or its
		// proto is missing.
		get{
			//If we don't have context, return empty path
			if(_eventContext == null)
				return string.Empty;
			//Get the proto data, return path
			ProtoEventV2 proto = _eventContext.ProtoEventV2;
			if(proto != null)
				return proto.BonusQuestProgressPanel;
			//If no proto data, return empty path
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Returns the name of the prefab to use for the Bonus Quest Reward Dialog
	/// </summary>
	public string getBonusQuestRewardDialogName{
		get{
			if(_eventContext == null)
				return string.Empty;
			ProtoEventV2 proto = _eventContext.ProtoEventV2;
			if(proto != null)
				return proto.BonusRewardDialog;
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Returns the name of the prefab to use for the Event Cleanup Dialog
	/// </summary>
	public string getCleanUpDialogName{
		get{
			if(_eventContext == null)
				return string.Empty;
			ProtoEventV2 proto = _eventContext.ProtoEventV2;
			if(proto != null)
				return proto.CleanupDialog;
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Returns the name of the prefab to use for the Event Rewards Dialog
	/// </summary>
	public string getRewardDialogName{
		get{
			if(_eventContext == null)
				return string.Empty;
			ProtoEventV2 proto = _eventContext.ProtoEventV2;
			if(proto != null)
				return proto.RewardDialog;
			return string.Empty;
		}
	}
}
