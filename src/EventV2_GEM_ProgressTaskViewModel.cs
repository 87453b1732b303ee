using UnityEngine;

/// <summary>
/// View model for an  Event GEM Dialog. Handles quest progress for an event's bonus quest progress panel. Contains dynamic state logic
/// </summary>
public class EventV2_GEM_ProgressTaskViewModel : ViewModelBase {
	
	private ProtoQuestTask _taskModel;
	
	public EventV2_GEM_ProgressTaskViewModel(){
	
	}
	
	//Grab the ProtoQuestTask passed in
	public override void Initialize(ViewModelBase parent, params object[] models){
		// Any first model that is not a ProtoQuestTask leaves the task null, and the getters
		// return Locked, -1 or empty values.
		base.Initialize(parent, models);
		if(models.Length == 0 || !(models[0] is ProtoQuestTask)){
			return;
		}
		// Model Validated
		_taskModel = models[0] as ProtoQuestTask;
	}
	
	public void Start(){
		SubscribeToEvents();
	}

	/// <summary>
	/// Subscribe to events where common event data is handled
	/// </summary>
	public override void SubscribeToEvents(){
		//Track Quest Event updates
		SVEngineNotifications.QuestEvent += OnQuestEvent;
	}
	
	/// <summary>
	/// Unsubscribe to events where event data is handled
	/// </summary>
	public override void UnsubscribeFromEvents(){
		SVEngineNotifications.QuestEvent -= OnQuestEvent;
	}
	
	protected override void OnDestroy(){
		base.OnDestroy();
		UnsubscribeFromEvents();
	}
	
	/// <summary>
	/// Called for quest events
	/// </summary>
	private void OnQuestEvent(string questId, SVQuestEventType questEventType){
		//Update progress state and change the toggle to indicate completion
		if(_taskModel != null && _taskModel.quest == questId){
			NotifyPropertyChanged("getTaskState");
			NotifyPropertyChanged("getTaskProgress");
			NotifyPropertyChanged("getTaskProgressAsString");
		}
	}
	
	/// <summary>
	/// Returns the state of the progress task
	/// </summary>
	public TaskState getTaskState{
		get {
			if(_taskModel == null){
				return TaskState.Locked;
			}
			if(SVQuestManager.Instance.CheckTask(_taskModel)){
				return TaskState.Complete;
			}else{
				return TaskState.InProgress;
			}
		}
	}

	/// <summary>
	/// Returns the icon prefab for this task
	/// </summary>
	public string getTaskIcon{
		get{
			if(_taskModel != null){
				return _taskModel.icon;
			}
			return null;
		}
	}
	
	/// <summary>
	/// Returns the amount you require to complete this task
	/// </summary>
	public int getTaskRequirement{
		get{
			if(_taskModel != null){
				return _taskModel.amount;
			}
			return -1;
		}
	}
	
	/// <summary>
	/// Returns the current amount of progress you have completed for this task
	/// </summary>
	public int getTaskProgress{
		get{
			if(_taskModel != null){
				return _taskModel.runtimeProgress;
			}
			return -1;
		}
	}
	
	/// <summary>
	/// Returns the current progress and progress requirement of this task as a formatted string
	/// Example: 3/5 will be returned as 3/5
	/// </summary>
	public string getTaskProgressAsString{
		get{
			if(_taskModel != null){
				// A completed quest shows the requirement on both sides, e.g. 5/5, even if the
				// stored progress differs.
				if(SVQuestManager.Instance.GetState(_taskModel.quest) == ProtoQuestState.Complete){
					return getTaskRequirement.ToString()+"/"+getTaskRequirement.ToString();
				}
				return getTaskProgress.ToString()+"/"+getTaskRequirement;
			}
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Returns the title for this task
	/// </summary>
	public string getTaskHint{
		get{
			if(_taskModel != null){
				//The two param model id is of the data type, and the param is the data's ID
				ProtoData data = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(_taskModel.param);
				if(data != null){
					return data.GetItemDescription();
				}
			}
			return string.Empty;
		}
	}
}
