using System.Collections.Generic;

/// <summary>
/// One experiment's assignment from the experiment service: the variant, the variant's variables
/// and the payload that goes back with the experiment's events. SerializableData is the form kept
/// in the player prefs, which the dictionary constructor reads back.
/// </summary>
public class EosExperiment
{
	private const string kNameKey = "name";
	private const string kVariantKey = "variant";
	private const string kVariablesKey = "variables";
	private const string kEventPayloadKey = "eventPayload";

	public string experimentName;
	public string variant;
	public Dictionary<string, object> variables;
	public string eventPayload;

	public EosExperiment(string experimentName, string variant, Dictionary<string, object> variables, string eventPayload)
	{
		this.experimentName = experimentName;
		this.variant = variant;
		this.variables = variables;
		this.eventPayload = eventPayload;
	}

	public EosExperiment(Dictionary<string, object> data)
	{
		experimentName = data.GetOrDefault(kNameKey, (string)null);
		variant = data.GetOrDefault(kVariantKey, (string)null);
		variables = data.GetOrDefault(kVariablesKey, (Dictionary<string, object>)null);
		eventPayload = data.GetOrDefault(kEventPayloadKey, (string)null);
	}

	/// <summary>
	/// An experiment counts once it has a variant.
	/// </summary>
	public bool isValid
	{
		get { return !string.IsNullOrEmpty(variant); }
	}

	public Dictionary<string, object> SerializableData
	{
		get
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data[kNameKey] = experimentName;
			data[kVariantKey] = variant;
			if (variables != null)
			{
				data[kVariablesKey] = variables;
			}
			if (eventPayload != null)
			{
				data[kEventPayloadKey] = eventPayload;
			}
			return data;
		}
	}
}
