using System;

/// <summary>
/// Marks an expression field whose float result must lie between min and max; defaultValue is the
/// value the check evaluates with when the expression is empty.
/// </summary>
public class ExpressionFloatRangeValidatorAttribute : Attribute
{
	public float min;
	public float max;
	public float defaultValue;

	public ExpressionFloatRangeValidatorAttribute(float min, float max, float defaultValue)
	{
		this.min = min;
		this.max = max;
		this.defaultValue = defaultValue;
	}
}
