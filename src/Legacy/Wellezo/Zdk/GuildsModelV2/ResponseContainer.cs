namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System.Collections.Generic;

  /// <summary>
  /// The typed payload of a guild service reply: a single object (SingleItem) or a list of them
  /// (ListOfItems), as the call returns.
  /// </summary>
  public class ResponseContainer<T> where T : ILoadJson, new() {
    public T SingleItem;

    public List<T> ListOfItems;

    /// <summary>
    /// A list payload fills ListOfItems; anything else is loaded as SingleItem. Null where the
    /// payload does not fit T.
    /// </summary>
    public static ResponseContainer<T> FromJson(object data) {
      var container = new ResponseContainer<T>();
      var list = data as List<object>;
      if (list != null) {
        container.ListOfItems = DataModelHelpers.ListFromJsonOrDefault<T>(list);
        return container.ListOfItems != null ? container : null;
      }
      return DataModelHelpers.LoadJsonOrDefault(data, out container.SingleItem) ? container : null;
    }
  }
}
