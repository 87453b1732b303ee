/*
 * Waits until the quest in param1 reaches the event type in param2. Start completes at once when
 * the quest's current state already satisfies it. Otherwise it listens to quest events, completes
 * on the first one whose name and type match, then unsubscribes.
 */
using UnityEngine;
using System;

//-------------------------------------------------------------------
// WaitForQuestAction
//-------------------------------------------------------------------

[Preserve(AllMembers=true)]
public class WaitForQuestAction : SVProtoActionController
{
	public string questName;
	public string eventTypeName;
	public SVQuestEventType eventType;
	
	public WaitForQuestAction(SVProtoAction data) : base(data)
	{
		questName = data.param1;
		eventTypeName= data.param2;
		// Have to do a try catch here because if you used Enum.TryParse in .net 3.5 it would just do a catch-all before Unity 5.x.
		try
		{
			// On a parse failure the error is logged and eventType keeps its enum default.
			eventType = (SVQuestEventType) Enum.Parse(typeof(SVQuestEventType), data.param2);
		}
		catch
		{
			SVDebugLog.SplunkLog ("WaitForQuestAction data.param2=" + data.param2 + " failed to parse into SVQuestEventType");
		}
	}

	public override void Start ()
	{
        ProtoQuest quest = SVQuestManager.Instance.GetQuest(questName);
		switch(eventType)
		{
			case SVQuestEventType.COMPLETE:
				if (quest.runtimeState == ProtoQuestState.Complete)
				{
					_isComplete = true;
				}
				break;
			// ACTIVE and ADDED both count as met when the quest is already active; any other event
			// type always waits for a live event.
			case SVQuestEventType.ACTIVE:
			case SVQuestEventType.ADDED:
				if (quest.runtimeState == ProtoQuestState.Active)
				{
					_isComplete = true;
				}
				break;
			default:
				break;
		}
		
		if (!_isComplete) 
		{
			SVEngineNotifications.QuestEvent += OnQuestEvent;
		}
	}
	
	public void OnQuestEvent(string inQuestName, SVQuestEventType inEventType)
	{
		if (inQuestName == questName &&
			inEventType == eventType)
		{
			_isComplete = true;
			SVEngineNotifications.QuestEvent -= OnQuestEvent;
		}
	}
}
