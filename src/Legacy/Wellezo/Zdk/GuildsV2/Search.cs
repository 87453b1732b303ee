using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Service = Wellezo.Zdk.Services.Common.GuildsV2;

namespace Legacy.Wellezo.Zdk.GuildsV2
{
	/// <summary>
	/// Club search by name (every club where wildcard), filtered by field values and numeric ranges,
	/// in the given order, one page (offset, limit) at a time.
	/// </summary>
	public static class Search
	{
		public static void SearchByGuildName(string name, bool wildcard, string prefix, int? offset, int? limit,
			Dictionary<string, string> searchParameters, Dictionary<string, CustomRange> customRanges,
			List<SortCriteria> sortCriteria, string searchId, Callback<SearchResultSet<GuildDataModel>> callback)
		{
			Dictionary<string, long[]> ranges = customRanges == null ? null
				: customRanges.ToDictionary(p => p.Key, p => new[] { p.Value.Min, p.Value.Max });
			List<KeyValuePair<string, bool>> order = sortCriteria == null ? null
				: sortCriteria.Select(s => new KeyValuePair<string, bool>(s.Key, s.Descending)).ToList();
			GuildsV2Call.Send(self => Service.Search(name, wildcard, offset, limit, searchParameters, ranges, order), callback);
		}
	}
}
