namespace Legacy.Wellezo.Zdk.GuildsV2
{
	/// <summary>
	/// One key of a club search's order: a club field, meta key or currency, highest first where
	/// descending.
	/// </summary>
	public class SortCriteria
	{
		public string Key;
		public bool Descending;

		public SortCriteria(string key, bool descending)
		{
			Key = key;
			Descending = descending;
		}
	}
}
