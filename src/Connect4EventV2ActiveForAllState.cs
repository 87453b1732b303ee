/// <summary>
/// A Connect 4 event is open: the player starts it from its intro message.
/// </summary>
public class Connect4EventV2ActiveForAllState : EventV2ActiveForAllState<Connect4EventV2Manager.Trigger, Connect4EventV2Manager.EventContext>
{
	protected override void RegisterHandlers()
	{
		base.RegisterHandlers();
		SVGameNotifications.PeriodicUpdate9Sec += CheckEnd;
	}

	protected override void UnregisterHandlers()
	{
		SVGameNotifications.PeriodicUpdate9Sec -= CheckEnd;
	}

	private void CheckEnd()
	{
		if (SVTime.CurrentUnix() >= _context.EndTimestamp)
		{
			_machine.Trigger(Connect4EventV2Manager.Trigger.EndEvent);
		}
	}

	protected override void OnStartEvent()
	{
		_machine.Trigger(Connect4EventV2Manager.Trigger.StartEvent);
	}
}
