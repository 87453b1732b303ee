/// <summary>
/// Models an event that is running for everyone but that the player has not joined: it reports
/// active-for-all, not active-for-me, and tutorial not complete. Both entry paths call
/// RegisterHandlers once, guarded by registeredHandlers. DoExiting unregisters and clears the flag,
/// so the next entry registers again. Overrides of RegisterHandlers need to call the base to set
/// the flag. StartEventIfEligible calls OnStartEvent only when a manager exists and reports the
/// player eligible.
/// </summary>
public abstract class EventV2ActiveForAllState<TriggerType, ContextType> : EventV2State<TriggerType, ContextType> where ContextType : class, IEventTypeV2Context
{
    protected EventV2ActiveForAllState()
    {
    }

    bool registeredHandlers = false;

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
            return true;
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

        if (!registeredHandlers)
        {
            RegisterHandlers();
        }
    }

    protected override void DoEntering()
    {
        Log("DoEntering()");

        if (!registeredHandlers)
        {
            RegisterHandlers();
        }
    }

    protected override void DoExiting()
    {
        Log("DoExiting()");

        // The flag is reset here, so if this state object is entered again, RegisterHandlers
        // runs again.
        UnregisterHandlers();
        registeredHandlers = false;
    }

    protected virtual void RegisterHandlers()
    {
        registeredHandlers = true;
    }

    protected virtual void UnregisterHandlers()
    {
    }

    public virtual void StartEventIfEligible()
    {
        if (_manager != null && _manager.IsEligibleForMe())
        {
            OnStartEvent();
        }
    }

    /// <summary>
    /// Transition from ActiveForAll to ActiveForMe
    /// </summary>
    protected virtual void OnStartEvent()
    {
    }
}
