using System;
using System.Collections.Generic;

/// <summary>
/// Fisher-Yates shuffle of a list or array in place.
/// </summary>
public static class Shuffle
{
	private static readonly Random _random = new Random();

	public static void InPlaceShuffle<T>(IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = _random.Next(i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}
}
