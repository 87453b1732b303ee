/*
 * Opens the quest log with a chosen quest preselected and, when configured, points a bouncing
 * arrow at that quest's cell. Start subscribes to the open event before opening the dialog. If the
 * event fires during the open call, the handler only sets pendingOpen, and Start replays it once
 * questLogDialog is assigned.
 */
using UnityEngine;

public class OpenQuestLog : SVProtoActionController
{
    string            questId;
    bool              showArrow;
    GameObject        questLogDialog;
    bool              opening;
    bool              pendingOpen;

    public OpenQuestLog(SVProtoAction data) : base(data)
    {
        questId   = data.param1;
        showArrow = GetBool(data.param2);
    }

    public override void Start()
    {
        ProtoQuest quest = SVQuestManager.Instance.GetQuest(questId);
        if (quest != null)
        {
            QuestLog.SetLastSelectedQuest(quest);
        }

        QuestLog.OnQuestLogOpen += QuestLogOpenHandler;

        pendingOpen = false;
        // Set only around the open call, so the handler knows questLogDialog is not assigned yet.
        opening = true;
        questLogDialog = SVUIManager.Instance.OpenDialogByName("QuestLog");
        opening = false;
        if (pendingOpen)
        {
            pendingOpen = false;
            QuestLogOpenHandler(questId);
        }
        
        _isComplete = true;
    }

    private void QuestLogOpenHandler(string defaultQuestId)
    {
        if (opening)
        {
            pendingOpen = true;
            return;
        }

        if (showArrow && questLogDialog != null)
        {
            QuestLogCell[] cells = questLogDialog.GetComponentsInChildren<QuestLogCell>();
            foreach (QuestLogCell questLogCell in cells)
            {
                if (questLogCell.Quest.id == questId)
                {
                    ShowUIArrowAction.ShowUIArrow(questLogCell.gameObject.name, BouncyArrow.ArrowDirection.Down, -0.2f, 0.2f, "tap", BouncyArrow.ArrowFlipping.None);
                }
            }
        }

        // Unsubscribes after the first handled open, so later openings of the log show no arrow
        // from this action.
        QuestLog.OnQuestLogOpen -= QuestLogOpenHandler;
    }
}
