/// <summary>
/// Keeps lifetime leaderboard medal and attempt counts as inventory flags and reports them as
/// analytics. When a stage's rewards spawn, UpdateStageCompletionStats does four things. It records
/// the tier reached as a milestone, adds one to that tier's medal flag, counts an attempt if this
/// was the event's first stage, and sends a count event with the running medal total and its share
/// of attempts. Each medal getter adds a capitalised flag key and a lower-case one, so counts
/// written under either spelling are combined.
/// </summary>
public class LeaderboardEventV2StatsManager : EventV2StatsManager
{
    // medal earned is saved with flags by tier id
    private static readonly string kOfferEvent_MedalEarnedKeyPrefix = "OfferEvent_MedalsEarned_";
    // events attempted
    private static readonly string kOfferEvent_EventsAttempted = "OfferEvent_EventsAttempted";

    // indicate that this medal flag was set by the Leaderboard V2
    private static readonly string LeaderboardEventV2StatsManagerKey = "LeaderboardEventV2StatsManager";

    public static int GetMedalsEarned(string medal)
    {
        int medalsEarned = 0;
        // Lower-casing makes the match case-insensitive. An unknown tier id returns 0.
        medal = medal.ToLower();

        switch (medal)
        {
            case "gold":
                medalsEarned = GetGoldMedalsEarned();
                break;

            case "silver":
                medalsEarned = GetSilverMedalsEarned();
                break;

            case "bronze":
                medalsEarned = GetBronzeMedalsEarned();
                break;

            case "notrophy":
                // "notrophy" returns the no-trophy medal count from GetNoTrophyMedalsEarned.
                medalsEarned = GetNoTrophyMedalsEarned();
                break;

            default:
                break;
        }

        return medalsEarned;
    }

    // medal count getters for legacy code
    public static int GetGoldMedalsEarned()
    {
        return InventoryHelper.Flags.GetCount(kOfferEvent_MedalEarnedKeyPrefix + "Gold") + InventoryHelper.Flags.GetCount(kOfferEvent_MedalEarnedKeyPrefix + "gold");
    }

    public static int GetSilverMedalsEarned()
    {
        return InventoryHelper.Flags.GetCount(kOfferEvent_MedalEarnedKeyPrefix + "Silver") + InventoryHelper.Flags.GetCount(kOfferEvent_MedalEarnedKeyPrefix + "silver");
    }

    public static int GetBronzeMedalsEarned()
    {
        return InventoryHelper.Flags.GetCount(kOfferEvent_MedalEarnedKeyPrefix + "Bronze") + InventoryHelper.Flags.GetCount(kOfferEvent_MedalEarnedKeyPrefix + "bronze");
    }

    public static int GetNoTrophyMedalsEarned()
    {
        return InventoryHelper.Flags.GetCount(kOfferEvent_MedalEarnedKeyPrefix + "NoTrophy") + InventoryHelper.Flags.GetCount(kOfferEvent_MedalEarnedKeyPrefix + "notrophy");
    }

    // get flag count of events attempted for metrics
    public static int GetOfferEventsAttempted()
    {
        return InventoryHelper.Flags.GetCount(kOfferEvent_EventsAttempted);
    }

    // milestone to track when a player either earns a medal or puts the stage in the No Trophy category
    public static void UpdateStageCompletionStats(LeaderboardEventV2Manager.EventContext context)
    {
        if (context == null)
        {
            return;
        }

        LeaderboardStage stage = context.CurrentStageData;
        if (stage != null && stage.currentRewardTier != null && InventoryHelper.Flags != null)
        {
            StatManager.Instance.TrackMilestone("event_completed_" + stage.id, stage.currentRewardTier.tierId + ":" + stage.rank);
            // The key is the prefix plus the raw tier id, so the tier id's casing decides which of
            // the getter's two keys grows.
            InventoryHelper.Flags.Add(kOfferEvent_MedalEarnedKeyPrefix + stage.currentRewardTier.tierId, 1, LeaderboardEventV2StatsManagerKey, false, null, true);
            // Runs before the count is sent, so the attempt total already includes this event when
            // its first stage completes.
            UpdateEventAttemptedStat(context);
            UpdateEventCompletionStats();

            // Read after the add, so the total includes this medal. Example: a third gold over 12
            // attempts gives leaderboard_gold_won_3 and gold_pct_0.25.
            int totalMedalsEarnedForTier = GetMedalsEarned(stage.currentRewardTier.tierId);
            StatManager.Instance.TrackCount("game_stats",
                                                "leaderboard_completion",
                                                "leaderboard_" + stage.currentRewardTier.tierId + "_won_" + totalMedalsEarnedForTier,
                                                "total_leaderboard_events_" + GetOfferEventsAttempted(),
                                                stage.currentRewardTier.tierId + "_pct_" + ((float)totalMedalsEarnedForTier / (float)GetOfferEventsAttempted()).ToString("N2"),
                                                1);
        }
    }

    // increments total_leaderboard_events_attempted_{num}
    // num is total events attempted 
    // should only be called on the first leaderboard stage of this event
    public static void UpdateEventAttemptedStat(LeaderboardEventV2Manager.EventContext context)
    {
        ProtoLeaderboardEventV2 eventV2 = context.ProtoEventV2 as ProtoLeaderboardEventV2;
        // Only a stage whose id matches the first configured stage adds an attempt, so later
        // stages of the same event add nothing. leaderboardStages must hold at least one entry.
        if (eventV2 != null && context.CurrentStageData != null && context.CurrentStageData.id.Equals(eventV2.leaderboardStages[0].leaderboardId))
        {
            InventoryHelper.Flags.Add(kOfferEvent_EventsAttempted, 1, LeaderboardEventV2StatsManagerKey, false, null, true);
        }
    }
}
