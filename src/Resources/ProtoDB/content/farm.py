"""The farm part's content records (see make_protodb.py for how to write them): a plot and two
crops, the feed mill and its recipes, a critter habitat, a removable obstacle and the tool that
clears it, the silo and barn at their first level, and the market items that sell what is placed.
Wait times are seconds, kept short."""

RECORDS = [
    # Plots and crops. A harvest goes to the silo (wheat, corn), with xp; wheat also turns up the
    # shovel that clears a boulder.
    record("farm_plot", "ProtoDecoration", prefab="Entities/FarmPlot", icon="icon_farm_plot",
           marketIcon="icon_farm_plot", groupName="crops", showInMarket=True, marketPriority=1,
           levelUnlock=1, purchaseCosts={"coins": 10}, sellPrice=5, maxInstances=50),
    record("crop_wheat", "ProtoCrop", prefab="Crops/Wheat", icon="icon_wheat", levelUnlock=1,
           waitTime=3, lootTableId="loot_crop_wheat", lootItem="wheat"),
    record("crop_corn", "ProtoCrop", prefab="Crops/Corn", icon="icon_corn", levelUnlock=1,
           waitTime=6, lootTableId="loot_crop_corn", lootItem="corn"),
    record("wheat", "ProtoInventoryItem", icon="icon_wheat", showInSilo=True, sellPrice=1, hardCashPrice=1, offerPrice=4,
           offerXp=1, creationTimeFromScratchSeconds=3,
           minSeafaringAmount=1, maxSeafaringAmount=5, minSeafaringPrice=1, maxSeafaringPrice=8),
    record("corn", "ProtoInventoryItem", icon="icon_corn", showInSilo=True, sellPrice=2, hardCashPrice=1, offerPrice=6,
           offerXp=2, creationTimeFromScratchSeconds=6,
           minSeafaringAmount=1, maxSeafaringAmount=5, minSeafaringPrice=1, maxSeafaringPrice=12),
    record("loot_crop_wheat", "ProtoLootTable",
           fixedDrops=[{"item": "wheat", "amount": 2}, {"item": "xp", "amount": 1}],
           randomDrops=[{"item": "Shovel", "amount": 1, "dropRate": 1}]),
    record("loot_crop_corn", "ProtoLootTable",
           fixedDrops=[{"item": "corn", "amount": 2}, {"item": "xp", "amount": 2}]),

    # The feed mill: one wheat makes chicken feed, one corn cow feed (the habitat's feeds).
    record("feed_mill", "ProtoMill", prefab="Entities/FeedMill", icon="icon_feed_mill",
           marketIcon="icon_feed_mill", showInMarket=True, marketPriority=2, levelUnlock=1,
           purchaseCosts={"coins": 20}, sellPrice=10, maxInstances=3,
           recipeList=[
               {"costs": {"wheat": 1}, "waitTime": 3, "lootTableId": "loot_mill_chicken_feed",
                "lootItem": "chicken_feed"},
               {"costs": {"corn": 1}, "waitTime": 5, "lootTableId": "loot_mill_cow_feed",
                "lootItem": "cow_feed"},
           ]),
    record("chicken_feed", "ProtoInventoryItem", icon="icon_chicken_feed", showInBarn=True, sellPrice=2,
           minSeafaringAmount=1, maxSeafaringAmount=5, minSeafaringPrice=1, maxSeafaringPrice=4),
    record("cow_feed", "ProtoInventoryItem", icon="icon_cow_feed", showInBarn=True, sellPrice=3,
           minSeafaringAmount=1, maxSeafaringAmount=5, minSeafaringPrice=1, maxSeafaringPrice=6),
    record("loot_mill_chicken_feed", "ProtoLootTable",
           fixedDrops=[{"item": "chicken_feed", "amount": 1}, {"item": "xp", "amount": 1}]),
    record("loot_mill_cow_feed", "ProtoLootTable",
           fixedDrops=[{"item": "cow_feed", "amount": 1}, {"item": "xp", "amount": 1}]),

    # The critter habitat, sold as a decoration whose prefab holds the habitat. Fed, it rescues a
    # critter; each rescue gives the habitat's xp, and enough of it raises the habitat's level.
    record("critter_habitat_meadow", "ProtoDecoration", prefab="Entities/CritterHabitat",
           icon="icon_critter_habitat_meadow", marketIcon="icon_critter_habitat_meadow",
           showInMarket=True, marketPriority=3, levelUnlock=1, purchaseCosts={"coins": 30}, sellPrice=15, maxInstances=3),
    record("CritterHabitat_Meadow", "ProtoCritterHabitat", icon="icon_critter_habitat_meadow",
           xpItem="habitat_meadow_xp", uiBackground="BEACH", levelUnlock=1,
           feeds={
               "chicken_feed": {"waitTime": 3, "critterWeightExpressions": {"critter_bunny": "1"}},
               "cow_feed": {"waitTime": 5, "critterWeightExpressions": {"critter_bunny": "1"}},
           },
           levels=[
               {"xp": 2, "rewardLocKey": "Habitat_Level_1", "bonusLootTable": "loot_habitat_meadow_level_1"},
               {"xp": 6, "rewardLocKey": "Habitat_Level_2", "bonusLootTable": "loot_habitat_meadow_level_2"},
           ]),
    record("critter_bunny", "ProtoCritter", lootTableId="loot_critter_bunny", rarity="COMMON",
           habitatLevelRequired=0, photoItem="photo_bunny"),
    record("habitat_meadow_xp", "ProtoInventoryItem", icon="icon_habitat_meadow_xp"),
    record("photo_bunny", "ProtoInventoryItem", icon="icon_photo_bunny"),
    record("loot_critter_bunny", "ProtoLootTable",
           fixedDrops=[{"item": "photo_bunny", "amount": 1}, {"item": "habitat_meadow_xp", "amount": 2},
                       {"item": "coins", "amount": 5}]),
    record("loot_habitat_meadow_level_1", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 2}]),
    record("loot_habitat_meadow_level_2", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 4}]),

    # A boulder, cleared with one shovel dragged onto it: it gives stone, then coins and xp as it goes.
    record("boulder", "ProtoObstacles", prefab="Entities/Boulder", marketIcon="icon_boulder",
           showInMarket=True, marketPriority=4, levelUnlock=1, purchaseCosts={"coins": 5}, maxInstances=20,
           useClearingPart=True, maxUse=1, destroyingItems="everything",
           clearingParts=[{"costItem": "Shovel", "costAmount": 1,
                           "multiRollLoottables": {"loot_boulder_part": 1}}],
           finalLootTableId="loot_boulder_final"),
    record("Shovel", "ProtoInventoryItem", icon="icon_shovel", showInBarn=True,
           minSeafaringAmount=1, maxSeafaringAmount=5, minSeafaringPrice=1, maxSeafaringPrice=10),
    record("stone", "ProtoInventoryItem", icon="icon_stone", showInBarn=True, sellPrice=2,
           minSeafaringAmount=1, maxSeafaringAmount=5, minSeafaringPrice=1, maxSeafaringPrice=4),
    record("loot_boulder_part", "ProtoLootTable", fixedDrops=[{"item": "stone", "amount": 1}]),
    record("loot_boulder_final", "ProtoLootTable",
           fixedDrops=[{"item": "coins", "amount": 10}, {"item": "xp", "amount": 2}]),

    # The silo and the barn at their first level (how much each holds).
    record("storage_silo_1", "ProtoStorageLevel", type="Silo", level=1, totalItems=50),
    record("storage_barn_1", "ProtoStorageLevel", type="Barn", level=1, totalItems=50),
]
