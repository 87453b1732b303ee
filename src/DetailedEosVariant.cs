using System.Collections.Generic;

/// <summary>
/// One variant of a DetailedEosExperiment: its name, description and variables.
/// </summary>
public class DetailedEosVariant
{
	public string variantName;
	public string description;
	public Dictionary<string, object> variables;
}
