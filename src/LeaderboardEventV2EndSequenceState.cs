/*
 * Runs the event's closing tutorial quest, whose id comes from endFTUEQuestId. When the base
 * tutorial flow calls EndTutorial, this completes that quest, sets the stage index to -1 and fires
 * EndEvent.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;

public class LeaderboardEventV2EndSequenceState : EventV2TutorialState<LeaderboardEventV2Manager.Trigger, LeaderboardEventV2Manager.EventContext>
{
    public override bool IsActiveForMeState
    {
        get
        {
            return _context.ActiveForMe;
        }
    }

    protected override void DoEnteringFromStorage()
    {
        base.DoEnteringFromStorage();
    }

    protected override void DoEntering()
    {
        base.DoEntering();
    }

    protected override string GetFTUEQuestId()
    {
        string result = null;
        // Returns null when there is no context or event definition.
        if (_context != null && _context.ProtoEventV2 != null)
        {
            result = _context.ProtoEventV2.endFTUEQuestId;
        }

        return result;
    }

    protected override void EndTutorial()
    {
        // completing quest will call "DecrementQuestUsesRemaining"...
        SVQuestManager.Instance.CompleteQuestWithId(_context.ProtoEventV2.endFTUEQuestId, true);

        // -1 marks that no stage is current before the machine leaves the event.
        _context.StageIndex = -1;
        _machine.Trigger(LeaderboardEventV2Manager.Trigger.EndEvent);
    }
}
