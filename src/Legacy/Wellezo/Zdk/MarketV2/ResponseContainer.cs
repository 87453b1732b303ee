namespace Legacy.Wellezo.Zdk.MarketV2
{
    /// <summary>
    /// The typed payload of a market service reply.
    /// </summary>
    public class ResponseContainer<T> where T : ILoadJson, new()
    {
        public T Data;
    }
}
