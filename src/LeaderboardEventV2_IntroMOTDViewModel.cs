/*
 * Backs the leaderboard event's intro message-of-the-day panel. It picks a reward id from the next
 * stage's "gold" tier, composes a localization key from it, and offers an action that starts the
 * next stage. getPotentialReward feeds getCustomRewardString, hasCustomRewardString and
 * heroRewardVisual, and each recomputes it on read. StartEvent acts only when the manager returns
 * a cooldown state for this event.
 */
using System.Collections.Generic;

public class LeaderboardEventV2_IntroMOTDViewModel : EventV2_MOTDViewModel<LeaderboardEventV2Manager.EventContext>
{
    /// <summary>
    /// Suffix appended to the chosen reward id. When no reward matches, the id is empty and the key
    /// is just this suffix.
    /// </summary>
    public string baseKey = "_MOTD_EventIntro_PanelC";

    public LeaderboardEventV2_IntroMOTDViewModel()
    {

    }

    public void StartEvent()
    {
        if (_eventContext == null || EventV2Manager.Instance == null)
        {
            return;
        }
        LeaderboardEventV2CoolDownState coolDownState = EventV2Manager.Instance.GetEventState<LeaderboardEventV2CoolDownState>(_eventContext.ID);
        if (coolDownState != null)
        {
            // The panel closes only after the stage is started. With no context, manager or
            // cooldown state, the panel stays open.
            coolDownState.StartStage();
            Close();
        }
    }

    string getPotentialReward
    {
        get
        {
            if (_eventContext == null || EventV2Manager.Instance == null)
            {
                return string.Empty;
            }

            // Reads the reward tiers of the leaderboard at the next stage index. It scans for the
            // tier whose id is "gold", then returns the first potential reward id of that tier's
            // loot table that resolves to an IProtoVisual.
            ProtoLeaderboardRewardTier[] rewardTiers = _eventContext.GetLeaderboardByIndex(_eventContext.GetNextStageIndex()).rewardTiers;

            foreach (ProtoLeaderboardRewardTier rewardTier in rewardTiers)
            {
                if(rewardTier.tierId == "gold")
                {
                    ProtoLootTable ProtoLootTable = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(rewardTier.lootTableId);
                    if (ProtoLootTable != null)
                    {
                        var pr = LootTableManager.Instance.GetPotentialRewards(new LootArgs(ProtoLootTable.id));
                                                 
                        foreach (KeyValuePair<string, int> item in pr)
                        {
                            IProtoVisual protoVisual = SVProtoDatabase.GetDataByTypeAndId<IProtoVisual>(item.Key);

                            if (protoVisual != null)
                            {
                                return item.Key;
                            }
                        }
                    }
                }
            }
            
            return string.Empty;
        }
    }

    public string getCustomRewardString
    {
        get
        {
            return getPotentialReward + baseKey;
        }
    }

    public bool hasCustomRewardString
    {
        get
        {
            // Looks the composed key up in the Dialogs table, so the view can tell whether custom
            // text exists for this reward.
            return Legacy.Wellezo.Zdk.ZLocalization.ZLoc.Exists("Dialogs", getCustomRewardString);
        }
    }

    public string heroRewardVisual
    {
        get
        {
            string protoId = getPotentialReward;
            // getPotentialReward yields an empty string rather than null on no match, so this
            // branch is also taken in that case.
            if(protoId != null)
            {
                IProtoVisual protoVisual = SVProtoDatabase.GetDataByTypeAndId<IProtoVisual>(protoId);
                if(protoVisual != null)
                {
                    return protoVisual.visualUI;
                }
            }

            return string.Empty;
        }
    }
}
