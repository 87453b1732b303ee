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
    # Returning players: one daily drip a flow, no quest flow.
    "RUXNumMaxCanStartDailyDripExperience": "1",
    "RUXNumMaxCanStartQuestExperience": "0",
    "RUXNumQuestUntilReactivate": "0",
    "RUXOrderboardReplacementRatio": "0",
    "RUXQuestID": "",
    # Watch to earn: from level 1, the ad slots of the game board (the projector's reward wheel)
    # and the quests, 4 spins a day on the board's wheel, the deck that picks the slot a spin wins.
    "WatchToEarnLevelGate": "1",
    "WatchToEarnMinMemorySize": "0",
    "W2EUnityBSlotIdAndroid": "rewardedVideo_board",
    "W2EUnityQSlotIdAndroid": "rewardedVideo_quest",
    "W2EGBViews": "4",
    "W2EGameDeck": "w2e_wheel_deck",
    "TimerGrantSeconds": "-1",
}

EXPRESSIONS = {
    # A returning player is one whom the experiment service puts in the lapser experience; the
    # daily drip then runs for 5 days.
    "RUXLapsedExpression": "'tt_rux_lapser_experience 1 getEOSExperimentVariantAsInt () 0 >",
    "RUXNumDaysActiveLapsed": "5",
    "RUXNumDaysActiveLTL": "5",
    "RUXDripEnabledLapsed": "true",
    "RUXDripEnabledLTL": "false",
    "RUXQuestsEnabledLapsed": "false",
    "RUXQuestsEnabledLTL": "false",
}

RECORDS = [
    # The player's sea trading sale slots.
    record("seafaring_slot_1", "ProtoSeafaringOffer"),
    record("seafaring_slot_2", "ProtoSeafaringOffer"),
    # The trading tutorial's apple (TradeSellDialog.FTUE_ITEM_ID), given to a player whose boathouse
    # has nothing to sell: 1 to 5 of it go up at a time, at 1 to 10 coins each (its value, 5, first).
    record("Apple_01", "ProtoInventoryItem", icon="icon_apple", showInBarn=True, offerPrice=5,
           minSeafaringAmount=1, maxSeafaringAmount=5, minSeafaringPrice=1, maxSeafaringPrice=10),
    # The pineapples that the trading board's tutorial offers (TradeBuyPanel.PerformFetch), two at
    # its value each.
    record("Pineapple", "ProtoInventoryItem", icon="icon_pineapple", showInBarn=True, offerPrice=4,
           minSeafaringAmount=1, maxSeafaringAmount=5, minSeafaringPrice=1, maxSeafaringPrice=8),

    # The merchant's stand on the farm (a scene object): it asks for wheat and corn, one an offer,
    # and pays their offer price and xp with half as much again in coins and as much again in xp.
    record("merchant_stand", "ProtoMerchant", prefab="Entities/Merchant", icon="icon_merchant_stand",
           levelUnlock=1, maxOffers=2, activeSeconds=600, waitSeconds=5, goldBonusMultiplier=1.5,
           xpBonusMultiplier=2,
           sources=[{"merchantId": "merchant_stand", "itemId": "wheat", "chance": 1},
                    {"merchantId": "merchant_stand", "itemId": "corn", "chance": 1}]),

    # The daily treasure chest (the scene's DailyTreasureChest spawns it a day after the last was
    # opened): coins, xp and a prize box.
    record("daily_treasure_chest", "ProtoTreasureChest", prefab="Entities/TreasureChest",
           lootTableId="DailyTreasureChest_loot"),
    record("DailyTreasureChest_loot", "ProtoLootTable",
           fixedDrops=[{"item": "coins", "amount": 25}, {"item": "xp", "amount": 3},
                       {"item": "prize_box_daily", "amount": 1}]),

    # A prize box: gained, it opens its dialog, and closing the dialog pays its prizes.
    record("prize_box_daily", "ProtoInventoryItem", icon="icon_prize_box_daily", usePrizeBoxV2=True,
           prizeBoxId="prizebox_daily"),
    record("prizebox_daily", "ProtoPrizeBox", prizeBoxDialogPrefab="PrizeBoxDialog",
           icon="icon_prize_box_daily", lootOrDeckIds=["loot_prizebox_daily"], lootOrDeckAmounts=[1],
           showDialogImmediately=True, consumeItem=True),
    record("loot_prizebox_daily", "ProtoLootTable",
           fixedDrops=[{"item": "cash", "amount": 2}, {"item": "corn", "amount": 3}]),

    # A login series of one day that runs now (from 2026 to the last time an int holds): collected
    # from its dialog, the day pays 3 cash.
    record("login_series_daily", "ProtoLoginSeriesReward_Series", rewardId="prize_box_daily",
           titleKey="LoginSeries_Title", rewardPossibleDescriptionKey="LoginSeries_Possible",
           rewardImpossibleDescriptionKey="LoginSeries_Impossible",
           rewardImpossibleLastDateDescriptionKey="LoginSeries_ImpossibleLast",
           cleanupTitleKey="LoginSeries_CleanupTitle", cleanupBonusDescriptionKey="LoginSeries_CleanupBonus",
           cleanupNoBonusDescriptionKey="LoginSeries_CleanupNoBonus", requirementsExpression="true",
           skipFinalReward=True),
    record("login_series_daily_day1", "ProtoLoginSeriesReward_Date", seriesId="login_series_daily",
           startTimeExpression="1767225600", endTimeExpression="2147483647",
           rewardId="login_series_reward_cash"),
    record("login_series_reward_cash", "ProtoLoginSeriesReward_Reward", type="ITEM", rewardId="cash",
           count=3, titleKey="LoginSeries_Cash_Title", descriptionKey="LoginSeries_Cash_Description",
           titleActiveKey="LoginSeries_Cash_Title", descriptionActiveKey="LoginSeries_Cash_Description"),

    # A farm boost, bought with cash from its card among the messages of the day: for 10 seconds
    # wheat and corn grow in half the time and a speed seed rushes a timer for free.
    record("boost_farm_grow", "ProtoBoost", typeID="farm_grow", groupId="boost_farm",
           icon="icon_boost_farm_grow", currency="cash", price=2, duration=10,
           purchaseDialog="BoostDialog",
           mods=[message("BoostModGrowTime", amount=50, itemId="wheat,corn", waitTimeType="multiply"),
                 message("BoostModCost", amount=0, currencyId="speedseed", operation="SET")]),
    record("MOTD_Boost_Farm", "ProtoMotd", prefab="MOTD/BoostCard", cardDataProtoId="boost_farm",
           levelRequirement=1),

    # An art schedule that shows a scarecrow by the merchant's stand while the farm boost runs; when
    # the boost ends the scarecrow is cleaned up and its value (sellPrice) paid out in coins.
    record("art_boost_scarecrow", "ProtoArtSchedule", requirements="'boost_farm_grow 1 isBoostActiveById ()",
           protoDataArt=[{"id": "art_scarecrow", "protoId": "scarecrow", "anchorPrefab": "Merchant"}],
           cleanupDialogPrefab="ArtScheduleCleanupDialog"),
    record("scarecrow", "ProtoDecoration", prefab="Entities/Scarecrow", icon="icon_scarecrow", sellPrice=8),

    # The returning player's message (RUXManager opens it, and the HUD's button), whose card
    # collects the day's reward of the daily drip: the loot table of the player's level band and
    # the day.
    record("MOTD_RUX", "ProtoMotd", prefab="MOTD/RUXCard"),
    record("RUX_level_1_to_9_day1", "ProtoLootTable",
           fixedDrops=[{"item": "coins", "amount": 50}, {"item": "cash", "amount": 1}]),
    record("RUX_level_1_to_9_day2", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 60}]),
    record("RUX_level_1_to_9_day3", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 70}]),
    record("RUX_level_1_to_9_day4", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 80}]),
    record("RUX_level_1_to_9_day5", "ProtoLootTable",
           fixedDrops=[{"item": "coins", "amount": 100}, {"item": "cash", "amount": 2}]),

    # The experiments the economy asks the experiment service for: the watch-to-earn reward wheel
    # (on unless the service says otherwise) and the returning players' lapser experience.
    record("tt_w2e_game", "ProtoEosExperiment", defaultValue="1"),
    record("tt_rux_lapser_experience", "ProtoEosExperiment", defaultValue="0"),

    # The reward wheel: the slots' prizes are rolled from the list's loot tables in turn (coins,
    # cash, coins ...), the slot a spin wins is drawn from the deck (slots 1 to 12), and a full
    # bonus meter pays 3 cash.
    record("ads_reward_wheel_list", "ProtoWeightedListOfProtoIds",
           weightedList=[{"protoId": "loot_wheel_coins", "weight": 1},
                         {"protoId": "loot_wheel_cash", "weight": 2}]),
    record("loot_wheel_coins", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 20}]),
    record("loot_wheel_cash", "ProtoLootTable", fixedDrops=[{"item": "cash", "amount": 1}]),
    record("ads_wheel_bonus", "ProtoLootTable", fixedDrops=[{"item": "cash", "amount": 3}]),
    record("w2e_wheel_deck", "ProtoDeckOfCards",
           cards=[{"item": "slot%d" % n, "chance": 1, "amount": 1} for n in range(1, 13)]),
]
