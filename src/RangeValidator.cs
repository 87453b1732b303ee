using System;

/// <summary>
/// Marks a range field (min and max) whose bounds the validator checks as the given number type.
/// </summary>
public class RangeValidator : Attribute
{
	public enum RangeType
	{
		intType,
		floatType
	}

	public RangeType rangeType;

	public RangeValidator(RangeType rangeType)
	{
		this.rangeType = rangeType;
	}
}
