// Stands in for the maker's SDK read-only dictionary view (Wellezo.Core.Util.ReadOnlyDictionary).
using System.Collections.Generic;

namespace Wellezo.Core.Util
{
	public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
	{
		public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
		{
		}
	}
}
