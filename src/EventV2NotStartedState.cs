/// <summary>
/// Waits for an event to become eligible for everyone, then hands off to ActivateForAll, which
/// subclasses implement as the transition. While this state is current, a 9-second periodic
/// notification runs ActivateForAllIfStartable. Entering subscribes it and exiting removes it, and
/// the two must stay paired, since a second += on the same handler makes it run twice per tick. A
/// restore from storage also checks once right away, so an event that is already eligible moves on
/// without waiting for the first tick.
/// </summary>
public abstract class EventV2NotStartedState<TriggerType, ContextType> : EventV2State<TriggerType, ContextType> where ContextType : class, IEventTypeV2Context
{
    protected EventV2NotStartedState()
    {
    }

    public override bool IsActiveForMeState
    {
        get
        {
            return false;
        }
    }

    public override bool IsActiveForAllState
    {
        get
        {
            return false;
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
        Log("DoEnteringFromStorage()");

        RegisterHandlers();

        ActivateForAllIfStartable();
    }

    protected override void DoEntering()
    {
        Log("DoEntering()");

        RegisterHandlers();
    }

    protected override void DoExiting()
    {
        Log("DoExiting()");

        UnregisterHandlers();
    }

    protected virtual void RegisterHandlers()
    {
        SVGameNotifications.PeriodicUpdate9Sec += ActivateForAllIfStartable;
    }

    protected virtual void UnregisterHandlers()
    {
        SVGameNotifications.PeriodicUpdate9Sec -= ActivateForAllIfStartable;
    }

    protected virtual void ActivateForAllIfStartable()
    {
        if (_manager != null && _manager.IsEligibleForAll())
        {
            //transition to the next state
            ActivateForAll();
        }
    }

    protected abstract void ActivateForAll();
}
