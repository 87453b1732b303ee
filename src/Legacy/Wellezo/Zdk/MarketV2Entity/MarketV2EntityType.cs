namespace Legacy.Wellezo.Zdk.MarketV2Entity
{
    /// <summary>
    /// The kind of game entity a market item carries, stored by number under the entity's
    /// "entityType" key, where a social entity reads the same number (0 a gift, 1 a request, 2 an
    /// invite reward); the values run from 0 without gaps, so each can index an array of per-kind
    /// tables.
    /// </summary>
    public enum MarketV2EntityType
    {
        SocialGift = 0,
        SocialRequest = 1,
        InviteReward = 2,
        SocialBoost = 3,
        CruiseShipOrder = 4,
        Invalid = 5
    }
}
