/*
 * Shows the intro tutorial quest for the current stage before that stage begins. Entering sets
 * ActiveForMe first, and the quest id is chosen by stage index. When the tutorial ends, the quest
 * is completed and StartLeaderboard moves the machine on.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;

public class LeaderboardEventV2ReadyState : EventV2TutorialState<LeaderboardEventV2Manager.Trigger, LeaderboardEventV2Manager.EventContext>
{
    public override bool IsActiveForMeState
    {
        get
        {
            return _context.ActiveForMe;
        }
    }

    protected override void DoEntering()
    {
        _context.ActiveForMe = true;

        base.DoEntering();
    }

    protected override void EndTutorial()
    {
        // completing quest will call "DecrementQuestUsesRemaining"...
        SVQuestManager.Instance.CompleteQuestWithId(GetFTUEQuestId(), true);

        _machine.Trigger(LeaderboardEventV2Manager.Trigger.StartLeaderboard);
    }

    protected override string GetFTUEQuestId()
    {
        string result = base.GetFTUEQuestId();
        if (_context != null)
        {
            // Whenever a context exists, the stage-specific intro replaces the base id, even if
            // this lookup returns null.
            result = _context.GetIntroFtueByIndex(_context.StageIndex);
        }

        return result;
    }

    protected override void StartFTUE(string questId)
    {
        if (SVQuestManager.Instance == null)
        {
            return;
        }

        ProtoQuest quest = SVQuestManager.Instance.GetQuest(questId);

        SVQuestManager.Instance.StartQuest(quest, false);
    }
}
