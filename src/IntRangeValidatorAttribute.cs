using System;

/// <summary>
/// Marks an int field that must lie between min and max, both included.
/// </summary>
public class IntRangeValidatorAttribute : Attribute
{
	public int min;
	public int max;

	public IntRangeValidatorAttribute(int min, int max)
	{
		this.min = min;
		this.max = max;
	}
}
