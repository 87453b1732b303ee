namespace Legacy.Wellezo.Zdk.MarketV2Model
{
    /// <summary>
    /// How a market service call ended.
    /// </summary>
    public enum ErrorCode
    {
        SUCCESS,
        OFFLINE,
        ITEM_NOT_FOUND
    }
}
