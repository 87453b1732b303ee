using System;

/// <summary>
/// Marks an expression field whose int result must lie between min and max; defaultValue is the
/// value the check evaluates with when the expression is empty.
/// </summary>
public class ExpressionIntRangeValidatorAttribute : Attribute
{
	public int min;
	public int max;
	public int defaultValue;

	public ExpressionIntRangeValidatorAttribute(int min, int max, int defaultValue)
	{
		this.min = min;
		this.max = max;
		this.defaultValue = defaultValue;
	}
}
