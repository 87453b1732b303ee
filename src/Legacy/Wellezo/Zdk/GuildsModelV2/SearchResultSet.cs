/*
 * Reads one page of search results for any ILoadJson type T. Limit and offset are read as nullable
 * ints, and each resultSet entry is loaded as a T through DataModelHelpers.ListFromJsonOrDefault.
 */
namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System.Collections.Generic;
  
  public class SearchResultSet<T> : ILoadJson where T : ILoadJson, new() {

    public int? Limit;

    public List<T> ResultSet;

   public int? Offset;

    public bool LoadJson(object obj) {
      var dict = obj as Dictionary<string, object>;
      if (dict == null) {
        return false;
      }

      Limit = WellezoUtil.GetNullableInt32(dict, "limit");
		ResultSet = DataModelHelpers.ListFromJsonOrDefault<T>(WellezoUtil.GetList<object>(dict, "resultSet"));
      Offset = WellezoUtil.GetNullableInt32(dict, "offset");
      return true;
    }
   
  }
}
