using System.Collections.Generic;

namespace StreamingScrollPanelListExtension
{
	/// <summary>List helpers for the paged scroll lists.</summary>
	public static class ListExtension
	{
		/// <summary>
		/// Up to count items from index on; an index or count past the end gives a shorter (or
		/// empty) list instead of an error.
		/// </summary>
		public static List<T> GetRangeSafe<T>(this List<T> list, int index, int count)
		{
			if (list == null || index >= list.Count || count <= 0)
			{
				return new List<T>();
			}
			index = System.Math.Max(0, index);
			return list.GetRange(index, System.Math.Min(count, list.Count - index));
		}
	}
}
