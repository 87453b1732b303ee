/*
 * Describes one hire choice for a forager: a duration in seconds and a cost, plus old cost,
 * discount and a state that parsing leaves at their defaults. ParseMultiple passes the text to
 * ObjectValueParser with ';' and ',' as separators and casts each returned object to this type.
 */
using System;
using Wellezo.Core.Util;

public class HirableForagerHireOption : IValueParser
{
	public int DurationSeconds;
	public int Cost;
	public int OldCost;
	public int Discount;
	public HirableForagerHireOptionState State = HirableForagerHireOptionState.RegularHire;
	public HirableForagerHireOption() {}
	public HirableForagerHireOption(int inDuration, int inCost, int inOldCost, int inDiscount, HirableForagerHireOptionState inState)
	{
		this.DurationSeconds = inDuration;
		this.Cost = inCost;
		this.OldCost = inOldCost;
		this.Discount = inDiscount;
		this.State = inState;
	}

	public static HirableForagerHireOption[] ParseMultiple(string unparsedHireOptions)
	{
		object[] parsedHireOptions = ObjectValueParser.Parse(typeof(HirableForagerHireOption), unparsedHireOptions, ";", ",");

		return Array.ConvertAll<object, HirableForagerHireOption>(parsedHireOptions, (item) => (HirableForagerHireOption)item);
	}

	/// <summary>
	/// Accepts exactly two values, duration then cost; any other count or a non-integer returns
	/// false. Because TryParse writes straight into the fields, a failure leaves earlier fields set
	/// and the failing field at 0.
	/// </summary>
	public bool Parse(string[] unparsedValues)
	{
		if (unparsedValues.Length != 2) return false;

		if (!int.TryParse(unparsedValues[0], out this.DurationSeconds)) {
			return false;
		}

		if (!int.TryParse(unparsedValues[1], out this.Cost)) {
			return false;
		}

		return true;
	}
}
