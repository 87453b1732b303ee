using System;

/// <summary>
/// Marks a field that holds a resource path; the validator reports a missing resource with this
/// severity.
/// </summary>
public class ResourcePathValidatorAttribute : Attribute
{
	public DataValidatorProblemSeverity severity;

	public ResourcePathValidatorAttribute(DataValidatorProblemSeverity severity = DataValidatorProblemSeverity.Warning)
	{
		this.severity = severity;
	}
}
