namespace Legacy.Wellezo.Zdk.GuildsV2
{
	/// <summary>
	/// The inclusive bounds a club search puts on one numeric field, meta key or currency.
	/// </summary>
	public class CustomRange
	{
		public long Min;
		public long Max;

		public CustomRange(long min, long max)
		{
			Min = min;
			Max = max;
		}
	}
}
