using System;

/// <summary>
/// Marks a float field that must lie between min and max, both included.
/// </summary>
public class FloatRangeValidatorAttribute : Attribute
{
	public float min;
	public float max;

	public FloatRangeValidatorAttribute(float min, float max)
	{
		this.min = min;
		this.max = max;
	}
}
