using System;
using Legacy.Wellezo.Zdk.MarketV2Model;
using Service = Wellezo.Zdk.Services.Common.Market;

namespace Legacy.Wellezo.Zdk.MarketV2
{
    /// <summary>
    /// Calls on one market item. Without a session no call goes out and the answer is OFFLINE.
    /// </summary>
    public static class Item
    {
        /// <summary>
        /// Lists the item on the market; the answer holds the item as listed, with its id.
        /// </summary>
        public static void Create(MarketDataModel item, Action<CallbackArgs<MarketDataModel>> callback)
        {
            var args = new CallbackArgs<MarketDataModel>();
            if (DapiClientV2.Singleton.CurrentSessionObject == null)
            {
                args.Result = ErrorCode.OFFLINE;
            }
            else
            {
                MarketDataModel model;
                args.Result = DataModelHelpers.LoadJsonOrDefault(Service.Put(item.SaveJson()), out model) ? ErrorCode.SUCCESS : ErrorCode.ITEM_NOT_FOUND;
                args.ResponseContainer = new ResponseContainer<MarketDataModel> { Data = model };
            }
            if (callback != null)
            {
                callback(args);
            }
        }

        /// <summary>
        /// Buys quantity of the item as the signed-in player; the answer holds the item as it now is.
        /// </summary>
        public static void Buy(string marketId, int quantity, Action<CallbackArgs<MarketDataModel>> callback)
        {
            var args = new CallbackArgs<MarketDataModel>();
            WellezoUsersession session = DapiClientV2.Singleton.CurrentSessionObject;
            if (session == null)
            {
                args.Result = ErrorCode.OFFLINE;
            }
            else
            {
                var item = Service.Buy(marketId, quantity, session.PlayerId);
                MarketDataModel model;
                if (item != null && DataModelHelpers.LoadJsonOrDefault(item, out model))
                {
                    args.Result = ErrorCode.SUCCESS;
                    args.ResponseContainer = new ResponseContainer<MarketDataModel> { Data = model };
                }
                else
                {
                    args.Result = ErrorCode.ITEM_NOT_FOUND;
                }
            }
            if (callback != null)
            {
                callback(args);
            }
        }
    }
}
