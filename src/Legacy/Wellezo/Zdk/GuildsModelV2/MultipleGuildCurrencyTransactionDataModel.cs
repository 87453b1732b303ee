/*
 * Unwraps a nested reply to reach a list of guild currency transactions. Only the first entry of
 * the "objects" list is read, and its "object" list is loaded item by item as
 * GuildCurrencyTransactionDataModel.
 */
namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System;
  using System.Collections.Generic;
  using Legacy.Wellezo.Zdk.GuildsModelV2;

  public class MultipleGuildCurrencyTransactionDataModel : ILoadJson {
    public List<GuildCurrencyTransactionDataModel> Transactions;


    public bool LoadJson(object obj) {
      var dict = obj as Dictionary<string, object>;
      if (dict == null)
        return false;

	  var objectList = WellezoUtil.GetList<object>(dict, "objects");
      // An absent or empty objects list returns false and leaves Transactions unchanged, and so
      // does a first entry that isn't a dictionary. Entries after the first are never read.
      if ((objectList == null) || (objectList.Count < 1) )
        return false;

	  var listEntry = objectList[0] as Dictionary<string, object>;
      if (listEntry == null)
        return false;

      Transactions = DataModelHelpers.ListFromJsonOrDefault<GuildCurrencyTransactionDataModel>(WellezoUtil.GetList<object>(listEntry, "object"));
      return true;
    }
  }
}
