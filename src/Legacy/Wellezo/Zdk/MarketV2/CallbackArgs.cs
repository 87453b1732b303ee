using Legacy.Wellezo.Zdk.MarketV2Model;

namespace Legacy.Wellezo.Zdk.MarketV2
{
    /// <summary>
    /// What a market service call answered: how it ended and its payload.
    /// </summary>
    public class CallbackArgs<T> where T : ILoadJson, new()
    {
        public ErrorCode Result;
        public ResponseContainer<T> ResponseContainer;
    }
}
