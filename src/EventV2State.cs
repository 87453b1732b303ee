/*
 * Base for event states driven by a SolidMachine. Each Entering, EnteringFromStorage and Exiting
 * call stores the context, its machine and the event's manager, then runs the matching Do hook
 * only when context and machine are set. Subclasses override the Do hooks and read _context,
 * _machine and _manager from them.
 */
using Solid.State;

public abstract class EventV2State<TriggerType, ContextType> : EventV2StateBase, ISolidState where ContextType : class, IEventTypeV2Context
{
    protected SolidMachine<TriggerType> _machine;
    protected ContextType _context;

    protected EventTypeV2Manager _manager;

    protected EventV2State()
    {
    }


    protected virtual void DoEnteringFromStorage() { }

    protected virtual void DoEntering() { }

    protected virtual void DoExiting() { }


    // Interface

    protected bool isContextValid(string action)
    {
        if (_context == null)
        {
            Log("Context not set for " + action);
            return false;
        }
        else if (_machine == null)
        {
            Log("State Machine not set for " + action);
            return false;
        }

        return true;
    }

    public void EnteringFromStorage(object context)
    {
        // The context is dereferenced for Machine and ID before isContextValid runs, so callers
        // must pass a non-null ContextType, and EventV2Manager.Instance must already exist.
        // _manager is null for an unknown id and is not checked here.
        _context = context as ContextType;
        _machine = _context.Machine as SolidMachine<TriggerType>;
        _manager = EventV2Manager.Instance.GetEventManager(_context.ID);

        if (!isContextValid("EnteringFromStorage"))
            return;

        DoEnteringFromStorage();
    }

    public void Entering(object context)
    {
        _context = context as ContextType;
        _machine = _context.Machine as SolidMachine<TriggerType>;
        _manager = EventV2Manager.Instance.GetEventManager(_context.ID);

        if (!isContextValid("Entering"))
            return;

        DoEntering();
    }

    public void Exiting(object context)
    {
        _context = context as ContextType;
        _machine = _context.Machine as SolidMachine<TriggerType>;
        _manager = EventV2Manager.Instance.GetEventManager(_context.ID);

        if (!isContextValid("Exiting"))
            return;

        DoExiting();
    }

    protected void Log(string message)
    {
    }
}
