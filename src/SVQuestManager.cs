using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public sealed class SVQuestManager : MonoBehaviour, IUserBlobCallbacks2
{
	public delegate void RewardGrantHandler(ProtoQuest quest, ProtoQuestReward[] rewards);
	public const string kLogGroup = "SVQuestManagerLog";

	// Singleton
	public static SVQuestManager Instance = null;
	public static RewardGrantHandler RewardGrant = null;

	// Helper for the game to detect if any FTUE quests are active
	private static List<ProtoQuest> _ftueQuests = null;
	public static List<ProtoQuest> FtueQuests
	{
		get
		{
			// The list is built lazily from the database. Quests added after it is built are not
			// included.
			if(_ftueQuests == null)
			{
				// Call internal method so we don't alter the checked property getter
				InitializeFTUEList();
			}
			return _ftueQuests;
		}
	}

	private static void InitializeFTUEList()
	{
		_ftueQuests = new List<ProtoQuest>();

		SODictionary<ProtoQuest> questDict = SVProtoDatabase.GetSODictionaryByType<ProtoQuest>(primaryOnly: true);
		foreach (ProtoQuest rq in questDict.Values)
		{
			if (rq != null && rq.isFTUE && rq.runtimeState != ProtoQuestState.Complete)
			{
				_ftueQuests.Add(rq);
			}
		}
	}

	public static bool IsFTUEActive()
	{
		if(SVGameManager.VisitMode)
		{
			return false;
		}

		for(int i = 0, imax = FtueQuests.Count; i < imax; ++i)
		{
			ProtoQuest rq = FtueQuests[i];
			if (rq.runtimeState == ProtoQuestState.Active)
			{
				return true;
			}
		}
		return false;
	}

	// Member variables
	// protodata definitions
	private SODictionary<ProtoQuest> _questData = new SODictionary<ProtoQuest>();
	private List<ProtoQuest> _uncompletedQuestList = new List<ProtoQuest>();
	private List<ProtoQuest> _dynamicQuests = new List<ProtoQuest>(0);
	private List<ProtoQuest> _questsToStartProcessing = new List<ProtoQuest>(0);

	// runtime containers
	private HashSet<ProtoQuest> _listeningQuests = new HashSet<ProtoQuest>();
	private HashSet<ProtoQuest> _questsWithTimeUpTasks = new HashSet<ProtoQuest>();

	public HashSet<ProtoQuest> questsWithTimeUpTasks
	{
		get { return _questsWithTimeUpTasks; }
	}

	// for bringing up quests that were just updated by actions such as building placement
	private List<ProtoQuest> _sortedVisibleQuests = new List<ProtoQuest>(0);
	private HashSet<ProtoQuest> _visibleQuests = new HashSet<ProtoQuest>();
	private SODictionary<SVQuestEventType> _questEvents = new SODictionary<SVQuestEventType>();

	//keep track of dirty quests to cut down on processes every frame
	private HashSet<ProtoQuest> _dirty = new HashSet<ProtoQuest>();

	//keep track of quests we have already queued so we don't queue them again if they're still in the processing list
	private HashSet<string> _queued = new HashSet<string>();
	private bool loadedFromUserBlob = false;
	private bool gameLoaded = false;

	// used to not start Polling until we're in scene and Entites have finished loading
	private bool shouldStartPolling = false;
	public delegate int TaskHistoryFunc(string subtype, string resource);
	private TaskHistoryFunc[] _historyFuncs;
	private List<ProtoQuestTask>[] _tasksByNotificationType;
	private int _timedQuestToProcess = 0;

	// alert categories
	public const string QUEST_EXPIRED_ALERT_CATEGORY = "questExpired";
	public const string NEW_QUEST_ALERT_CATEGORY = "newQuest";
	public const string NEW_QUEST_BUT_SEEN_ALERT_CATEGORY = "newQuestButSeen";
	public const string FINISHED_QUEST_ALERT_CATEGORY = "questComplete";

	public const string kFTUEDisabled = "fute_disabled";

	// default values of the saved quest data
	private const ProtoQuestState defaultRuntimeState = ProtoQuestState.Idle;
	private const long defaultRuntimeStartTime = 0L;
	private const long defaultVisibleTime = 0L;
	private const int defaultRuntimeProgress = 0;

	public SVQuestManager()
	{

		// yes, i know this is hacky
		// however, Awake and Destroy don't get called for base classes
		// doing a type check is the workaround
		if(GetType() == typeof(SVQuestManager))
		{
			Instance = this;
		}
	}

	public void Awake()
	{
		// The arrays are indexed by the enum value cast to int. This assumes the values run 0..n-1
		// with no gaps.
		int enumLength = Enum.GetNames(typeof(QuestTaskType)).Length;
		_historyFuncs = new TaskHistoryFunc[enumLength];
		_tasksByNotificationType = new List<ProtoQuestTask>[enumLength];

		SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
		ProtoExpressionInit();
	}

	[ProtoExpressionMethodTableSetup]
	private static void ProtoExpressionInit()
	{
		ProtoExpression.RegisterFunction("isQuestStartable", "'quest_id'", isQuestStartable);
		ProtoExpression.RegisterFunction("isQuestRequirementMet", "'quest_id'", isQuestRequirementMet);
		ProtoExpression.RegisterFunction("isQuestCompleted", "'quest_id'", isQuestCompleted);
		ProtoExpression.RegisterFunction("isQuestActive", "'quest_id'", isQuestActive);
		ProtoExpression.RegisterFunction("isQuestTimeValid", "'quest_id'", isQuestTimeValid);
		ProtoExpression.RegisterFunction("isQuestExpired", "'quest_id'", isQuestExpired);
		ProtoExpression.RegisterFunction("getQuestStartTime", "'quest_id'", getQuestStartTime);
		ProtoExpression.RegisterFunction("getQuestProgress", "'quest_id'", getQuestProgress);
		ProtoExpression.RegisterFunction("isQuestStarted", "'quest_id'", isQuestStarted);
		ProtoExpression.RegisterFunction("showQuestIntro", "'quest_id'", showQuestIntro);
	}

	public void Log(string format, params object[] args)
	{
	}

	private void Start()
	{
		// Load in all quest data for the game
		// This starts all of the initial quests and loads in the bitmask information for all tasks
		_questData = SVProtoDatabase.GetSODictionaryByType<ProtoQuest>(primaryOnly: true);

		// build a list of quests to surface polling to
		foreach (ProtoQuest quest in _questData.Values)
		{
			_uncompletedQuestList.Add(quest);
		}

		//finalize quests that want to spawn off of other quests before processing them
		foreach (ProtoQuest quest in _questData.Values)
		{
			FinalizeQuestEarly(quest);
		}

		//finalize quests that want to spawn off of other quests late because it depends on the expression to be set up
		foreach (ProtoQuest quest in _questData.Values)
		{
			FinalizeQuestLate(quest);
		}

		// Initialize the FTUE list based on the loaded quest data
		// since quests can be dynamically added, we want to do this before the game has loaded,
		// because we are assuming that by the time the game has loaded any quests that are going to
		// flip the FTUE flag have already been added
		InitializeFTUEList();

		SVEngineNotifications.RaiseQuestHooks();

		SVEngineNotifications.GameDidLoad += this.SVEngineNotifications_GameDidLoad;
		SVEntityChunkManager.LoadAddedEntitiesComplete += this.SVEntityChunkManager_LoadAddedEntitiesComplete;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= this.SVEngineNotifications_GameDidLoad;
		SVEntityChunkManager.LoadAddedEntitiesComplete -= this.SVEntityChunkManager_LoadAddedEntitiesComplete;

		Instance = null;
	}

	private void SVEngineNotifications_GameDidLoad()
	{
		if(SVGameManager.VisitMode)
		{
			return;
		}

		LoadPendingBlobData();

		// Quests are processed here only when no save was restored. With a restored save,
		// LoadPendingBlobData has already raised QuestsLoaded.
		if (!loadedFromUserBlob)
			{
				// If this is not departure, check for quests that have to be processed that the save file doesn't already have
				// This can happen if quest requirements were changed mid-live, or new quests were added uncommonly
				foreach (ProtoQuest quest in _questData.Values)
				{
					ProcessQuest(quest);
				}

				// If this is not a return visit, the quests have all just been processed and we now have up to date data		
				SVEngineNotifications.RaiseQuestsLoaded();
			}		

			//if the game is reinitialized there will be quests hanging around that are still "visivle" but not actually active
			List<ProtoQuest> cleanupQuests = new List<ProtoQuest>(_sortedVisibleQuests);
			foreach (ProtoQuest quest in cleanupQuests)
			{
				// The quest goes into _visibleQuests before UpdateVisibility runs, so
				// UpdateVisibility treats it as already shown and can only hide it, for example
				// when it is fully complete or is Idle with unmet requirements.
				_visibleQuests.Add(quest);
				AddQuest(quest);
				UpdateVisibility(quest);
			}

			gameLoaded = true;
			shouldStartPolling = true;
	}

	private void SVEntityChunkManager_LoadAddedEntitiesComplete()
	{
		if(SVGameManager.VisitMode)
		{
			return;
		}

		// The flag makes sure the polling coroutine starts only once, the first time entities
		// finish loading after a game load.
		if( shouldStartPolling )
		{
			StartCoroutine( SurfaceQuests() );
			shouldStartPolling = false;
		}

		// This needs to happen after tasks are added (in SetState), after the world is loaded (or it does nothing because nothing is built yet),
		// and should happen once per session
		List<ProtoQuest> checkQuests = new List<ProtoQuest>(_sortedVisibleQuests);
		foreach (ProtoQuest quest in checkQuests)
		{
			foreach (ProtoQuestTask task in quest.tasks)
			{
				switch(task.type)
				{
					case QuestTaskType.LandExpansion:
					{
						CheckTaskHistory(task);
						break;
					}
					case QuestTaskType.BuildingConstructionComplete:
					{
						CheckTaskHistory(task);
						break;
					}
					case QuestTaskType.ResourceChanged:
					{
						// ResourceChanged history is pulled only while progress is zero or below,
						// so progress already restored from the save is not overwritten.
						if(task.runtimeProgress <= 0)
						{
							CheckTaskHistory(task);
						}
						break;
					}
					case QuestTaskType.JoinAlliance:
					{
						CheckTaskHistory(task);
						break;
					}
				}
			}			
		}
	}

	private void Update()
	{
		// we only process dirty quests, and we only process time up quests over importance checking them every Update
		// Check for dirty quests that need reprocessing
		if(SVGameManager.VisitMode || 
		   !SVEntityChunkManager.AllEntitiesLoaded)
		{
			return;
		}

		if (_dirty.Count > 0)
		{
			// A copy is iterated because ProcessQuest can add more quests to _dirty. Quests added
			// during this pass that are not in the copy stay dirty and are handled next frame.
			HashSet<ProtoQuest> temp = new HashSet<ProtoQuest>(_dirty);
			foreach (ProtoQuest quest in temp)
			{
				ProcessQuest(quest);
				_dirty.Remove(quest);
			}
		}

		//do a time-up check on the questsWithTimeUpTasks - it's just a list of 
		//quests - we go one at a time to avoid allocating another set of memory (if we want to convert it to an array and
		//index into that)
		if( _questsWithTimeUpTasks.Count > 0 )
		{	
			// The index wraps when it runs past the end, which also covers the set shrinking. Only
			// one timed quest is checked per frame. Example: with 3 quests the index goes
			// 0,1,2,0...
			if( _timedQuestToProcess > _questsWithTimeUpTasks.Count - 1 )
			{
				_timedQuestToProcess = 0;
			}

			// ElementAt on a HashSet walks the set each time, and its order can change when quests
			// are added or removed, so a quest may be skipped or checked twice in one round.
			ProtoQuest quest = _questsWithTimeUpTasks.ElementAt(_timedQuestToProcess);
			if( quest != null &&
				quest.runtimeState == ProtoQuestState.Active )
			{
				ProcessQuest(quest);
			}

			_timedQuestToProcess ++;
		}
	}

	// Process all quests
	public void ProcessAllQuests()
	{
		foreach (ProtoQuest quest in _questData.Values)
		{
			ProcessQuest(quest);
		}
	}

	public void ProcessAllFTUEQuests(int processQuestState = -1)
	{
		foreach (ProtoQuest quest in _questData.Values)
		{
			if (quest.isFTUE)
			{
				if (processQuestState == -1 || (int)quest.runtimeState == processQuestState)
				{
					ProcessQuest(quest);
				}
			}
		}
	}

	// Register functions to retrieve total history values from subclasses
	public void RegisterHistoryCallback(QuestTaskType type, TaskHistoryFunc callback)
	{
		_historyFuncs[(int)type] = callback;
	}
		
	// Query interface
	// Note: Returned references should be treated as read-only and not cached as data may be lost on a table refresh

	// Get a quest by id
	public ProtoQuest GetQuest(string questId)
	{
		ProtoQuest quest;
		// A null id is looked up as the empty string, so it never throws.
		_questData.TryGetValue(questId == null ? string.Empty : questId, out quest);
		return quest;
	}

	public void PrioritizeQuest(ProtoQuest quest)
	{
		if(!_visibleQuests.Contains(quest))
		{
			return;
		}
		_sortedVisibleQuests.Remove(quest);
		_sortedVisibleQuests.Insert(0, quest);
		SVGameManager.RequestSaveUserBlob();
	}

	// Get visible quests, ordered by display priority
	public List<ProtoQuest> GetVisibleQuests()
	{
		List<ProtoQuest> visible = new List<ProtoQuest>(0);
		foreach (ProtoQuest quest in _sortedVisibleQuests)
		{
			if(quest.visible && quest.showInUI.EvaluateOrDefault(true) )
			{
				// A quest with finished tasks stays out of the list while its parent also has
				// finished tasks but is not yet completed, so the parent is handed in first.
				if (quest.AreTasksComplete() && !string.IsNullOrEmpty(quest.spawnsFrom) )
				{
					ProtoQuest parent = Instance.GetQuest(quest.spawnsFrom);
					if (parent != null && parent.AreTasksComplete() && !isQuestCompleted(parent.id))
					{
						// Quest has completed tasks - don't show it in the quest log until the parent quest has been completed first
						continue;
					}
				}
				visible.Add(quest);
			}
		}
		return visible;
	}

	// Get all quests
	public List<ProtoQuest> GetAllQuests()
	{
		List<ProtoQuest> allQuests = new List<ProtoQuest>();

		foreach(ProtoQuest quest in _questData.Values)
		{
			allQuests.Add(quest);
		}

		return allQuests;
	}

	public SODictionary<SVQuestEventType> GetQuestEvents()
	{
		SODictionary<SVQuestEventType> copy = new SODictionary<SVQuestEventType>();
		foreach (KeyValuePair<string, object> entry in _questEvents)
		{
			copy.Add(entry.Key, entry.Value);
		}

		return copy;
	}


	//dynamically add a quest - will overwrite existing quest (allows two instances of the same timed quest to exist for example)
	public void AddDynamicQuest(ProtoQuest quest)
	{
		// Only one entry per id can exist. An inactive old one is removed and replaced; while the
		// old one is Active, the new quest is dropped.
		if(_questData.ContainsKey(quest.id))
		{
			//another instance of this quest already exists
			if(_questData[quest.id].runtimeState != ProtoQuestState.Active)
			{
				//'overwrite' the quest but remove it first
				RemoveDynamicQuest(_questData[quest.id]);
			}
			else
			{
				//don't allow multiple active instances
				return;
			}
		}

		quest.isDynamic = true;
		ClearQueuedDialogs(quest);
		_dynamicQuests.Add(quest);
		_questData.Add(quest.id, quest);
		// New dynamic quests are queued for the polling list and also marked dirty, so they are
		// processed next frame.
		_questsToStartProcessing.Add(quest);
		_dirty.Add(quest);

		SVGameManager.RequestSaveUserBlob();
	}

	public void RemoveDynamicQuest(ProtoQuest quest)
	{
		_dynamicQuests.Remove (quest);
		if(_questData.ContainsKey(quest.id))
		{
			RemoveExpiredQuest(quest);
			_questData.Remove(quest.id);
		}

		SVGameManager.RequestSaveUserBlob();
	}

	// internal add quest task, adds an individual task to the task notification list
	private void AddTask(ProtoQuestTask task)
	{
		List<ProtoQuestTask> list;
		if (_tasksByNotificationType[(int)task.type] == null)
		{
			list = _tasksByNotificationType[(int)task.type] = new List<ProtoQuestTask>(0);
		}
		else
		{
			list = _tasksByNotificationType[(int)task.type];
		}
		list.Add(task);
	}

	// internal remove quest task
	private void RemoveTask(ProtoQuestTask task)
	{
		if(_tasksByNotificationType[(int)task.type] != null)
		{
			_tasksByNotificationType[(int)task.type].Remove(task);
		}
	}

	// internal add quest
	private void AddQuest(ProtoQuest quest)
	{
		// guard
		// Quests that appear multiple times in the map with the same visibility mask will break because a listener can only have one quest pointer attached
		if (quest == null || _listeningQuests.Contains(quest))
		{
			return;
		}

		// guard 2
		// this can get reloaded after when something spawns off of it, within the scene setup the tasks are alreay set up
		if (quest.tasks == null)
		{
			return;
		}

		bool addedTimeUpTasks = false;
		foreach(ProtoQuestTask task in quest.tasks)
		{
			AddTask(task);
			if( !addedTimeUpTasks && task.type == QuestTaskType.CompleteWhenTimeIsUp )
			{
				addedTimeUpTasks = true;
			}
		}

		if( addedTimeUpTasks )
		{
			_questsWithTimeUpTasks.Add(quest);
		}

		if(quest.isTimedQuest())
		{
			// A timed quest gets a -1 flag when it starts listening, which keeps its requirements
			// met while it runs.
			InventoryHelper.Flags.ForceSet (quest.id, -1);
		}

		_listeningQuests.Add(quest);
		//post an event for an added quest
		SVEngineNotifications.RaiseQuestEvent(quest.id, SVQuestEventType.ADDED);
	}

	// internal remove quest
	private void RemoveQuest(ProtoQuest quest)
	{
		if(_questsWithTimeUpTasks.Contains(quest))
		{
			_questsWithTimeUpTasks.Remove(quest);
		}
		_listeningQuests.Remove(quest);

		// Remove from listening quests
		foreach(ProtoQuestTask task in quest.tasks)
		{
			RemoveTask(task);
		}

		// Remove from dynamic quests - but not from the general quest list
		if(quest.isDynamic)
		{
			_dynamicQuests.Remove (quest);
		}

		SVActionManager.Instance.RemoveSequence(quest.onStartActionSequence);
	}

	// Get quest state
	// Gets the current run-time state of the quest
	public ProtoQuestState GetState(string questId)
	{
		ProtoQuest quest = GetQuest(questId);
		if(quest != null)
		{
			return quest.runtimeState;
		}
		return ProtoQuestState.Idle;
	}

	// internal - set quest state
	private void SetState(ProtoQuest quest, ProtoQuestState state)
	{
		quest.runtimeState = state;
		UpdateVisibility(quest);
		SVGameManager.RequestSaveUserBlob();
		Log("SetState: " + quest);
	}


	public void PostQuestEvent(string questId, SVQuestEventType e)
	{
		if(SVQuestEventType.NONE == e)
		{
			if(_questEvents.ContainsKey(questId))
			{
				_questEvents.Remove(questId);
			}
		}
		else
		{
			_questEvents[questId] = e;
		}

		SVEngineNotifications.RaiseQuestEvent(questId, e);		
	}


	/// <summary>
	/// This decides visibility. A shown quest is hidden once it is fully complete, or once it is
	/// Idle and no longer visible or no longer meets its requirements. A hidden quest is shown once
	/// it is Active, or once it is Idle, visible and meets its requirements.
	/// </summary>
	public void UpdateVisibility(ProtoQuest quest)
	{
		bool wasShown = _visibleQuests.Contains(quest);
		bool newVisible = wasShown;

		ProtoQuestState runtimeState = quest.runtimeState;
		if (wasShown)
		{
			if (SVQuestExtensions.IsFullyComplete(quest))
			{
				newVisible = false;
			}
			else if (runtimeState == ProtoQuestState.Idle)
			{
				if (!quest.visible || !AreQuestRequirementsMet(quest))
				{
					newVisible = false;
				}
			}
		}
		else if (runtimeState == ProtoQuestState.Active)
		{
			newVisible = true;
		}
		else if (runtimeState == ProtoQuestState.Idle && quest.visible && AreQuestRequirementsMet(quest))
		{
			newVisible = true;
		}

		if (newVisible != wasShown)
		{
			if(newVisible)
			{
				if(!_sortedVisibleQuests.Contains(quest))
				{
					// A quest shown for the first time goes to the front of the list so the newest
					// quest is listed first.
					_sortedVisibleQuests.Insert (0, quest);
				}
				_visibleQuests.Add (quest);
				quest.visibleTime = SVTime.CurrentUnix();
			}
			else
			{
				_sortedVisibleQuests.Remove(quest);
				_visibleQuests.Remove(quest);
				quest.visibleTime = 0;
				SVAlertManager.RemoveAlertById(quest.id);
			}

			SVEngineNotifications.RaiseQuestVisible(quest.id, newVisible);
			SVGameManager.RequestSaveUserBlob();
		}
	}

	// Reset a quest
	public void ResetQuest(string questId)
	{
		ResetQuest(GetQuest(questId));
	}

	public void ResetQuest(ProtoQuest quest, bool clearActions = false)
	{
		if (quest == null)
		{
			return;
		}

		if(clearActions)
		{
			var actions = SVActionManager.Instance;
			if(actions != null)
			{
				actions.RemoveSequence(quest.onStartActionSequence);
				actions.RemoveSequence(quest.onCompleteActionSequence);
			}
		}

		//this DOES maintain visibility
		quest.runtimeStartTime = 0;
		quest.runtimeState = ProtoQuestState.Idle;
		quest.visibleTime = 0;
		foreach (ProtoQuestTask task in quest.tasks)
		{
			task.runtimeProgress = 0;
		}
		ClearQueuedDialogs(quest);
		_questsToStartProcessing.Add(quest);
		SVGameManager.RequestSaveUserBlob();
	}

	public void ResetQuestLine(ProtoQuest quest)
	{
		for(; quest != null ; quest = GetNextInQuestline(quest))
		{
			ResetQuest (quest);
		}
	}

	public void RemoveExpiredTimedQuestLine(ProtoQuest quest)
	{
		// Requirements are checked once, without flags, for the first quest. When they fail, every
		// timed flag in the line is cleared to 0 so the line cannot restart from the flags alone.
		bool flagValid = Instance.AreQuestRequirementsMet(quest, false);

		for(; quest != null ; quest = GetNextInQuestline(quest))
		{
			if(!flagValid)
			{
				InventoryHelper.Flags.ForceSet (quest.id, 0);
			}
			quest.markCompleteOnExpire = false;
			RemoveExpiredQuest(quest);
		}
	}

	public void StartQuestWithId(string questId, bool checkRequirements = false)
	{
		ProtoQuest quest = SVProtoDatabase.GetDataByTypeAndId<ProtoQuest>(questId);

		if(quest != null)
		{
			StartQuest(quest, checkRequirements);
		}
	}

	public void AddChildQuest(ProtoQuest quest, string childQuestName)
	{
		if(quest.childQuests == null)
		{
			quest.childQuests = new List<string>();
		}

		quest.childQuests.Add(childQuestName);
		SVGameManager.RequestSaveUserBlob();
	}

	// Start a quest
	// Changes runtime quest state from Idle to Active and loads in the run-time progress data, along with posting dialog and notifications
	// Clears out the runtime quest progress data.
	public void StartQuest(ProtoQuest quest, bool checkRequirements = false)
	{
		if (SVGameManager.VisitMode)
		{
			return;
		}

		if (checkRequirements && !AreQuestRequirementsMet(quest))
		{
			return;
		}

		// When FTUE is disabled, FTUE quests are marked Complete straight away, with no rewards
		// and no actions.
		if (quest.isFTUE && IsFTUEDisabled)
		{
			SetState(quest, ProtoQuestState.Complete);
			return;
		}

		// An existing start time is kept, so restarting a quest does not push its deadline back.
		if (quest.runtimeStartTime == 0)
		{
			quest.runtimeStartTime = SVTime.CurrentUnix();
		}

		AddQuest(quest);

		//these need to be reset so the alert systems can start back up
		foreach(ProtoQuestTask task in quest.tasks)
		{
			task.runtimeProgress = 0;
			CheckTaskHistory(task);
		}

		SetState(quest, ProtoQuestState.Active);
		StartActionSeqForQuest(quest);
		Log("(post) StartQuest: " + quest);
		SVGameManager.RequestSaveUserBlob();
		PostQuestEvent(quest.id, SVQuestEventType.ACTIVE);
	}

	private void StartActionSeqForQuest(ProtoQuest quest)
	{
		var actions = SVActionManager.Instance;
		if (actions != null)
		{
			quest.onStartActionSequence = actions.StartSequence(quest.onStartActions);
			if(quest.onStartActionSequence != null)
			{
				// The handler compares sequences so that a finished sequence that has since been
				// replaced, for example by a restart, does not complete the quest.
				quest.onStartActionSequence.OnComplete += (SVActionSequence seq) =>
				{
					if(seq == quest.onStartActionSequence)
					{
						this.CompleteQuest(quest, true);
						PostQuestEvent(quest.id, SVQuestEventType.COMPLETE);
					}
				};
			}
		}

	}

	public void CompleteQuestWithId(string questId, bool shouldGrantRewards = true)
	{
		ProtoQuest quest = SVProtoDatabase.GetDataByTypeAndId<ProtoQuest>(questId);

		if(quest != null)
		{
			CompleteQuest(quest, shouldGrantRewards);
		}
	}

	// Complete a quest
	// Changes runtime quest state from Active to Complete and grants all rewards
	public void CompleteQuest(ProtoQuest quest, bool shouldGrantRewards = true)
	{
		// Only Active quests complete. This guards against double completion through child quests
		// or action callbacks.
		if (quest.runtimeState != ProtoQuestState.Active)
		{
			return;
		}

		SVAlertManager.RemoveAlertById(quest.id);

		var actions = SVActionManager.Instance;

		if (actions != null)
		{
			actions.RemoveSequence(quest.onStartActionSequence);
			quest.onStartActionSequence = null;
			quest.onCompleteActionSequence = actions.StartSequence(quest.onCompleteActions);
		}

		// The state is set to Complete before the spawned quests are processed, because their
		// requirement check needs the parent to be Complete.
		SetState(quest, ProtoQuestState.Complete);
		RemoveQuest(quest);

		//start up any quests that spawn off of this one
		if (quest.spawns != null && quest.spawns.Count > 0)
		{
			foreach(ProtoQuest spawnedQuest in quest.spawns)
			{
				//if the new quest is supposed to inherit time, set it from here intead of the general check
				if(spawnedQuest.inheritStartTime)
				{
					spawnedQuest.runtimeStartTime = quest.runtimeStartTime;
				}

				ProcessQuest(spawnedQuest);
			}
		}

		// The start and visible times are cleared unless the quest keeps being tracked after
		// completion and has not expired yet. ProcessComplete relies on those times to expire it
		// later.
		if(!quest.ShouldTrackAfterComplete() || quest.expired())
		{
			quest.runtimeStartTime = 0;
			quest.visibleTime = 0;
		}

		foreach (ProtoQuestTask task in quest.tasks)
		{
			task.runtimeProgress = 0;
		}

		//if this was used to track ftue set it as complete from here
		if (quest.isFTUE)
		{
			SVEngineNotifications.RaiseFTUEComplete(quest.id);

			foreach (ProtoQuest q in _questData.Values)
			{
				if (q.isFTUE && q.runtimeState == ProtoQuestState.Idle)
				{
					_dirty.Add(q);
				}
			}
		}

		// Spawned quests are also marked dirty, so any that the direct ProcessQuest above did not
		// start are checked again next frame.
		_dirty.UnionWith(quest.spawns); //preload in case any didn't get preloaded above (just incase none had reward listeners)
		// Reset new-quest special-event priority
		SVSpecialEventManager specialEvents = SVSpecialEventManager.Instance;
		if (specialEvents != null)
		{
			specialEvents.ResetPriority(SVSpecialEventPriority.NEW_QUEST);
		}

		List<ProtoQuestReward> rewards = FilterRewardsByRewardGroups(quest);
		if(RewardGrant != null && shouldGrantRewards)
		{
			RewardGrant(quest, rewards.ToArray());
		}

		if(quest.childQuests != null)
		{
			foreach(string childQuestId in quest.childQuests)
			{
				ProtoQuest childQuest = Instance.GetQuest(childQuestId);
				// Child quests are completed with rewards. Ones that are not Active are skipped by
				// the guard at the top; a child id that does not resolve to a quest is skipped.
				if (childQuest != null)
				{
					CompleteQuest(childQuest, true);
				}
			}
		}
		if( quest.isTimedQuest() )
		{
			// Storing the completion time in the flag keeps it non-zero, so the requirements of
			// the timed quest still pass afterwards.
			InventoryHelper.Flags.ForceSet(quest.id, (int)SVTime.CurrentUnix());
		}

		SVEngineNotifications.RaiseQuestCompleteEventHandler(quest.id);
		SVGameManager.RequestSaveUserBlob();
		Log("(post) CompleteQuest: " + quest);
	}

	/// <summary>
	/// From the list of rewardGroups, select one group that satisfy the requirements and filter out rewards in the final output
	/// 
	/// If such a selection does not exist, return the full list of rewards
	/// </summary>
	/// <param name="quest"></param>
	/// <returns></returns>
	List<ProtoQuestReward> FilterRewardsByRewardGroups(ProtoQuest quest)
	{
		ProtoQuestGroup selectedGroup = null;
		// This returns the first reward group whose requirements hold. Rewards without a group id
		// are always kept. With no matching group, every reward is returned, including grouped
		// ones.
		List<ProtoQuestReward> finalRwds = quest.rewards.ToList();

		var rewardGroups = quest.rewardGroups;
		if (rewardGroups != null && rewardGroups.Length > 0)
		{
			for (int i = 0; i < rewardGroups.Length; ++i)
			{
				//pick the first group with a matching reward
				if (rewardGroups[i].requirements.EvaluateOrDefault(false))
				{
					selectedGroup = rewardGroups[i];
					break;
				}
			}
		}

		if (selectedGroup != null)
		{
			finalRwds.Clear();
			foreach (ProtoQuestReward reward in quest.rewards)
				if (string.IsNullOrEmpty(reward.groupId) || reward.groupId == selectedGroup.id)
					finalRwds.Add(reward);
		}
		return finalRwds;
	}

	// Complete all quests in the linked list
	public void CompleteQuestLine(ProtoQuest quest)
	{
		for(; quest != null ; quest = GetNextInQuestline(quest))
		{
			quest.onStartActions = null;
			quest.onCompleteActions = null;

			StartQuest(quest);
			foreach (ProtoQuestTask task in quest.tasks)
			{
				FastFinish(task);
			}
			CompleteQuest(quest);
		}
	}

	//fast finish quests that are further down as anticipated requirements
	public void CompleteQuestRequirements(ProtoQuest quest)
	{
		quest = GetQuest(quest.spawnsFrom);
		while (quest != null)
		{
			quest.onStartActions = null;
			quest.onCompleteActions = null;

			StartQuest(quest);
			foreach (ProtoQuestTask task in quest.tasks)
			{
				FastFinish(task);
			}
			CompleteQuest(quest);
			quest = GetQuest(quest.spawnsFrom);
		}
	}

	//finish every task on the line but don't complete the quest, useful if you are going to grant rewatds yourself
	public void CompleteTasksForQuestline(ProtoQuest quest)
	{
		for (; quest != null; quest = GetNextInQuestline(quest) )
		{
			CompleteTasks(quest);
		}
	}

	//finish every task on the quest but don't complete the quest, useful if you are going to grant rewatds yourself
	public void CompleteTasks(ProtoQuest quest)
	{
		if (quest != null && quest.runtimeState != ProtoQuestState.Complete)
		{
			//only use the complete actions directly
			quest.onStartActions = null;
			quest.onCompleteActions = null;

			StartQuest(quest);
			foreach (ProtoQuestTask task in quest.tasks)
			{
				AddProgress(task, task.amount, true, true);
			}
		}
	}

	// Check sufficient task progress for a particular task's completion, taking into account infinite quest tasks
	public bool CheckTask(ProtoQuestTask task)
	{
		int progress = task.runtimeProgress;

		// A negative amount is a goal to reach downward. Example: amount -5 is met once progress
		// is -5 or lower.
		if (task.amount < 0)
		{
			if(progress > task.amount)
			{
				// Don't meet goal amt
				return false;
			}
		}
		else if (progress < task.amount)
		{
			return false;
		}
		return true;
	}

	// Check all tasks for quest completion
	public bool CheckQuest(ProtoQuest quest)
	{
		// ftue quests have a specialized completion state
		// some rewards modify ftue values themselves later, so
		// don't allow ftue quests to be marked complete immediately /
		// don't progress to the next ftue quest if the action thinks it is finished,
		// instead require it to finish before marking as complete and moving on
		if(quest.isFTUE)
		{
			// FTUE quests finish only when their start action sequence has finished, or when there
			// is none; task progress is ignored for them.
			return quest.onStartActionSequence == null || quest.onStartActionSequence.IsComplete();
		}

		// A true auto-complete expression completes the quest even when its tasks are not done.
		if( quest.autoCompleteExpression != null && quest.autoCompleteExpression.EvaluateOrDefault(false))
		{
			return true;
		}

		foreach (ProtoQuestTask task in quest.tasks)
		{
			if (!CheckTask(task))
			{
				return false;
			}
		}

		return true;
	}

	private void CheckTaskHistory(ProtoQuestTask task)
	{
		if (task.history && _historyFuncs[(int)task.type] != null) // call to history func subscribers
		{
			task.runtimeProgress = _historyFuncs[(int)task.type].Invoke(task.subtype, task.param);
		}
	}

	// Add task progress
	public void AddProgress(ProtoQuestTask task, int amount, bool isFastFinish = false, bool ignoreRequirements = false)
	{
		if (SVGameManager.VisitMode) { return; }

		ProtoQuest quest = GetQuest(task.quest);

		if(quest == null)
		{
			return;
		}

		if ( !ignoreRequirements && !AreQuestRequirementsMet(quest))
		{
			return;
		}

		if(!task.history)
		{
			if(task.amount > 0)
			{
				// Progress on non-history tasks is clamped so it never passes the goal. Example:
				// amount 10, progress 7, adding 5 gives 3. For negative goals the clamp runs the
				// other way: amount -10, progress -7 lets at most -3 through.
				amount = Mathf.Clamp(amount, 0, task.amount - task.runtimeProgress);
			}
			else
			{
				amount = Mathf.Clamp(amount, task.amount - task.runtimeProgress, 0);
			}
		}
		
		// A zero delta returns early, so nothing is posted or saved once a capped task is already
		// full.
		if(amount == 0)
		{
			return;
		}
			
		bool oldComplete = CheckTask(task);
			
		// Add to progress
		task.runtimeProgress += amount;
		
		bool newComplete = CheckTask(task);
		
		// History tasks skip the clamp above, so here progress is capped at a positive goal after
		// the completion check.
		if(task.amount > 0 && task.runtimeProgress > task.amount)
		{
			task.runtimeProgress = task.amount;
		}
		
		// When the task was already complete, nothing is raised again and the quest is not marked
		// dirty.
		if (oldComplete && newComplete)
		{
			return;
		}
		
		if (newComplete)
		{
			SVEngineNotifications.RaiseQuestTaskCompleteEvent(quest, task);
		}

		Log("Logging quest progress on " + task.id + " += " + amount);
		
		if (quest != null)
		{
			_dirty.Add(quest);
		}

		// PROGRESS is posted only when the delta moves in the same direction as the goal, meaning
		// the product is positive.
		if (task.amount * amount > 0)
		{
			PostQuestEvent(task.quest, SVQuestEventType.PROGRESS);
		}

		SVGameManager.RequestSaveUserBlob();
	}

	// Helper: finish a task
	public void FastFinish(ProtoQuestTask task)
	{
		AddProgress(task, task.amount, true);
	}

	public void AddAlert(ProtoQuest quest, string category)
	{
		if (quest != null && quest.visible)
		{
			SVAlertManager.AddAlert(quest.id, category);
		}
	}

	public void RemoveAlert(ProtoQuest quest)
	{
		if (quest != null && quest.visible)
		{
			SVAlertManager.RemoveAlertById(quest.id);
		}
	}

	//SurfaceQuests is coroutine that distributes work so we don't spend too many frames processing
	//we land on a few for a few frames finding quests to process, then wait a bit, then check again
	private IEnumerator SurfaceQuests()
	{
		//don't start polling until the first frame
		yield return null;
		
		while (true)
		{

			// One quest is processed per frame. When a fully complete quest is removed, the index
			// steps back so the next quest is not skipped.
			for(int i = 0; i < _uncompletedQuestList.Count; ++i)
			{
					ProtoQuest quest = _uncompletedQuestList[i];
					if (quest.IsFullyComplete())
					{
						_uncompletedQuestList.RemoveAt(i);
						i--;
					}
					else
					{
						ProcessQuest(quest, true);
					}

				yield return null;

			}
			// Quests queued for processing join the polling list only after a full pass, so the
			// list is not grown while the loop indexes it.
			UpdateEligibleQuestList();

			yield return null;
		}	
	}

	//check the list of quests that have just become startable and put them into the normal processing list
	private void UpdateEligibleQuestList()
	{
		
		for (int i = 0; i < _questsToStartProcessing.Count; i++)
		{
			ProtoQuest quest = _questsToStartProcessing[i];
			_uncompletedQuestList.Add(quest);	
		}
		_questsToStartProcessing.Clear();
	}

	public void ProcessQuest(string questId)
	{
		ProtoQuest quest = GetQuest(questId);
		if(quest != null)
		{
			ProcessQuest(quest);
		}
	}

	// Process quest
	// Main quest processing loop
	// States:
	// Idle->Active->Complete

	public void ProcessQuest(ProtoQuest quest)
	{
		ProcessQuest(quest, false);
	}

	private void ProcessQuest(ProtoQuest quest, bool coroutine)
	{
		if (SVGameManager.VisitMode) { return; }
		switch(quest.runtimeState)
		{
		case ProtoQuestState.Idle:
			ProcessIdle(quest, coroutine);
			break;
		case ProtoQuestState.Active:
			ProcessActive(quest, coroutine);
			break;
		case ProtoQuestState.Complete:
			ProcessComplete(quest, coroutine);
			break;
		}
	}

	private void ProcessIdle(ProtoQuest quest, bool coroutine)
	{


		if (AreQuestRequirementsMet(quest))
		{
			// An Idle quest that still has a start time was active before, so it goes straight
			// back to Active without running StartQuest again. That skips the progress reset and
			// the start actions.
			if(quest.runtimeStartTime != 0)
			{
				//battle beasts need to go right back into the active state if they were too before
				//we should probably figure out what they are doing, but for the time being this just forces them back
				//to show until they're completed or purchased				
				AddQuest(quest);
				SetState(quest, ProtoQuestState.Active);
				if(quest.inheritStartTime)
				{
					AddAlert(quest, NEW_QUEST_ALERT_CATEGORY);
				}

				Log("(post) ProcessQuest -> SetActive branch: " + quest);
			}
			else {
				// Non-auto-spawn quests are started only by direct calls to ProcessQuest, never by
				// the surfacing coroutine.
				if (quest.autoSpawn || !coroutine)
				{
					if (quest.autoStart)
					{
						StartQuest(quest);
						AddAlert(quest, NEW_QUEST_ALERT_CATEGORY);
						SVEngineNotifications.RaiseQuestVisible(quest.id, true);
					}
					else if (quest.visibleTime == 0)
					{
						SetState(quest, ProtoQuestState.Idle);
						AddAlert(quest, NEW_QUEST_ALERT_CATEGORY);
					}
				}
			}
		}
	}

	private void ProcessActive(ProtoQuest quest, bool coroutine)
	{
		//check time based notification for 'time up' type quests
		if(_questsWithTimeUpTasks.Contains(quest) &&
		   quest.finished() &&
		   !CheckQuest(quest))
		{
			foreach (ProtoQuestTask task in quest.tasks)
			{
				if(task.type == QuestTaskType.CompleteWhenTimeIsUp)
				{
					AddProgress(task, task.amount, false, true);
				}
			}
		}

		if (CheckQuest(quest))
		{
			AddAlert(quest, FINISHED_QUEST_ALERT_CATEGORY);

			//if it's a FTUE auto complete it
			//also automatically complete quests with the invisibleAutoComplete since these can only progress silently
			if (quest.isFTUE || quest.invisibleAutoComplete)
			{
				CompleteQuest(quest);
				PostQuestEvent(quest.id, SVQuestEventType.COMPLETE);
			}
			else if (quest.autoComplete)
			{
				// While an FTUE is active, auto-complete dialogs are held back; the quest is
				// completed through a later check.
				if (!SVQuestManager.IsFTUEActive())
				{
					QueueDialog(quest, SVSpecialEventPriority.COMPLETE_QUEST, SVQuestDialogType.COMPLETE);
				}
			}
			else
			{
				PrioritizeQuest(quest);
			}
		}
		else if (quest.expired())
		{
			AddAlert(quest, QUEST_EXPIRED_ALERT_CATEGORY);
			if (quest.autoPopExpired)
			{
				QueueDialog(quest, SVSpecialEventPriority.EXPIRED_QUEST, SVQuestDialogType.EXPIRED);
			}
			else if (quest.expireSilently)
			{
				PostQuestEvent(quest.id, SVQuestEventType.EXPIRED);
				RemoveExpiredQuest(quest);
			}
		}
		else if (quest.almostExpired())
		{
			if (quest.autoPopExpiring)
			{
				QueueDialog(quest, SVSpecialEventPriority.EXPIRING_QUEST, SVQuestDialogType.EXPIRING);
			}
		}
		else if (!AreQuestRequirementsMet(quest))
		{
			RemoveQuest(quest);
			SetState(quest, ProtoQuestState.Idle);
			Log("(post) ProcessQuest -> SetIdle branch: " + quest);
		}
		else if (!quest.isFTUE && quest.autoStart && quest.runtimeStartTime == 0)
		{
			quest.runtimeStartTime = SVTime.CurrentUnix();
		}
	}

	private void ProcessComplete(ProtoQuest quest, bool coroutine)
	{
		if (quest.ShouldTrackAfterComplete() && quest.expired())
		{
			RemoveExpiredQuest(quest);
			PostQuestEvent(quest.id, SVQuestEventType.EXPIRED);
		}
	}

#region FTUE enable/disable

	public static bool IsFTUEDisabled
	{
		// A key that was never set reads as 0, so FTUE counts as enabled by default.
		get { return PlayerPrefs.GetInt(SVQuestManager.kFTUEDisabled) == 1; }
		set
		{
			// PlayerPrefs is written and saved only when the value actually changes.
			if(value != IsFTUEDisabled)
			{
				PlayerPrefs.SetInt(SVQuestManager.kFTUEDisabled, value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}
	}
#endregion

	// Check if all quest requirements are met
	// Quests will only load if all requirements are met (extended by advanced stuff for quests which have multi-stage visibility)
	public bool AreQuestRequirementsMet(ProtoQuest q, bool checkFlags = true)
	{
		if (q == null)
		{
			return false;
		}

		// Check if the parent quest is complete
		if (q.spawnsFrom != null && 
		    q.spawnsFrom != string.Empty)
		{
			ProtoQuest parentQuest = GetQuest(q.spawnsFrom);
			if (parentQuest == null)
			{
				// Missing parent quest
				return false;
			}
			else if (parentQuest.runtimeState != ProtoQuestState.Complete)
			{
				return false; // Parent quest not complete
			}
		}

		bool ret = q.requirements.EvaluateOrDefault(true);
		
		if(q.isTimedQuest() && checkFlags)
		{
			// For timed quests, a non-zero flag counts as meeting the requirements. AddQuest sets
			// the flag to -1 and completion sets it to the current time, so a started or finished
			// timed quest keeps passing here even when its expression is false.
			ret = InventoryHelper.Flags.GetCount(q.id) != 0 || ret; //if ret is false, BUT we have a flag, this is good.
		}

		if (!ret)
		{
			return false;
		}

		// Only one FTUE quest may be active at a time, so another auto-start FTUE is refused while
		// one is running.
		if (q.isFTUE && q.autoStart == true)
		{
			//if we already have an active FTUE, then this shouldn't start
			foreach (ProtoQuest protoQ in _questData.Values)
			{
				if (q != protoQ &&
					protoQ.isFTUE &&
					protoQ.runtimeState == ProtoQuestState.Active)
				{
					return false;
				}
			}
		}

		//quest is in the right time window
		return q.timeValid();
	}

	// Private helper used to attach a dialog to the UI system
	private void GetOrInstantiateDialog(string prefabName, bool isQueued, Action<GameObject, System.Object> setupCallback, string id)
	{
		if (!String.IsNullOrEmpty(prefabName))
		{
			GameObject go = SVAssetManager.Load<GameObject>(prefabName);
			SVDialog dialog = go != null ? go.GetComponent <SVDialog>() : null;
			if (dialog != null)
			{
				// Earlier queued dialogs for this quest are removed so only the newest one stays.
				SVUIManager.Instance.RemoveQueuedDialogsWithData(id);
				if(isQueued)
				{
					SVUIManager.Instance.QueueDialog(dialog, setupCallback, id);
				}
				else
				{
					setupCallback(SVUIManager.Instance.OpenDialog(dialog, -1), id);					
				}
				return;
			}
		}
		// When there is no prefab or no SVDialog on it, the callback still runs with null, so the
		// caller's callback is never lost.
		setupCallback(null, null);
	}

	private void GetOrInstantiateDialog(ProtoQuest quest, SVQuestDialogType dialogType, bool isQueued, Action<GameObject, System.Object> setupCallback)
	{
		switch (dialogType)
		{
			default:
			case SVQuestDialogType.INTRO:
			{
				GetOrInstantiateDialog(quest.introDialog, isQueued, setupCallback, quest.id);
				break;
			}
			case SVQuestDialogType.ACTIVE:
			{
				GetOrInstantiateDialog(quest.progressDialog, isQueued, setupCallback, quest.id);
				break;
			}
			case SVQuestDialogType.EXPIRING:
			{
				GetOrInstantiateDialog(quest.expiringDialog, isQueued, setupCallback, quest.id);
				break;
			}
			case SVQuestDialogType.EXPIRED:
			{
				GetOrInstantiateDialog(quest.expiredDialog, isQueued, setupCallback, quest.id);
				break;
			}
			case SVQuestDialogType.COMPLETE:
			{
				GetOrInstantiateDialog(quest.completeDialog, isQueued, setupCallback, quest.id);
				break;
			}
		}
	}

	private void ShowDialog(ProtoQuest quest, SVQuestDialogType dialogType, Action callback, bool isQueued)
	{
		// Posting NONE removes any pending event stored for the quest before a dialog is shown.
		PostQuestEvent(quest.id, SVQuestEventType.NONE);

		if (dialogType == SVQuestDialogType.INTRO && !quest.showIntroDialog)
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}

		GetOrInstantiateDialog(quest, dialogType, isQueued, (dialogObject, data) =>
		{
			if (dialogObject != null)
			{
				SVQuestDialog questDialog = dialogObject.GetComponent<SVQuestDialog>();
				if (questDialog != null)
				{
					questDialog.Setup(quest, dialogType, callback);
					return;
				}
			}

			if (callback != null)
			{
				callback();
			}
		});
	}

	// Show the quest dialog
	// Displays the quest intro / active / expiring / expired / complete dialog
	// If callback isn't null, calls the callback after completion, assuming no action was taken
	public void ShowDialog(string questId, Action callback, bool isQueued = false)
	{
		ShowDialog(GetQuest(questId), callback, isQueued);
	}
	
	// Show the quest dialog
	// Displays the quest intro / active / expiring / expired / complete dialog
	// If callback isn't null, calls the callback after completion, assuming no action was taken
	public void ShowDialog(ProtoQuest quest, Action callback = null, bool isQueued = false)
	{
		// This must be read before RemoveAlertById below clears the alerts it checks.
		bool showFirstTime = //quests get marked as show once the logic dictates the correct dialog or bypassing of inverse alert systems in the case of ftue's
			SVAlertManager.Instance.AlertExistsForIdAndCategory(quest.id, NEW_QUEST_ALERT_CATEGORY) ||
			SVAlertManager.Instance.AlertExistsForIdAndCategory(quest.id, NEW_QUEST_BUT_SEEN_ALERT_CATEGORY);

		SVAlertManager.RemoveAlertById(quest.id);

		ProtoQuestState runtimeState = quest.runtimeState;
		if (runtimeState != ProtoQuestState.Active && runtimeState != ProtoQuestState.Idle)
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}

		// If quest is active
		if (runtimeState == ProtoQuestState.Active)
		{
			if (CheckQuest(quest))
			{
				ShowDialog(quest, SVQuestDialogType.COMPLETE, (Action)(() =>
				{
					CompleteQuest(quest);

					if (callback != null)
					{
						callback();
					}
				}), isQueued);
			}
			else if (quest.expired())
			{
				ShowDialog(quest, SVQuestDialogType.EXPIRED, (Action)(() =>
				{
					if (callback != null)
					{
						callback();
					}
				}), isQueued);
			}

                
			else if (quest.almostExpired())
			{
				ShowDialog(quest, SVQuestDialogType.EXPIRING, (Action)(() =>
				{
					ShowDialog(quest, SVQuestDialogType.ACTIVE, (Action)(() =>
					{
						if (CheckQuest(quest))
						{
							ShowDialog(quest, callback, isQueued);
						}
						else
						{
							if (callback != null)
							{
								callback();
							}
						}

					}), isQueued);
				}), isQueued);
			}                
			else if (AreQuestRequirementsMet(quest))
			{
				// The intro is shown first only when a new-quest alert was present, and the intro
				// callback then calls back into this method.
				if(quest.showIntroDialog && showFirstTime)
				{
					ShowDialog(quest, SVQuestDialogType.INTRO, (Action)(() =>
					{
						ShowDialog(quest, callback, isQueued);
					}), isQueued);
				}
				else
				{
					ShowDialog(quest, SVQuestDialogType.ACTIVE, (Action)(() =>
					{
						if (CheckQuest(quest))
						{
							ShowDialog(quest, callback, isQueued);
						}
						else
						{
							if (callback != null)
							{
								callback();
							}
						}

					}), isQueued);
				}
			}
			else
			{
				if (callback != null)
				{
					callback();
				}
			}
		}
		else if (AreQuestRequirementsMet(quest))
		{
			// This reads as runtimeState == Idle compared with false, which is true for any state
			// other than Idle.
			if (quest.runtimeState == ProtoQuestState.Idle == false)
			{
				if (callback != null)
				{
					callback();
				}
				return;
			}

			ShowDialog(quest, SVQuestDialogType.INTRO, (Action)(() => 
			{
				StartQuest(quest);
				ShowDialog(quest, callback, isQueued);
			}), isQueued);
		}
		else
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}		
	}

	private void ClearQueuedDialogs(ProtoQuest quest)
	{
		foreach (SVQuestDialogType dialogType in Enum.GetValues(typeof(SVQuestDialogType)))
		{
			_queued.Remove(quest.id + WellezoConvert.ToStringInvariant(dialogType));
		}
	}

	private void QueueDialog(ProtoQuest quest, SVSpecialEventPriority priority, SVQuestDialogType questDialogType)
	{
		// The key joins the quest id and the dialog type, so each dialog type is queued once per
		// quest. Keys are cleared when the quest is reset or re-added; until then a repeat of the
		// same pair is ignored.
		string id = quest.id + WellezoConvert.ToStringInvariant(questDialogType);
		if(_queued.Contains(id))
		{
			return;
		}
		_queued.Add(id);

		UpdateVisibility(quest);
		PrioritizeQuest(quest);
		SVQuestEventType e = SVQuestEventType.NONE;

		switch(questDialogType)
		{
			case SVQuestDialogType.INTRO:
				e = SVQuestEventType.INTRO;
				break;
			case SVQuestDialogType.ACTIVE:
				e = SVQuestEventType.ACTIVE;
				break;
			case SVQuestDialogType.EXPIRING:
				e = SVQuestEventType.EXPIRING;
				break;
			case SVQuestDialogType.COMPLETE:
				e = SVQuestEventType.COMPLETE;
				break;
			case SVQuestDialogType.EXPIRED:
				e = SVQuestEventType.EXPIRED;
				break;
		}

		PostQuestEvent(quest.id, e);
		ShowDialog(quest.id, null, isQueued:true);
	}

	public void RemoveExpiredQuest(ProtoQuest quest)
	{
		quest.visibleTime = 0;
		quest.runtimeStartTime = 0;

		RemoveQuest(quest);
		// An expired quest becomes Complete only when it is marked to complete on expiry;
		// otherwise it goes back to Idle and can be started again.
		SetState(quest, (quest.markCompleteOnExpire) ? ProtoQuestState.Complete : ProtoQuestState.Idle);
		SVAlertManager.RemoveAlertById(quest.id);

		SVEngineNotifications.RaiseQuestVisible(quest.id, false);
		SVGameManager.RequestSaveUserBlob();
	}

#region query/help functions
	//returns 0 if found none
	public long GetStartTime(string questId)
	{
		ProtoQuest quest = GetQuest(questId);
		if (quest != null)
		{
			return quest.runtimeStartTime;
		}
		return 0;
	}

	public int GetTotalTaskAmount(string questId)
	{
		ProtoQuest quest = GetQuest(questId);
		return GetTotalTaskAmount(quest);
	}

	public int GetTotalTaskAmount(ProtoQuest quest)
	{
		int ret = 0;
		if (quest != null)
		{
			foreach (ProtoQuestTask task in quest.tasks)
			{
				ret += task.amount;
			}
		}
		return ret;
	}

	public int GetTotalTaskProgress(string questId)
	{
		ProtoQuest quest = GetQuest(questId);
		return GetTotalTaskProgress(quest);
	}

	public int GetTotalTaskProgress(ProtoQuest quest)
	{
		int ret = 0;
		if (quest != null)
		{
			foreach(ProtoQuestTask task in quest.tasks)
			{
				ret += task.runtimeProgress;
			}
		}
		return ret;
	}

	// Query progress
	// Returns the fractional completion from 0 to 1
	public float GetProgress(string questId)
	{
		ProtoQuest quest = GetQuest(questId);
		if (quest != null)
		{  
			if (quest.runtimeState == ProtoQuestState.Complete || quest.tasks.Length == 0)
			{
				return 1f;
			}

			float ret = 0f;

			foreach (ProtoQuestTask task in quest.tasks)
			{
				// Each task adds its own fraction clamped to 0..1 and the total is averaged.
				// Example: progress 5/10 and 3/3 gives (0.5+1)/2 = 0.75. A zero amount divides to
				// infinity or NaN before the clamp.
				ret += Mathf.Clamp((float)task.runtimeProgress / (float)task.amount, 0f, 1f);
			}
			return ret / quest.tasks.Length;
		}
		return 0f;		
	}

	private void FinalizeQuestEarly(ProtoQuest quest)
	{
		if(quest.spawns == null)
		{
			quest.spawns = new List<ProtoQuest>(0);
		}

		//fill out spawn data
		ProtoQuest parent = GetQuest(quest.spawnsFrom);
		if (parent != null)
		{
			if(parent.spawns == null)
			{
				parent.spawns = new List<ProtoQuest>(0);
			}
			parent.spawns.Add(quest);
		}
	}

	private void FinalizeQuestLate(ProtoQuest quest)
	{
		//questline data
		quest.questLineRewards = new Dictionary<string,int>();
		// The index counts ancestors on the same quest line, starting at 0 for the first quest.
		// The count adds the quest and its descendants on the line. Example: the middle quest of
		// three gets index 1 and count 3.
		quest.questLineIndex = GetParentChain(quest).Count() - 1;
		quest.questLineCount = quest.questLineIndex;

		// This walk needs spawns, which is why FinalizeQuestEarly must run for every quest first.
		for (ProtoQuest moveToChild = quest; moveToChild != null && moveToChild.questLine == quest.questLine; moveToChild = GetNextInQuestline(moveToChild))
		{
			quest.questLineCount++;
		}
	}

	private IEnumerable<ProtoQuest> GetParentChain(ProtoQuest quest)
	{
		for (ProtoQuest moveToParent = quest; moveToParent != null && moveToParent.questLine == quest.questLine; moveToParent = GetQuest(moveToParent.spawnsFrom))
		{
			yield return moveToParent;
		}
	}

	public ProtoQuest GetFirstQuestInQuestLine(string questId)
	{
		ProtoQuest quest = GetQuest(questId);
		if (quest == null)
		{
			return null;
		}

		return GetFirstQuestInQuestLine(quest);
	}

	public ProtoQuest GetVeryFirstQuestInQuestLine(ProtoQuest quest)
	{
		ProtoQuest child = quest;
		ProtoQuest parent = null;
		do
		{
			// This follows spawnsFrom across quest-line boundaries, unlike
			// GetFirstQuestInQuestLine, which stops where the line changes.
			parent = GetQuest(child.spawnsFrom);
			if (parent != null)
			{
				child = parent;
			}
		}
		while (parent != null);
		return child;
	}

	public ProtoQuest GetFirstQuestInQuestLine(ProtoQuest quest)
	{
		ProtoQuest ret = quest;

		foreach (ProtoQuest moveToParent in GetParentChain(quest))
		{
			ret = moveToParent;
		}
		
		return ret;
	}

	// Helper to pull information on linked-list quests
	public ProtoQuest GetNextInQuestline(ProtoQuest quest)
	{
		// The first spawned quest on the same quest line counts as the next one. Lines that branch
		// follow only that first child.
		foreach(ProtoQuest spawnedQuest in quest.spawns)
		{
			if(spawnedQuest.questLine == quest.questLine)
			{
				return spawnedQuest;
			}
		}

		return null;
	}

	static List<ProtoQuestTask> emptyTaskList = new List<ProtoQuestTask>(0);
	public IEnumerable<ProtoQuestTask> GetTasksByNotificationType(QuestTaskType taskType)
	{
		if (_tasksByNotificationType[(int)taskType] != null)
		{
			return _tasksByNotificationType[(int)taskType];			
		}
		return emptyTaskList;
	}

#endregion

	#region Method Overrides for ProtoExpression
	private static bool isQuestStartable(string questId)
	{
		if(Instance == null)
		{
			return false;
		}

		// Unknown ids report Idle from GetState, so the null check on the quest is what rejects
		// them.
		if (Instance.GetState(questId) != ProtoQuestState.Idle)
		{
			return false;
		}
		var quest = Instance.GetQuest(questId);

		return quest != null && Instance.AreQuestRequirementsMet(quest);
	}
	public static object isQuestStartable(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isQuestStartable", args, "questId");
		// The argument is cast straight to string, so a non-string argument throws.
		return isQuestStartable((string)args[0]);
	}

	private static bool isQuestRequirementMet(string questId)
	{
		if(Instance == null)
		{
			return false;
		}

		var quest = Instance.GetQuest(questId);

		return quest != null && Instance.AreQuestRequirementsMet(quest);
	}
	public static object isQuestRequirementMet(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isQuestRequirementMet", args, "questId");
		return isQuestRequirementMet((string)args[0]);
	}

	private static bool isQuestTimeValid(string questId)
	{
		if(Instance == null)
		{
			return false;
		}

		ProtoQuest quest = Instance.GetQuest(questId);
		
		return quest != null && quest.timeValid();
	}
	public static object isQuestTimeValid(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isQuestTimeValid", args, "questId");
		return isQuestTimeValid((string)args[0]);
	}

	private static bool isQuestExpired(string questId)
	{
		if(Instance == null)
		{
			return false;
		}

		ProtoQuest quest = Instance.GetQuest(questId);
		
		return quest != null && quest.expired();
	}
	public static object isQuestExpired(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isQuestExpired", args, "questId");
		return isQuestExpired((string)args[0]);
	}

	public static bool isQuestActive(string questId)
	{
		if(Instance == null)
		{
			return false;
		}
		return Instance.GetState(questId) == ProtoQuestState.Active;
	}

	public static object isQuestActive(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isQuestActive", args, "questId");
		return isQuestActive((string)args[0]);
	}

	public static bool isQuestCompleted(string questId)
	{
		if(Instance == null)
		{
			return false;
		}
		return Instance.GetState(questId) == ProtoQuestState.Complete;
	}

	public static object isQuestCompleted(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isQuestCompleted", args, "questId");
		return isQuestCompleted((string)args[0]);
	}

	public static long getQuestStartTime(string questId)
	{
		if(Instance == null)
		{
			return 0;
		}
		return Instance.GetStartTime(questId);
	}
	public static object getQuestStartTime(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getQuestStartTime", args, "questId");
		return getQuestStartTime((string)args[0]);
	}

	public static float getQuestProgress(string questId)
	{
		if(Instance == null)
		{
			return 0;
		}
		return Instance.GetProgress(questId);
	}
	public static object getQuestProgress(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getQuestProgress", args, "questId");
		return getQuestProgress((string)args[0]);
	}

	public static bool isQuestStarted(string questId)
	{
		if(Instance == null)
		{
			return false;
		}
		// A start time greater than 0 counts as started. Unknown quests return 0 and so count as
		// not started.
		return Instance.GetStartTime(questId) > 0;
	}
	public static object isQuestStarted(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isQuestStarted", args, "questId");
		return isQuestStarted((string)args[0]);
	}

	public static bool showQuestIntro(string questId)
	{
		if(Instance == null)
		{
			return false;
		}
		// Always returns true, whatever the dialog does.
		Instance.ShowDialog(questId, null);
		//don't care about intro being shown, just surface the quest
		return true;
	}
	public static object showQuestIntro(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("showQuestIntro", args, "questId");
		return showQuestIntro((string)args[0]);
	}

	#endregion


#region user data
	//implementing IUserBlobCallbacks
	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary ret = new BlobSaveDictionary();
		ret.Add("svq", new BlobSaveList(_sortedVisibleQuests.Select(x => x.id).GetEnumerator(), false));

		// Setup container dicts
		BlobSaveDictionary stateDict = new BlobSaveDictionary();
		BlobSaveDictionary taskDict = new BlobSaveDictionary();

		ret.Add("st", stateDict);
		ret.Add("tp", taskDict);

		// Get data
		foreach (KeyValuePair<string, object> entry in _questData)
		{
			string questId = entry.Key;
			ProtoQuest quest = entry.Value as ProtoQuest;

			// A quest gets a state entry only when some field differs from its default (Idle, 0,
			// 0, false); restoring depends on the earlier full reset to fill in whatever is
			// omitted here.
			if (quest.runtimeState != ProtoQuestState.Idle || quest.runtimeStartTime != 0 || quest.visibleTime != 0 || quest.logOpenedSinceActivation)
			{
				BlobSaveDictionary questDict = new BlobSaveDictionary();
				stateDict.Add(questId, questDict);


				//only store if the state is non-default - blocks the huge slowdown caused by enumerating a large number of default values on the deserialization side
				if (quest.runtimeState != ProtoQuestState.Idle)
				{
					questDict.Add("s", (int)quest.runtimeState);
				}
				if (quest.runtimeStartTime != 0)
				{
					questDict.Add("t", quest.runtimeStartTime);
				}
				if (quest.visibleTime != 0)
				{
					questDict.Add("v", quest.visibleTime);
				}
				if (quest.logOpenedSinceActivation)
				{
					questDict.Add("l", quest.logOpenedSinceActivation);
				}

				if (quest.childQuests != null)
				{
					questDict.Add("childQuests", new BlobSaveList(quest.childQuests.GetEnumerator(), true));
				}
			}

			// Task progress is saved for every quest whatever its state, but on load it is read
			// back only for quests that are not Complete.
			foreach (ProtoQuestTask task in quest.tasks)
			{
				if (task.runtimeProgress != 0)
				{
					taskDict.Add(task.id, task.runtimeProgress);
				}
			}            
		}
		return ret;
	}
	
	private Dictionary<String, object> _pendingBlobData = null;

	// Implementing IUserBlobCallbacks
	// Error in blob will lead to server-side deletion of all quest data	
	public void RestoreFromBlobData(Dictionary<string, object> ht)
	{
		// Blob data can arrive before the game has loaded. It is held here and applied either now
		// or from GameDidLoad, whichever comes later.
		_pendingBlobData = ht;
		if(gameLoaded)
		{
			LoadPendingBlobData();
		}
	}

	public void LoadPendingBlobData()
	{
		if (_pendingBlobData == null)
		{
			return;
		}
		
		List<string> visibleList = _pendingBlobData.GetList<string>("svq") ?? new List<string>(0);
		// The set drops duplicate ids from the saved list. Rebuilding from it does not keep the
		// saved order, because HashSet enumeration order is not guaranteed.
		HashSet<string> set = new HashSet<string>();
		foreach(string quest in visibleList)
		{
			set.Add(quest);
		}
		_sortedVisibleQuests = new List<ProtoQuest>(0);
		foreach(string quest in set)
		{
			ProtoQuest q = GetQuest(quest);
			if(q != null)
			{
				_sortedVisibleQuests.Add(q);
			}
		}
		Dictionary<string, object> stateHt = _pendingBlobData.GetDictionary("st");
		Dictionary<string, object> taskHt = _pendingBlobData.GetDictionary("tp");
		// Pass over all quests to reset the ones that are not in the blob (and not complete)
		foreach (ProtoQuest quest in _questData.Values)
		{
			// Every quest is reset to Idle with zero times and progress before the saved state is
			// applied, because the blob stores only non-default values and anything missing from
			// it must fall back to the defaults.
			quest.runtimeState = ProtoQuestState.Idle;
			quest.runtimeStartTime = 0;
			quest.visibleTime = 0;
			foreach (ProtoQuestTask task in quest.tasks)
			{
				task.runtimeProgress = 0;
			}
		}

		// Pass over all quests in the users data - this is ordered correctly to have parent quests before child quests
		foreach (KeyValuePair<string, object> entry in stateHt)
		{
			ProtoQuest quest = GetQuest(entry.Key);

			if (quest == null)
			{
				// quest not found (probably just stale data)
				continue;
			}

			Dictionary<string, object> ht = entry.Value as Dictionary<string, object>;

			quest.runtimeState = (ProtoQuestState)ht.GetOrDefault("s", (int)ProtoQuestState.Idle);
			quest.runtimeStartTime = ht.GetOrDefault("t", 0L);
			quest.visibleTime = ht.GetOrDefault("v", 0L);
			quest.logOpenedSinceActivation = ht.GetOrDefault("l", false);
			quest.childQuests = ht.GetList<string>("childQuests");
		}

		foreach (ProtoQuest quest in _questData.Values)
		{
			// If we don't care about progress for this quest - do not load task data
			if (quest.runtimeState != ProtoQuestState.Complete)
			{
				// Pass over all quests and load all data
				foreach (ProtoQuestTask task in quest.tasks)
				{
					task.runtimeProgress = taskHt.GetOrDefault(task.id, 0);
				}
			}

			// If the quest is in progress, start it now. This loads data, adds notifications, etc.
			if (quest.runtimeState == ProtoQuestState.Active)
			{
				// Active quests get their start action sequence started again here, since action
				// sequences are not part of the saved data.
				StartActionSeqForQuest(quest);
				// Any Active quest missing from the saved visible list is appended, so every
				// active quest appears in the visible ordering.
				if(!set.Contains(quest.id))
				{
					_sortedVisibleQuests.Add(quest);
				}
			}
		}
		loadedFromUserBlob = true;
			
		// Clearing the pending data makes a second LoadPendingBlobData call do nothing until a new
		// blob arrives.
		_pendingBlobData = null;
		SVEngineNotifications.RaiseQuestsLoaded();
	}

#endregion

}
