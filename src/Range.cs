using System;

/// <summary>
/// A range of content values from Min to Max (field 1 and 2 of its message). Nothing checks that
/// Min does not exceed Max.
/// </summary>
[global::ProtoBuf.ProtoContract]
public class Range<T> where T : IComparable<T>
{
	[global::ProtoBuf.ProtoMember(1)]
	public T Min { get; set; }

	[global::ProtoBuf.ProtoMember(2)]
	public T Max { get; set; }

	public Range()
	{
	}

	public Range(T min, T max)
	{
		Min = min;
		Max = max;
	}

	/// <summary>A copy of other.</summary>
	public Range(Range<T> other) : this(other.Min, other.Max)
	{
	}

	/// <summary>Whether either bound is above value.</summary>
	public bool HasValuesGreaterThan(T value)
	{
		return Min.CompareTo(value) > 0 || Max.CompareTo(value) > 0;
	}

	/// <summary>Lowers Max to max where it is above it, and Min with it where Min would pass the new Max.</summary>
	public void ClampDownMax(T max)
	{
		if (Max.CompareTo(max) > 0)
		{
			Max = max;
		}
		if (Min.CompareTo(Max) > 0)
		{
			Min = Max;
		}
	}
}
