"""The economy part's content records (see make_protodb.py for how to write them)."""

STRINGS = {
    # Sea trading: the trading server's create and buy paths (app id, player id, offer id), fetch
    # limits, and the sale slots the player starts with.
    "TradingCreateUrl": "auctions/app/{0}/player/{1}/market/{2}",
    "TradingBuyUrl": "auctions/app/{0}/player/{1}/market/{2}/buy",
    "UseUnityWebForAuction": "0",
    "TradingFetchOffersLimit": "20",
    "TradingFetchOffersCooldown": "60",
    "SeafaringUnlockLevel": "1",
    "SeafaringInitialOfferSlots": "2",
    "SeafaringDefaultTradePct": "100",
    "SeafaringRandomOfferTime": "1",
    "SeafaringDailyBuyLimit": "20",
    "NPCSellerMultiplier": "1",
}

RECORDS = [
    # The player's sea trading sale slots.
    record("seafaring_slot_1", "ProtoSeafaringOffer"),
    record("seafaring_slot_2", "ProtoSeafaringOffer"),
]
