/*
 * Holds one per-type event manager for every ProtoEventV2 in the proto database and answers
 * questions about them by event id. On Awake it registers the expression functions, then builds
 * the id-to-manager dictionary by adding a matching component to this GameObject and initializing
 * it. Instance methods look up the manager and ask it. The Static variants go through the Instance
 * singleton and fall back to null, false or UNDEFINED_STATE when it is missing, and the lowercase
 * functions unpack expression arguments and call the Static variants. Transition and session-start
 * events are static, so listeners subscribe without holding the instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventV2Manager : MonoBehaviour
{
    /// <summary>
    /// Set by the constructor only for an object whose exact type is EventV2Manager; the Static
    /// methods read it and return defaults while it is null.
    /// </summary>
    public static EventV2Manager Instance;

    /// <summary>
    /// Maps each event id to its manager; it is filled once in PopulateAllEvents, and the managers
    /// are components on this GameObject.
    /// </summary>
    private Dictionary<string, EventTypeV2Manager> _allEvents;

    /// <summary>
    /// Raised through RaiseEventTransition; handlers receive the event's context and the state it
    /// moved into.
    /// </summary>
    public static event Action<IEventTypeV2Context, EventV2StateBase> OnEventTransition;
	public void RaiseEventTransition(IEventTypeV2Context context, EventV2StateBase newState)
	{
	    // The null check skips raising when nobody is subscribed, since invoking a null event
	    // delegate throws a NullReferenceException.
	    if (OnEventTransition != null)
			OnEventTransition(context, newState);
	}

    /// <summary>
    /// Same pattern as OnEventTransition, raised through RaiseEventSessionStart.
    /// </summary>
    public static event Action<IEventTypeV2Context, EventV2StateBase> OnEventSessionStart;
    public void RaiseEventSessionStart(IEventTypeV2Context context, EventV2StateBase newState)
    {
        if (OnEventSessionStart != null)
            OnEventSessionStart(context, newState);
    }

    public EventV2Manager()
    {
        // A subclass of EventV2Manager leaves Instance alone, so only a plain EventV2Manager
        // becomes the singleton; the dictionary is still created for every instance.
        if (GetType() == typeof(EventV2Manager))
        {
            Instance = this;
        }

        _allEvents = new Dictionary<string, EventTypeV2Manager>();
    }

    public void Awake()
    {
        ProtoExpressionInit();
        // PopulateAllEvents must run only once, because a second pass would meet ids already in
        // _allEvents and Dictionary.Add throws ArgumentException on a duplicate key.
        PopulateAllEvents();
    }

    [ProtoExpressionMethodTableSetup]
    static void ProtoExpressionInit()
    {
        // getEventV2StartTime, getEventV2EndTime and getEventV2LevelUnlock are overloaded, and the
        // handler passed here is the (ProtoExpressionEvalContext, object[]) overload, which the
        // delegate type selects.
        ProtoExpression.RegisterFunction("getEventV2StateName", "'Event000'", getEventStateName);
        ProtoExpression.RegisterFunction("isEventV2ActiveForMe", "'Event000'", isEventActiveForMe);
        ProtoExpression.RegisterFunction("getEventIsRewarding", "'Event000'", getEventIsRewarding);
        ProtoExpression.RegisterFunction("isEventV2ActiveForAll", "'Event000'", isEventActiveForAll);
        ProtoExpression.RegisterFunction("isEventV2EligibleForAll", "'Event000'", isEventEligibleForAll);
        ProtoExpression.RegisterFunction("isEventV2EligibleForMe", "'Event000'", isEventEligibleForMe);
        ProtoExpression.RegisterFunction("isEventV2TutorialComplete", "'Event000'", isEventTutorialComplete);
        ProtoExpression.RegisterFunction("isEventV2Over", "'Event000'", isEventOver);
        ProtoExpression.RegisterFunction("getEventV2StartTime", "'Event000'", getEventV2StartTime);
        ProtoExpression.RegisterFunction("getEventV2EndTime", "'Event000'", getEventV2EndTime);
        ProtoExpression.RegisterFunction("getEventV2LevelUnlock", "'Event000'", getEventV2LevelUnlock);
        ProtoExpression.RegisterFunction("isAnyEventActive", null, isAnyEventActive);
    }

    protected void PopulateAllEvents()
    {
        var allAvailableEvents = SVProtoDatabase.GetDataByType<ProtoEventV2>(true);
        foreach (var protoEvent in allAvailableEvents)
        {
            ProtoEventV2 eventV2 = protoEvent.Value;
            EventTypeV2Manager managerType = null;
            // The proto's runtime type decides which manager component is added. A proto matching
            // none of these checks is logged and skipped, so it never enters _allEvents and
            // lookups for its id return null.
            if (eventV2 is ProtoCraftingEventV2)
            {
                managerType = gameObject.AddComponent<CraftingEventV2Manager>();
            }
            else if (eventV2 is ProtoCoopEventV2)
            {
                managerType = gameObject.AddComponent<CoopEventV2Manager>();
            }
            else if (eventV2 is ProtoConnect4EventV2)
            {
                managerType = gameObject.AddComponent<Connect4EventV2Manager>();
            }
            else if (eventV2 is ProtoLeaderboardEventV2)
            {
                managerType = gameObject.AddComponent<LeaderboardEventV2Manager>();
            }
            else if (eventV2 is ProtoWeeklyChallengeEventV2)
            {
                managerType = gameObject.AddComponent<WeeklyChallengeEventV2Manager>();
            }

            if (managerType == null)
            {
                LogError($"No Event Type Manager found for {eventV2.id}");
                continue;
            }

            // The entry is added before Initialize runs. If Initialize enters a state,
            // EventV2State looks this manager up by id, and that lookup works only because the
            // entry is already present. A duplicate id makes Add throw before Initialize is
            // reached.
            _allEvents.Add(eventV2.id, managerType);
            managerType.Initialize(eventV2);
        }
    }

    /// <summary>
    /// Returns the Event Manager associcated with the provided event id
    /// </summary>
    /// <typeparam name="T">The possible type of Event Manager</typeparam>
    /// <param name="eventID">The event id that you looking for</param>
    /// <returns>The event's Event Manager</returns>
    public T GetEventManager<T>(string eventID) where T : EventTypeV2Manager
    {
        // A null, empty or unknown id logs an error and returns null. A known id whose manager is
        // not a T also yields null through the as cast, without logging.
        if (_allEvents == null ||
            string.IsNullOrEmpty(eventID) ||
            !_allEvents.ContainsKey(eventID))
        {
            LogError($"Event Manager not found for '{eventID}'");
            return null;
        }

        return _allEvents[eventID] as T;
    }

    public EventTypeV2Manager GetEventManager(string eventID)
    {
        return GetEventManager<EventTypeV2Manager>(eventID);
    }

    public static EventTypeV2Manager GetEventManagerStatic(string eventID)
    {
        if (Instance != null)
            return Instance.GetEventManager(eventID);

        return null;
    }

    public static T GetEventManagerStatic<T>(string eventID) where T : EventTypeV2Manager
    {
        // Looks up the manager as the base type and then casts it, so a wrong T gives null, just
        // as GetEventManager<T> does.
        if (Instance != null)
            return Instance.GetEventManager(eventID) as T;

        return null;
    }

    /// <summary>
    /// Finds the first event manager that is configured to be active for the player.
    /// </summary>
    /// <returns>The event manager for the first event that is active for the player</returns>
    public EventTypeV2Manager GetFirstActiveForMeEventManager(bool ignorePersistentEvents = true)
    {
        return GetFirstActiveForMeEventManagerOfType<EventTypeV2Manager>(ignorePersistentEvents);
    }

    public T GetFirstActiveForMeEventManagerOfType<T>(bool ignorePersistentEvents = true) where T : EventTypeV2Manager
    {
        if (_allEvents != null)
        {
            // "First" means first in the dictionary's enumeration order, which is not tied to any
            // event property. With ignorePersistentEvents true, persistent managers are passed
            // over even when they are active for the player.
            foreach (var events in _allEvents)
            {
                EventTypeV2Manager eventManager = events.Value;
                if (eventManager != null && eventManager is T && eventManager.IsActiveForMe())
                {
                    if (!ignorePersistentEvents || !eventManager.IsPersistent())
                    {
                        return eventManager as T;
                    }
                }
            }
        }

        return null;
    }

    public IEventTypeV2Context GetEventContext(string eventID)
    {
        EventTypeV2Manager eventManager = GetEventManager(eventID);
        // Null when the id is unknown.
        return eventManager != null ? eventManager.Context : null;
    }

    public static IEventTypeV2Context GetEventContextStatic(string eventID)
    {
        return Instance != null ? Instance.GetEventContext(eventID) : null;
    }

    public EventTypeV2Context GetFirstCurrentlyActiveEvent()
    {
        // The offset of 10800 seconds (3 hours) drops events ending within three hours. With now =
        // 1000 and an end of 8200, the cutoff is 8200 - 10800 = -2600; now is not before it, so
        // the event is left out.
        List<EventTypeV2Context> events = GetActiveEventsAtTime(SVTime.CurrentUnix(), 60 * 60 * 3);

        if (events != null)
        {
            for (int i = 0; i < events.Count; i++)
            {
                ProtoEventV2 protoEvent = events[i] != null ? events[i].ProtoEventV2 : null;
                // Weekly challenge events are never returned here, stripped ones are checked
                // again, and entries are taken in list order.
                if (protoEvent != null && !(protoEvent is ProtoWeeklyChallengeEventV2) &&
                    protoEvent.state != ProtoEventV2State.Stripped)
                {
                    return events[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the list of event manager that is configured to be active at a given time.
    /// </summary>
    /// <param name="time">The unix timestamp that returned events are active at</param>
    /// <param name="offsetSecondsFromExpireTime">An offset that allows to filter out events that are about to end</param>
    /// <param name="ignorePersistentEvents">ignore persistent events</param>
    /// <returns>the list of event managers for events that are active at time</returns>
    public List<EventTypeV2Context> GetActiveEventsAtTime(long time, long offsetSecondsFromExpireTime, bool ignorePersistentEvents = true)
    {
        List<EventTypeV2Context> events = new List<EventTypeV2Context>();
        if (_allEvents != null)
        {
            foreach (var eventEntry in _allEvents)
            {
                EventTypeV2Manager eventManager = eventEntry.Value;
                if (eventManager != null &&
                    eventManager != null &&
                    eventManager.Context != null)
                {
                    // Stripped events are left out whatever ignorePersistentEvents says.
                    if (eventManager.Context.ProtoEventV2.state == ProtoEventV2State.Stripped)
                    {
                        continue;
                    }
                    if (!ignorePersistentEvents || !eventManager.IsPersistent())
                    {
                        // The window is [StartTimestamp, EndTimestamp - offset). With start 100,
                        // end 500 and offset 50, times 100 through 449 match and 450 does not.
                        long endTime = eventManager.Context.EndTimestamp - offsetSecondsFromExpireTime;
                        if (time >= eventManager.Context.StartTimestamp && time < endTime)
                        {
                            // The as cast adds null for a context that is not an
                            // EventTypeV2Context, so callers check list entries for null.
                            events.Add(eventManager.Context as EventTypeV2Context);
                        }
                    }
                }
            }
        }
        return events;
    }

    public List<EventTypeV2Context> GetCurrentlyActiveEvents(bool includeStrippedEvents = false, bool ignorePersistentEvents = true)
    {
        // An offset of 0 keeps an event listed until its exact end timestamp.
        List<EventTypeV2Context> events = GetActiveEventsAtTime(SVTime.CurrentUnix(), 0, ignorePersistentEvents);
        if (events != null && !includeStrippedEvents)
        {
            // Walking from the end lets RemoveAt drop entries without shifting the ones not yet
            // visited; null entries are removed here too.
            for (int i = events.Count - 1; i >= 0; i--)
            {
                EventTypeV2Context eventContext = events[i];
                if (eventContext == null || eventContext.ProtoEventV2 == null || eventContext.ProtoEventV2.state == ProtoEventV2State.Stripped)
                {
                    events.RemoveAt(i);
                }
            }
        }
        return events;
    }

    public EventV2StateBase GetEventState(string eventID)
    {
        EventTypeV2Manager eventManager = GetEventManager(eventID);
        return eventManager != null ? eventManager.GetState() : null;
    }

    public T GetEventState<T>(string eventID) where T : EventV2StateBase
    {
        EventTypeV2Manager eventManager = GetEventManager(eventID);
        // The direct cast throws InvalidCastException when the current state is not a T; a null
        // state passes through as null.
        return eventManager != null ? (T)eventManager.GetState() : null;
    }

    public static EventV2StateBase GetEventStateStatic(string eventID)
    {
        return Instance != null ? Instance.GetEventState(eventID) : null;
    }

    public bool IsEventActiveForMe(string eventID)
    {
        EventTypeV2Manager eventManager = GetEventManager(eventID);
        // An event counts as active for the player only while its manager says so and its proto is
        // not Stripped; unknown ids give false.
        return eventManager != null ? eventManager.IsActiveForMe() && !IsEventStripped(eventManager) : false;
    }

    public static bool IsEventActiveForMeStatic(string eventID)
    {
        return Instance != null ? Instance.IsEventActiveForMe(eventID) : false;
    }

    public static object isEventActiveForMe(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("isEventV2ActiveForMe", args, "'Event000'");
        // (string)args[0] throws InvalidCastException for a non-string argument. A null argument
        // reaches GetEventManager, which logs, and the result is false.
        return IsEventActiveForMeStatic((string)args[0]);
    }

    /// <summary>
    /// True only when the manager, its context and its proto all exist and the proto state is
    /// Stripped; any missing link counts as not stripped.
    /// </summary>
    private bool IsEventStripped(EventTypeV2Manager manager)
    {
        ProtoEventV2 protoEventV2 = manager != null && manager.Context != null ? manager.Context.ProtoEventV2 : null;
        return protoEventV2 != null && protoEventV2.state == ProtoEventV2State.Stripped;
    }

    public bool IsEventActiveForAll(string eventID)
    {
        EventTypeV2Manager eventManager = GetEventManager(eventID);
        return eventManager != null ? eventManager.IsActiveForAll() && !IsEventStripped(eventManager) : false;
    }

    public static bool IsEventActiveForAllStatic(string eventID)
    {
        return Instance != null ? Instance.IsEventActiveForAll(eventID) : false;
    }

    public static object isEventActiveForAll(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("isEventV2ActiveForAll", args, "'Event000'");
        return IsEventActiveForAllStatic((string)args[0]);
    }
    
    public static object isAnyEventActive(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("isAnyEventActive", args, new string[]{});
        // Reads the instance's private dictionary directly; with no Instance the answer is false.
        if (Instance != null && Instance._allEvents != null)
        {
            foreach (var eventEntry in Instance._allEvents)
            {
                EventTypeV2Manager eventManager = eventEntry.Value;

                ProtoEventV2 protoEventV2 = eventManager != null && eventManager.Context != null ? eventManager.Context.ProtoEventV2 : null;

                // Counts an event only when it is non-persistent, active for all and not Stripped,
                // and stops at the first match; a missing context or proto excludes the event.
                if (eventManager != null && !eventManager.IsPersistent() && eventManager.IsActiveForAll() && protoEventV2 != null && protoEventV2.state != ProtoEventV2State.Stripped)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsEventOver(string eventID)
    {
        EventTypeV2Manager eventManager = GetEventManager(eventID);
        // Unlike the active checks, this does not consult the Stripped state.
        return eventManager != null ? eventManager.IsEventOver() : false;
    }

    public static bool IsEventOverStatic(string eventID)
    {
        return Instance != null ? Instance.IsEventOver(eventID) : false;
    }

    public static object isEventOver(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("isEventV2Over", args, "'Event000'");
        return IsEventOverStatic((string)args[0]);
    }
	
	 /// <summary>
	 /// Reads the proto database directly, so it works without an Instance. It returns 0 for a
	 /// missing proto or an empty startTimestamp, and 0 is also the default handed to
	 /// EvaluateOrDefault.
	 /// </summary>
	 public static long getEventV2StartTime(string eventID)
    {
        ProtoEventV2 eventProto = SVProtoDatabase.GetDataByTypeAndId<ProtoEventV2>(eventID);
        if(eventProto == null){ return 0; }
        if(!eventProto.startTimestamp.IsNullOrEmpty()){
            return eventProto.startTimestamp.EvaluateOrDefault(0L);
        }
        return 0;
    }
    public static object getEventV2StartTime(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("getEventV2StartTime", args, "'Event000'");
        return getEventV2StartTime((string)args[0]);
    }
	
	
    /// <summary>
    /// Mirrors getEventV2StartTime for endTimestamp, with the same 0 results.
    /// </summary>
    public static long getEventV2EndTime(string eventID)
    {
        ProtoEventV2 eventProto = SVProtoDatabase.GetDataByTypeAndId<ProtoEventV2>(eventID);
        if (eventProto == null) { return 0; }
        if (!eventProto.endTimestamp.IsNullOrEmpty())
        {
            return eventProto.endTimestamp.EvaluateOrDefault(0L);
        }
        return 0;
    }

    public static object getEventV2EndTime(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("getEventV2EndTime", args, "'Event000'");
        return getEventV2EndTime((string)args[0]);
    }

    /// <summary>
    /// Returns 0 for an unknown id, otherwise the proto's levelUnlock unchanged.
    /// </summary>
    public static int getEventV2LevelUnlock(string eventID)
    {
        ProtoEventV2 eventProto = SVProtoDatabase.GetDataByTypeAndId<ProtoEventV2>(eventID);
        if (eventProto == null) { return 0; }
        return eventProto.levelUnlock;
    }

    public static object getEventV2LevelUnlock(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("getEventV2LevelUnlock", args, "'Event000'");
        return getEventV2LevelUnlock((string)args[0]);
    }

    public static bool IsInEarlyAccessExperiment()
    {
        return false;
    }

    public bool IsEventEligibleForAll(string eventID)
    {
        EventTypeV2Manager eventManager = GetEventManager(eventID);
        // Eligibility is asked of the manager as is; stripped events are not filtered here.
        return eventManager != null ? eventManager.IsEligibleForAll() : false;
    }

    public static bool IsEventEligibleForAllStatic(string eventID)
    {
        return Instance != null ? Instance.IsEventEligibleForAll(eventID) : false;
    }

    public static object isEventEligibleForAll(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("isEventV2EligibleForAll", args, "'Event000'");
        return IsEventEligibleForAllStatic((string)args[0]);
    }

    public bool IsEventEligibleForMe(string eventID)
    {
        EventTypeV2Manager eventManager = GetEventManager(eventID);
        return eventManager != null ? eventManager.IsEligibleForMe() : false;
    }

    public static bool IsEventEligibleForMeStatic(string eventID)
    {
        return Instance != null ? Instance.IsEventEligibleForMe(eventID) : false;
    }

    public static object isEventEligibleForMe(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("isEventV2EligibleForMe", args, "'Event000'");
        return IsEventEligibleForMeStatic((string)args[0]);
    }

    public bool IsEventTutorialComplete(string eventID)
    {
        EventTypeV2Manager eventManager = GetEventManager(eventID);
        return eventManager != null ? eventManager.IsTutorialComplete() : false;
    }

    public static bool IsEventTutorialCompleteStatic(string eventID)
    {
        return Instance != null ? Instance.IsEventTutorialComplete(eventID) : false;
    }

    public static object isEventTutorialComplete(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("isEventV2TutorialComplete", args, "'Event000'");
        return IsEventTutorialCompleteStatic((string)args[0]);
    }

    public string GetEventStateName(string eventID)
    {
        EventTypeV2Manager eventManager = GetEventManager(eventID);
        // Unknown ids report UNDEFINED_STATE rather than null, so expressions get a string for
        // them.
        return eventManager != null ? eventManager.GetStateName() : EventV2StateBase.UNDEFINED_STATE;
    }

    public static string GetEventStateNameStatic(string eventID)
    {
        return Instance != null ? Instance.GetEventStateName(eventID) : EventV2StateBase.UNDEFINED_STATE;
    }

    public static string getEventStateName(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("getEventStateName", args, "eventId");
        return GetEventStateNameStatic((string)args[0]);
    }

    public static object getEventIsRewarding(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("getEventIsRewarding", args, "eventId");
        // The as cast turns a non-string argument into null, which the lookup rejects with a
        // logged error, so the result is false instead of an exception.
        string eventID = args[0] as string;

        // Goes through the static lookup, which returns null when no Instance exists.
        EventTypeV2Manager manager = GetEventManagerStatic(eventID);
        if (null != manager)
        {
            // Only a weekly challenge manager whose current state is its active state can answer
            // true; every other manager type or state gives false.
            WeeklyChallengeEventV2Manager weeklyChallengeEventManager = manager as WeeklyChallengeEventV2Manager;
            if (null != weeklyChallengeEventManager)
            {
                EventV2StateBase state = weeklyChallengeEventManager.GetState();
                if (null != state)
                {
                    WeeklyChallengeEventV2ActiveState stateAsWCActive = state as WeeklyChallengeEventV2ActiveState;
                    if (null != stateAsWCActive)
                    {
                        return stateAsWCActive.IsTimeForRewarding();
                    }
                }
            }
        }
        return false;
    }

    public static string GetEventStatsGenus(string eventID)
    {
        string genus = string.Empty;
        // Empty string when there is no Instance, the id is unknown, or the context is not an
        // EventTypeV2Context.
        EventTypeV2Context context = GetEventContextStatic(eventID) as EventTypeV2Context;
        if (context != null)
        {
            genus = context.GetStatsGenus();
        }
        return genus;
    }

    protected void Log(string message)
    {
    }

    protected void LogError(string message)
    {
    }
}
