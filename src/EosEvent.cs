using System.Collections.Generic;

/// <summary>
/// An experiment event (a view or a result) waiting to be logged to the experiment service, with
/// the experiment's event payload and the caller's attributes.
/// </summary>
public class EosEvent
{
	private readonly string _payload;
	private readonly Dictionary<string, object> _attributes;

	public EosEvent(string experimentName, EosEventType type, string payload, Dictionary<string, object> attributes)
	{
		ExperimentName = experimentName;
		Type = type;
		_payload = payload;
		_attributes = attributes;
	}

	public string ExperimentName { get; private set; }
	public EosEventType Type { get; private set; }

	/// <summary>
	/// The event as the service logs it: experiment, type ("view" or "result"), payload and
	/// attributes, the last two only when set.
	/// </summary>
	public Dictionary<string, object> ToLogData()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["experiment"] = ExperimentName;
		data["type"] = (Type == EosEventType.Result) ? "result" : "view";
		if (_payload != null)
		{
			data["eventPayload"] = _payload;
		}
		if (_attributes != null && _attributes.Count > 0)
		{
			data["attributes"] = _attributes;
		}
		return data;
	}
}
