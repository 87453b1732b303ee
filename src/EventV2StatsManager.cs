/*
 * Keeps two lifetime counters, events attempted and events completed, as inventory flag counts,
 * and reports both as milestones.
 */
using UnityEngine;

public class EventV2StatsManager
{
    private const string kSVEvent_EventsCompleted = "SVEvent_EventsCompleted";
    private const string kSVEvent_EventsAttempted = "SVEvent_EventsAttempted";
    private const string EventV2StatsManagerKey = "EventV2StatsManager";
    public EventV2StatsManager()
    {
    } 

    public static int GetEventsAttempted()
    {
        return InventoryHelper.Flags.GetCount(kSVEvent_EventsAttempted);
    }

    public static int GetEventsCompleted()
    {
        return InventoryHelper.Flags.GetCount(kSVEvent_EventsCompleted);
    }

    public static void AddEventCompletedStat()
    {
        // Each call adds exactly 1, tagged with EventV2StatsManagerKey, so the count follows how
        // often this is called.
        InventoryHelper.Flags.Add(kSVEvent_EventsCompleted, 1, EventV2StatsManagerKey);
    }

    public static void AddEventAttemptedStat()
    {
        InventoryHelper.Flags.Add(kSVEvent_EventsAttempted, 1, EventV2StatsManagerKey);
    }

    public static void UpdateEventCompletionStats()
    {
        // Counts are sent as strings, and the attempted counter feeds events_started.
        StatManager.Instance.TrackMilestone("events_started", GetEventsAttempted().ToString());
        StatManager.Instance.TrackMilestone("events_completed", GetEventsCompleted().ToString());
    }
}
