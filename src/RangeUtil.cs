/// <summary>Random values from content ranges.</summary>
public static class RangeUtil
{
	/// <summary>A random value from Min up to (not including) Max.</summary>
	public static float GetRandom(Range<float> range)
	{
		return UnityEngine.Random.Range(range.Min, range.Max);
	}

	/// <summary>A random whole number from Min to Max, both included.</summary>
	public static int GetRandomInclusive(this Range<int> range)
	{
		return UnityEngine.Random.Range(range.Min, range.Max + 1);
	}
}
