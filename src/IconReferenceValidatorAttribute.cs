using System;

/// <summary>
/// Marks a field that names an icon; the validator reports a missing icon with this severity.
/// </summary>
public class IconReferenceValidatorAttribute : Attribute
{
	public DataValidatorProblemSeverity severity;

	public IconReferenceValidatorAttribute(DataValidatorProblemSeverity severity = DataValidatorProblemSeverity.Warning)
	{
		this.severity = severity;
	}
}
