/*
 * Starts the quest named in param1 unless it is already active, optionally registers it as a child
 * of the FTUE quest, and completes in the same call.
 */
using UnityEngine;

//-------------------------------------------------------------------
// StartQuestAction
//-------------------------------------------------------------------

[Preserve(AllMembers=true)]
public class StartQuestAction : SVProtoActionController
{
	public string questName;
	public string isChildQuestString;
	public bool isChildQuest;
	
	public StartQuestAction(SVProtoAction data) : base(data)
	{
		questName = data.param1;
		isChildQuestString = data.param2;
		// TryParse sets isChildQuest to false on failure, so a bad param2 is logged and treated as
		// not a child.
		if (!bool.TryParse(isChildQuestString, out isChildQuest)) {
			SVDebugLog.SplunkLog ("StartQuestAction param2=" + isChildQuestString + " needs to be a boolean for isChildQuest");
		}
	}

	public override void Start ()
	{
        ProtoQuest quest = SVQuestManager.Instance.GetQuest(questName);
		// An already active quest is left as is; any other state is reset and then started.
		if (quest.runtimeState != ProtoQuestState.Active) {
			SVQuestManager.Instance.ResetQuest(quest, false);
        	SVQuestManager.Instance.StartQuest(quest, false);
		}

		if (isChildQuest) {
			ProtoQuest ftueQuest = FTUEManager.GetFTUEQuest();
			SVQuestManager.Instance.AddChildQuest(ftueQuest, questName);
		}
		
		_isComplete = true;
	}
}
