/*
 * Handles the cleanup after a cruise: on a fresh entry or one from storage, it opens the cruise's
 * cleanup dialog when there is a cruise, finalizes the shared context, then at once resets the
 * outer machine; leaving clears the ship variant.
 */
using Legacy.Wellezo.Zdk.LambdaModel;


public class CruiseShipCleanupState : CruiseShipStateBase
{
    public CruiseShipCleanupState() : base() {}

    /// <summary>
    /// Neither active flag is set during cleanup.
    /// </summary>
    public override bool IsActiveForMeState
    {
        get { return false; }
    }

    public override bool IsActiveForAllState
    {
        get { return false; }
    }

    protected override void DoEntering()
    {
        CommonEnter();
    }

    protected override void DoEnteringFromStorage()
    {
        CommonEnter();
    }

    private void CommonEnter()
    {
        CleanUp();

        _machine.Trigger(CruiseShipTrigger.Reset);
    }

    protected override void DoExiting()
    {
        SVAssetManager.SetCruiseShipVariant(string.Empty);
    }

    private void CleanUp()
    {
        if (_context != null)
        {
            if (_context.CurrentCruise != null)
            {
                CleanUpManager.InitiateCleanUp(_context.CurrentCruise.Data.cleanupDialog);
            }

            _context.FinalizeContextForCruiseEnd();
        }
    }
}
