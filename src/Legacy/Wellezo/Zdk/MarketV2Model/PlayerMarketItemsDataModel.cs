namespace Legacy.Wellezo.Zdk.MarketV2Model
{
    using System.Collections.Generic;

    /// <summary>
    /// The market items listed by the players asked for, under "items".
    /// </summary>
    public class PlayerMarketItemsDataModel : ILoadJson
    {
        public List<MarketDataModel> AllItems;

        public bool LoadJson(object obj)
        {
            var dict = obj as Dictionary<string, object>;
            if (dict == null)
            {
                return false;
            }
            AllItems = DataModelHelpers.ListFromJsonOrDefault<MarketDataModel>(dict.GetList<object>("items"));
            return AllItems != null;
        }
    }
}
