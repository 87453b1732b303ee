namespace Legacy.Wellezo.Zdk.MarketV2Model
{
    /// <summary>
    /// Whether a market item can still be acted on.
    /// </summary>
    public enum MarketV2ItemState
    {
        ACTIVE,
        CLOSED
    }
}
