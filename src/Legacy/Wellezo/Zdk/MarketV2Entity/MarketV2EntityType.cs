namespace Legacy.Wellezo.Zdk.MarketV2Entity
{
    /// <summary>
    /// The kind of game entity a market item carries, stored by number in the item's JSON; the
    /// values run from 0 without gaps, so each can index an array of per-kind tables.
    /// </summary>
    public enum MarketV2EntityType
    {
        Invalid = 0,
        SocialGift = 1,
        SocialRequest = 2,
        InviteReward = 3,
        SocialBoost = 4,
        CruiseShipOrder = 5
    }
}
