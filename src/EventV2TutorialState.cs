/// <summary>
/// Runs an event's tutorial quest and waits for it to finish; meanwhile the state reports active
/// for me and for all, with tutorial not complete. Both entry paths subscribe to quest events and
/// the 3-second periodic update, start the quest if it is still idle, and then check completion at
/// once. Exiting removes both subscriptions. Completion is detected by a COMPLETE quest event for
/// the matching id, by the periodic poll, or by the entry check, and each of these paths calls
/// EndTutorial, which subclasses implement.
/// </summary>
public abstract class EventV2TutorialState<TriggerType, ContextType> : EventV2State<TriggerType, ContextType> where ContextType : class, IEventTypeV2Context
{
    private const string FLOW_COMPLETE = "FLOWCOMPLETE";

    private const int EVENT_ID_INDEX = 1;

    protected EventV2TutorialState()
    {
    }

    public override bool IsActiveForMeState
    {
        get
        {
            return true;
        }
    }

    public override bool IsActiveForAllState
    {
        get
        {
            return true;
        }
    }

    public override bool IsTutorialCompleteState
    {
        get
        {
            return false;
        }
    }

    protected override void DoEnteringFromStorage()
    {
        SVEngineNotifications.QuestEvent += OnQuestEvent;
        SVGameNotifications.PeriodicUpdate3Sec += OnPeriodicUpdate;

        StartFTUE();
        CheckForCompletion();
    }

    protected override void DoEntering()
    {
        SVEngineNotifications.QuestEvent += OnQuestEvent;
        SVGameNotifications.PeriodicUpdate3Sec += OnPeriodicUpdate;

        StartFTUE();
        CheckForCompletion();
    }

    protected override void DoExiting()
    {
        SVEngineNotifications.QuestEvent -= OnQuestEvent;
        SVGameNotifications.PeriodicUpdate3Sec -= OnPeriodicUpdate;
    }

    protected void StartFTUE()
    {
        StartFTUE(GetFTUEQuestId());
    }

    protected virtual void StartFTUE(string questId)
    {
        if (SVQuestManager.Instance == null)
            return;

        ProtoQuest quest = SVQuestManager.Instance.GetQuest(questId);
        if (quest == null)
        {
            //NOTE: this can happen whenever an event tutorial quest happens to be unlocked when the feature level
            //has not been met. This error will typically resolve when the player meets the FL.
            //we are going to continue executing the state machine in this case.
        }
        else if(quest.runtimeState == ProtoQuestState.Idle)
	    {
	    	// Only an idle quest is started, so re-entering or restoring this state does not
	    	// restart a quest that is already running or done.
	    	SVQuestManager.Instance.StartQuest(quest);
	    }
    }

    //actions
    protected void OnQuestEvent(string questId, SVQuestEventType eventType)
    {
        // Quest events that arrive without a context or machine are ignored.
        if (!isContextValid("OnGenericQuestEvent"))
            return;

        // The id is read through the virtual GetFTUEQuestId, so the end-sequence subclass matches
        // its end quest instead; a null or empty quest id never matches.
        if (!string.IsNullOrEmpty(questId) && questId == GetFTUEQuestId() &&
            eventType == SVQuestEventType.COMPLETE)
        {
            EndTutorial();
        }
    }

    protected virtual string GetFTUEQuestId()
    {
        string questId = null;
        if (_context != null && _context.ProtoEventV2 != null)
        {
            questId = _context.ProtoEventV2.introFTUEQuestId;
        }
        return questId;
    }

    protected abstract void EndTutorial();

    //task triggers
    private void OnPeriodicUpdate()
    {
        CheckForCompletion();
    }

    protected void CheckForCompletion()
    {
        string questId = GetFTUEQuestId();
        // Without a quest manager or a quest id there is nothing to poll, so the check returns
        // without ending the tutorial.
        if (SVQuestManager.Instance == null || string.IsNullOrEmpty(questId))
            return;

        if (SVQuestManager.isQuestCompleted(questId))
        {
            EndTutorial();
        }
    }
}
