"""The farm2 part's content records (see make_protodb.py for how to write them): the levels, a quest
chain, a workshop with two recipes and the market item that sells it, land expansions, silo and barn
storage levels, an orderboard, achievements and bread's mastery tiers. Wheat (the farm part's crop) is
what the bakery bakes with."""

RECORDS = [
    # The levels table: the xp that reaches each level.
    record("level_1", "ProtoLevel", level=1, xpRequirement=0),
    record("level_2", "ProtoLevel", level=2, xpRequirement=10),
    record("level_3", "ProtoLevel", level=3, xpRequirement=30),
    record("level_4", "ProtoLevel", level=4, xpRequirement=60),
    record("level_5", "ProtoLevel", level=5, xpRequirement=100),

    # The bakery workshop (sold in the market) and its two recipes: goods made at it (source1).
    record("workshop_bakery", "ProtoWorkshop", prefab="Entities/Bakery", icon="bakery_icon",
           name="workshop_bakery", groupName="workshop_bakery", levelUnlock=1, purchaseCosts={"coins": 20},
           showInMarket=True, maxInstances=1, marketCategory=1, freeSlots=2, startingLevel=0),
    record("bread", "ProtoInventoryItem", icon="bread_icon", source1="workshop_bakery", showInBarn=True,
           purchaseCosts={"wheat": 2}, creationTimeSeconds=2, creationAccelerationCashCost=1, sellPrice=8,
           offerPrice=8, hardCashPrice=2,
           minSeafaringAmount=1, maxSeafaringAmount=5, minSeafaringPrice=1, maxSeafaringPrice=16),
    record("pie", "ProtoInventoryItem", icon="pie_icon", source1="workshop_bakery", showInBarn=True,
           purchaseCosts={"wheat": 1, "bread": 1}, creationTimeSeconds=60, creationAccelerationCashCost=2,
           sellPrice=20, offerPrice=20, hardCashPrice=4,
           minSeafaringAmount=1, maxSeafaringAmount=5, minSeafaringPrice=1, maxSeafaringPrice=40),

    # Storage: the barn (goods) and the silo (crops) hold totalItems at each level; the next level's
    # upgradeCosts are what an upgrade takes.
    # The silo is a building the market sells; nails are the part that upgrades take (bought with
    # premium currency when missing).
    # (level 1 is the farm part's).
    record("storage_barn_2", "ProtoStorageLevel", type="Barn", level=2, totalItems=100, upgradeCosts={"nails": 2}),
    record("storage_silo_2", "ProtoStorageLevel", type="Silo", level=2, totalItems=100, upgradeCosts={"nails": 2}),
    record("Silo_01", "ProtoDecoration", prefab="Entities/Silo", icon="silo_icon", levelUnlock=1,
           purchaseCosts={"coins": 10}, showInMarket=True, maxInstances=1, marketCategory=1),
    record("nails", "ProtoInventoryItem", icon="nails_icon", showInBarn=True, hardCashPrice=2, sellPrice=5,
           minSeafaringAmount=1, maxSeafaringAmount=5, minSeafaringPrice=1, maxSeafaringPrice=10),

    # Land: the first plot is the player's from the start; the next ones, each beside the one before,
    # are bought with coins.
    record("expansion_0_0", "ProtoLandExpansion", lootTableId="loot_expansion_0_0"),
    record("expansion_1_0", "ProtoLandExpansion", unlockLevel=1, unlockCoins=30, enforceAdjacency=True,
           lootTableId="loot_expansion_1_0"),
    record("expansion_2_0", "ProtoLandExpansion", unlockLevel=1, unlockCoins=60, enforceAdjacency=True,
           lootTableId="loot_expansion_1_0"),
    record("loot_expansion_0_0", "ProtoLootTable"),
    record("loot_expansion_1_0", "ProtoLootTable", fixedDrops=[{"item": "xp", "amount": 5}, {"item": "nails", "amount": 1}]),

    # The orderboard (a building the market sells) asks for the farm's goods: first the scripted
    # order (two wheat), then orders built from its item sources by its schema. Filled orders pay
    # coins and xp, collected from the board.
    record("orderboard_building", "ProtoDecoration", prefab="Entities/Orderboard", icon="orderboard_icon",
           levelUnlock=1, purchaseCosts={"coins": 5}, showInMarket=True, maxInstances=1, marketCategory=1),
    record("Default_Orderboard_01", "ProtoOrderboard", tuningsPrefix="ob_", isUnlockedExpression="true", rewardMultiplier=1,
           numOrderSlotsExpression="3", globalMaxNumTasksExpression="2", allowSkippingExpression="true",
           skipRefreshSecondsExpression="30", deliveryWaitSeconds=0,
           defaultItemSources=[{"itemId": "wheat", "type": "crop", "chooseWeight": "2"},
                               {"itemId": "bread", "type": "craft", "chooseWeight": "1"}],
           orderSchemaSources=[{"schemaId": "order_schema_basic", "percentChanceExpression": "100"}],
           backupSchemaId="order_schema_basic", orderSequenceId="ob_intro", scriptedRewardSchemaId="order_schema_basic",
           scriptedOrderSequences=[{"sequenceId": "ob_intro", "tasks": "wheat,2", "rewards": "coins,15;xp,5"}]),
    record("order_schema_basic", "ProtoOrderSchema", numTasksRange=(1, 2), maxNumCropTasks=1, maxNumMillTasks=1,
           maxNumCraftTasks=1, taskBuilders=[{"quantityWeights": [1, 1, 1]}],
           rewardCalculator={"type": "xpRatio", "xpRatioRange": (0.2, 0.3), "staticMultiplier": 3,
                             "dynamicMultipliers": [1], "dynamicMultiplierWeights": [1]}),

    # The wholesaler (a visitor on the farm, board One_Eyed_Jack_Wholesaler, settings prefixed Jack):
    # while it stays (JackActiveTimeMinutes) it asks for one kind of crop, in two crates (two orders
    # alike); an order is filled with the player's own goods (its coins and xp paid at once), or the
    # player asks friends for help on it. Once every order is done it leaves for JackWaitTimeMinutes, and its
    # bonus (xp and a special currency drawn from the deck) waits for the player to collect.
    record("One_Eyed_Jack_Wholesaler", "ProtoOrderboard", tuningsPrefix="Jack", isUnlockedExpression="true",
           rewardMultiplier=1, isTimed=True, sellOrdersWholesale=True, cratesPerOrder=2, successBonusXPRatio=0.5,
           globalMaxNumTasksExpression="1",
           creationMinutesBucketSettings=["JackCropBucketMinutes"], schemaIdBucketMappings=["jack_schema"],
           defaultItemSources=[{"itemId": "wheat", "type": "crop", "chooseWeight": "1"},
                               {"itemId": "corn", "type": "crop", "chooseWeight": "1"}],
           orderSchemaSources=[{"schemaId": "jack_schema", "percentChanceExpression": "100"}],
           backupSchemaId="jack_schema"),
    record("jack_schema", "ProtoOrderSchema", numTasksRange=(1, 1), maxNumCropTasks=1, maxNumMillTasks=1,
           taskBuilders=[{"quantityWeights": [1, 1, 1]}],
           rewardCalculator={"type": "xpRatio", "xpRatioRange": (0.2, 0.3), "staticMultiplier": 3,
                             "dynamicMultipliers": [1], "dynamicMultiplierWeights": [1]}),
    record("special_currency_deck", "ProtoDeckOfCards", deckSize=2,
           cards=[{"item": "pearls_red", "chance": 1, "amount": 1}, {"item": "pearls_blue", "chance": 1, "amount": 1}]),
    record("pearls_red", "ProtoInventoryItem", icon="pearls_red_icon"),
    record("pearls_blue", "ProtoInventoryItem", icon="pearls_blue_icon"),

    # Achievements: complete once their progress reaches their steps; collecting one pays its loot.
    record("ach_baker", "ProtoAchievement", icon="bread_icon", group="farm2", sequence=1, levelUnlock=1, steps=1,
           progress=["'bread", "1", "getInventoryItemCount", "()"], loot="loot_ach_baker"),
    record("ach_orders", "ProtoAchievement", icon="orders_icon", group="farm2", sequence=2, levelUnlock=1, steps=1,
           progress=["'ob_OrdersFilled", "1", "getFlag", "()"], loot="loot_ach_orders"),
    record("loot_ach_baker", "ProtoLootTable", fixedDrops=[{"item": "cash", "amount": 5}, {"item": "nails", "amount": 2}]),
    record("loot_ach_orders", "ProtoLootTable", fixedDrops=[{"item": "cash", "amount": 5}, {"item": "xp", "amount": 10}]),

    # Bread mastery: each tier is done once that much bread has landed in the inventory; the first
    # tier adds a sell bonus, both pay loot.
    record("mastery_bread", "ProtoMastery", itemId="bread", groupName="farm2_bakery",
           tiers=[{"boostType": "BonusSellCoins", "lootTableId": "loot_mastery_bread_1", "rewardIcon": "bread_icon",
                   "tasks": [{"itemId": "bread", "amount": 2}]},
                  {"boostType": "Doobers", "lootTableId": "loot_mastery_bread_2", "rewardIcon": "bread_icon",
                   "tasks": [{"itemId": "bread", "amount": 5}]}]),
    record("loot_mastery_bread_1", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 10}]),
    record("loot_mastery_bread_2", "ProtoLootTable", fixedDrops=[{"item": "cash", "amount": 2}]),

    # The quest chain: harvest wheat, then bake bread, then buy land. Each starts when the one before
    # is complete and pays its rewards into the inventory.
    record("quest_harvest_wheat", "ProtoQuest", visible=True, autoStart=True, autoSpawn=True, questLine="farm2",
           questIcon="icon_wheat", progressDialog="Dialogs/QuestDialog", completeDialog="Dialogs/QuestDialog",
           tasks=[{"id": "quest_harvest_wheat_0", "quest": "quest_harvest_wheat", "type": "ResourceChanged",
                   "subtype": "currency", "param": "wheat", "amount": 2, "icon": "icon_wheat", "hardCash": 2}],
           rewards=[{"item": "coins", "amount": 25}, {"item": "xp", "amount": 10}]),
    record("quest_bake_bread", "ProtoQuest", visible=True, autoStart=True, autoSpawn=True, questLine="farm2",
           spawnsFrom="quest_harvest_wheat", questIcon="bread_icon", progressDialog="Dialogs/QuestDialog",
           completeDialog="Dialogs/QuestDialog",
           tasks=[{"id": "quest_bake_bread_0", "quest": "quest_bake_bread", "type": "ResourceChanged",
                   "subtype": "currency", "param": "bread", "amount": 1, "icon": "bread_icon", "hardCash": 2}],
           rewards=[{"item": "coins", "amount": 10}, {"item": "xp", "amount": 5}]),
    record("quest_buy_land", "ProtoQuest", visible=True, autoStart=True, autoSpawn=True, questLine="farm2",
           spawnsFrom="quest_bake_bread", questIcon="expansion_icon", progressDialog="Dialogs/QuestDialog",
           completeDialog="Dialogs/QuestDialog",
           tasks=[{"id": "quest_buy_land_0", "quest": "quest_buy_land", "type": "LandExpansion",
                   "param": "expansion_1_0", "amount": 1, "history": True, "icon": "expansion_icon"}],
           rewards=[{"item": "coins", "amount": 30}, {"item": "xp", "amount": 20}]),
]

# Settings the workshops read: how many done goods a workshop holds, how long the out-of-storage
# toaster waits, and the most premium currency a recipe's missing ingredients cost.
STRINGS = {
    "CraftingMaxDoobers": "5",
    "CraftingStorageToasterCooldown": "60",
    "WorkshopIngredientBuyoutCap": "20",
    "MasteryCoinBonusPercentPerTier": "10",
    # The wholesaler: how long it stays and is away (minutes; a help request lasts as long as it
    # stays), the crops its orders ask for (made in more than 0 minutes), how often a player's help
    # requests are fetched again (seconds), and the deck the special currency is drawn from.
    "JackActiveTimeMinutes": "10",
    "JackWaitTimeMinutes": "1",
    "JackCropBucketMinutes": "0",
    "FetchSocialRequestsCooldown": "5",
    "SpecialCurrencyDeckOfCardsKey": "special_currency_deck",
}
