/// <summary>
/// View model of a Connect 4 event's order board. It is initialized with the event's context,
/// which its offers read through getEventContext.
/// </summary>
public class Connect4EventV2_OrderBoardViewModel : ViewModelBase
{
	private Connect4EventV2Manager.EventContext _eventContext;

	public Connect4EventV2Manager.EventContext getEventContext
	{
		get { return _eventContext; }
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (models != null && models.Length > 0)
		{
			_eventContext = models[0] as Connect4EventV2Manager.EventContext;
		}
	}
}
