using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.MarketV2Model;
using Service = Wellezo.Zdk.Services.Common.Market;

namespace Legacy.Wellezo.Zdk.MarketV2
{
    /// <summary>
    /// Reads of the market service. Without a session no call goes out and the answer is OFFLINE.
    /// </summary>
    public static class Fetch
    {
        /// <summary>
        /// The items the given players listed.
        /// </summary>
        public static void PlayerMarketItems(List<string> ownerIds, Action<CallbackArgs<PlayerMarketItemsDataModel>> callback)
        {
            var args = new CallbackArgs<PlayerMarketItemsDataModel>();
            if (DapiClientV2.Singleton.CurrentSessionObject == null)
            {
                args.Result = ErrorCode.OFFLINE;
            }
            else
            {
                var data = new PlayerMarketItemsDataModel();
                data.LoadJson(new Dictionary<string, object> { { "items", Service.ItemsOf(ownerIds) } });
                args.Result = ErrorCode.SUCCESS;
                args.ResponseContainer = new ResponseContainer<PlayerMarketItemsDataModel> { Data = data };
            }
            if (callback != null)
            {
                callback(args);
            }
        }
    }
}
