/// <summary>
/// Final state of an event: it reports neither active-for-me nor active-for-all, while tutorial
/// completion keeps the base default of true. Only a normal entry starts the cleanup, using the
/// proto's CleanupDialog; restoring from storage and exiting do nothing. MinCleanUpCoinsAmount is
/// 100 unless overridden.
/// </summary>
public abstract class EventV2EndState<TriggerType, ContextType> : EventV2State<TriggerType, ContextType> where ContextType : class, IEventTypeV2Context
{
    protected EventV2EndState() { }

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

    public virtual int MinCleanUpCoinsAmount
    {
        get { return 100; }
    }

    protected override void DoEnteringFromStorage()
    {
    }

    protected override void DoEntering()
    {
        //Initiate clean up of event
        CleanUpManager.InitiateCleanUp(_context.ProtoEventV2.CleanupDialog, inventoryKey: null);
    }

    protected override void DoExiting()
    {
    }
}
