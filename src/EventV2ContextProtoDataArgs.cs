/// <summary>
/// Pairs an event context with an arbitrary data object. Both are set once in the constructor and
/// exposed read-only.
/// </summary>
public class EventV2ContextProtoDataArgs
{
	#region properties

	public object Data { get { return _data; } }
	public IEventTypeV2Context Context { get { return _context; } }
	
	#endregion
	
	#region fields
	
	private object _data;
	private IEventTypeV2Context _context;
	
	#endregion
	
	#region constructors
	
	public EventV2ContextProtoDataArgs(IEventTypeV2Context context, object data)
	{
		_data = data; _context = context;
	}
	
	#endregion
}
