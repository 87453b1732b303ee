/*
 * Reads one guild currency transaction from a JSON-style dictionary. Amount, the date, the
 * resulting balance and Applied are overwritten by nullable lookups. The string fields pass their
 * current values as the fallback, so a missing key keeps the old text.
 */
namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System.Collections.Generic;
  
  public class GuildCurrencyTransactionDataModel : ILoadJson {
    public long? Amount;

    public string TargetPlayerId;

    public string TransactionId;

    public string TargetGuildId;

    public string TargetScope;

    public bool? Applied;

    public string Name;

    public string Comment;

    public long? TransactionDate;

    public long? ResultingBalance;
	

    public bool LoadJson(object obj) {
      var dict = obj as Dictionary<string, object>;
      if (dict == null) {
        return false;
      }

      Amount = WellezoUtil.GetNullableInt64(dict, "amount");
      TargetPlayerId = WellezoUtil.GetOrDefault(dict, "targetPlayerId", TargetPlayerId);
      // This key is read as "TransactionId" with a leading capital, so the source must use exactly
      // that casing for the id to load.
      TransactionId = WellezoUtil.GetOrDefault(dict, "TransactionId", TransactionId);
      TargetGuildId = WellezoUtil.GetOrDefault(dict, "targetGuildId", TargetGuildId);
      TargetScope = WellezoUtil.GetOrDefault(dict, "targetScope", TargetScope);
      Applied = WellezoUtil.GetNullableBoolean(dict, "applied");
      Name = WellezoUtil.GetOrDefault(dict, "name", Name);
      Comment = WellezoUtil.GetOrDefault(dict, "comment", Comment);
      // TransactionDate is kept as the raw 64-bit number, with no unit conversion here.
      TransactionDate = WellezoUtil.GetNullableInt64(dict, "transactionDate");
      ResultingBalance = WellezoUtil.GetNullableInt64(dict, "resultingBalance");
      return true;
    }

   
  }
}
