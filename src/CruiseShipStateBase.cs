using Solid.State;

/// <summary>
/// A state of the cruise ship's machine: it gets the player's cruise context, the machine and the
/// manager when entered, and tells whether the player is on a cruise in it.
/// </summary>
public abstract class CruiseShipStateBase : ISolidState
{
	protected CruiseShipContext _context;
	protected SolidMachine<CruiseShipTrigger> _machine;
	protected CruiseShipManager _manager;

	public abstract bool IsActiveForMeState { get; }
	public abstract bool IsActiveForAllState { get; }

	/// <summary>
	/// The cruise's server data is loaded and the service is on, so the state may act on it.
	/// </summary>
	protected bool CanDoStateChanges
	{
		get
		{
			return _manager != null && _manager.MyCruiseShipDAO != null && _manager.MyCruiseShipDAO.Initialized && !CruiseShipManager.IsServiceOff();
		}
	}

	public void Entering(object context)
	{
		Bind(context);
		DoEntering();
	}

	public void EnteringFromStorage(object context)
	{
		Bind(context);
		DoEnteringFromStorage();
	}

	public void Exiting(object context)
	{
		DoExiting();
	}

	private void Bind(object context)
	{
		_context = context as CruiseShipContext;
		_machine = _context != null ? _context.Machine : null;
		_manager = CruiseShipManager.Instance;
	}

	protected virtual void DoEntering()
	{
	}

	protected virtual void DoEnteringFromStorage()
	{
	}

	protected virtual void DoExiting()
	{
	}

	protected void Log(string format, params object[] args)
	{
		CruiseShipManager.Log(GetType().Name + ": " + format, args);
	}

	protected void Error(string format, params object[] args)
	{
		CruiseShipManager.Error(GetType().Name + ": " + format, args);
	}
}
