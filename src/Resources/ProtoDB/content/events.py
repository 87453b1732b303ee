"""The events part's content records (see make_protodb.py for how to write them): the hirable
forager, a hero and its house, the back forty, and the goods they handle. Timers are seconds,
kept short."""

STRINGS = {
    # The forager's hire options ("seconds,cash" a choice), its free trial and rehire discounts (%).
    "ForagerHireOptions": "3600,5;7200,9",
    "ForagerTrialDuration": "600",
    "ForagerRehireDiscounts": "10",
    # The back forty: how many goods go in one sending, and the level that opens it.
    "BackFortyOfferSlots": "3",
    "BackFortyLevelLock": "1",
}

RECORDS = [
    # Goods that the forager finds and the back forty carries: berries sell at sea for 4 coins,
    # and to a merchant for 4 coins and 1 xp.
    record("berries", "ProtoInventoryItem", icon="icon_berries", levelUnlock=1, showInBarn=True,
           sellPrice=3, maxSeafaringPrice=4, offerPrice=4, offerXp=1, canSendToBackForty=True,
           minSeafaringAmount=1, maxSeafaringAmount=5, minSeafaringPrice=1),
    record("twine", "ProtoInventoryItem", icon="icon_twine", levelUnlock=1, showInBarn=True,
           sellPrice=2, maxSeafaringPrice=3, minSeafaringAmount=1, maxSeafaringAmount=5, minSeafaringPrice=1),

    # The hirable forager: hired (a free trial first), it searches for the goods picked, then
    # gathers one of the amounts found (lootOptions) at half their sea price; twine is never searched.
    record("hirable_forager", "ProtoHirableForager", hireOptionsGameSettingsKey="ForagerHireOptions",
           trialDurationsGameSettingsKey="ForagerTrialDuration",
           rehireDiscountGameSettingsKey="ForagerRehireDiscounts", cooldownDuration=60,
           lootPriceDiscountPct=50, levelLock=1, blacklistedParts=["twine"],
           cooldownDoneLocalNotifKey="Forager_CooldownDone", lootOptions=[(2, 4), (5, 8)]),

    # The lighthouse's merchant, who buys the forager's finds.
    record("Lighthouse_01", "ProtoMerchant", prefab="Entities/Lighthouse", icon="icon_lighthouse",
           levelUnlock=1, maxOffers=2, activeSeconds=600, waitSeconds=5, goldBonusMultiplier=1.5,
           xpBonusMultiplier=2, sources=[{"merchantId": "Lighthouse_01", "itemId": "berries", "chance": 1}]),

    # The hero house on the farm and the heroes it holds (hero kind Hero). A hero is the player's
    # once it is in the currency inventory (a reward grants it); the house brings it onto the farm.
    record("hero_house", "ProtoHeroHouse", icon="icon_hero_house", prefab="Entities/HeroHouse",
           heroTypes=[{"heroType": "Hero"}]),
    record("hero_gardener", "ProtoHero", icon="icon_hero_gardener", heroType="Hero",
           heroHouse="hero_house", levelUnlock=1, isGranted=True),
    record("hero_explorer", "ProtoHero", icon="icon_hero_explorer", heroType="Hero",
           heroHouse="hero_house", levelUnlock=5, isGranted=True),
    # A hero that overrides the gardener: got by a player who has the gardener, it is shown next to him.
    record("hero_head_gardener", "ProtoHero", icon="icon_hero_head_gardener", heroType="Hero",
           heroHouse="hero_house", levelUnlock=5, isGranted=True, overrideHeroId="hero_gardener"),
]

# Timed events (events V2): each kind's event runs from a past start to a far end, behind its own
# experiment whose default variant turns it on. The player's farm doings count for an event
# through its points, which the harvest's loot gives while the event is active for the player.
START = 1700000000
END = 2000000000


def active_for_me(event_id):
    return "'%s 1 isEventV2ActiveForMe ()" % event_id


def in_state(event_id, state):
    return "'%s 1 getEventV2StateName () '%s ==" % (event_id, state)


def intro_motd(motd_id, event_id, prefab, state):
    """The event's intro card, which its building opens while the event waits for the player."""
    return record(motd_id, "ProtoMotd", cardType="GenericIntro", prefab=prefab, cardDataProtoId=event_id,
                  levelRequirement=1, customRequirements=in_state(event_id, state))


RECORDS += [
    # The weekly challenge: 8-second rounds with 1 second between them; each wheat harvest in a
    # round gives 5 points; the round's tiers (5, 10, 15 points) each pay their reward card when
    # the round is collected at the challenge's building: the first a hero (who comes to live in
    # the hero house), then coins.
    record("exp_weekly_challenge", "ProtoEosExperiment", defaultValue="variant1"),
    record("wc_points", "ProtoInventoryItem", icon="icon_wc_points", isEventPoint=True,
           forEventId="WeeklyChallenge_1"),
    record("wc_points_wheat", "ProtoLootTableChanges", tableName="loot_crop_wheat",
           fixedDrops=[{"item": "wc_points", "amount": 5,
                        "filterExpression": active_for_me("WeeklyChallenge_1")}]),
    record("WeeklyChallenge_1", "ProtoWeeklyChallengeEventV2", startTimestamp=START,
           endTimestamp=END, levelUnlock=1, experiment="exp_weekly_challenge",
           RewardDialog="WeeklyChallengeRewardDialog", GemDialog="WeeklyChallengeGEM",
           gemTabs=[{"name": "tab-WRR"}, {"name": "tab-Tournament"}], challengeTimeSeconds=8,
           coolDownTimeSeconds=1, eventPointsItemId="wc_points", numSlotsPerTier=1,
           challengeIcon="icon_wc_points",
           thresholds=[{"tierBaseValue": 5, "tierMultipliers": [1, 2, 3],
                        "prevProgressPercentSubtract": 0, "prevProgressPercentMultiplier": 0,
                        "LvlPctAdd_MinLvl": 1, "LvlPctAdd_MaxLvl": 100, "LvlPctAdd_MinPct": 0,
                        "LvlPctAdd_MaxPct": 0, "madMultipliers": [1, 1, 1]}],
           rewardTiers=[{"tierIdx": 0, "lootTableId": "wc_tier_1"},
                        {"tierIdx": 1, "lootTableId": "wc_tier_2"},
                        {"tierIdx": 2, "lootTableId": "wc_tier_3"}],
           tournamentConfigs=[{"id": "wc_tournament", "fauxLeaderboardId": "wc_tournament_faux",
                               "realLeaderboardId": "wc_tournament_real",
                               "tournamentBuffReels": [{"lootTableId": "loot_wc_reel", "spinCostItem": "cash",
                                                        "spinCostAmount": 1, "respinCostItem": "cash",
                                                        "respinCostAmount": 1}]}]),
    record("wc_tier_1", "ProtoWeightedListOfProtoIds",
           weightedList=[{"protoId": "loot_wc_tier_1", "weight": 1}]),
    record("wc_tier_2", "ProtoWeightedListOfProtoIds",
           weightedList=[{"protoId": "loot_wc_tier_2", "weight": 1}]),
    record("wc_tier_3", "ProtoWeightedListOfProtoIds",
           weightedList=[{"protoId": "loot_wc_tier_3", "weight": 1}]),
    record("loot_wc_tier_1", "ProtoLootTable", fixedDrops=[{"item": "hero_gardener", "amount": 1}]),
    record("loot_wc_tier_2", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 20}]),
    record("loot_wc_tier_3", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 50}]),
    intro_motd("motd_weekly_challenge_intro", "WeeklyChallenge_1", "UI/Motd/WeeklyChallengeIntro",
               "WeeklyChallengeEventV2ActiveForMeState"),
    record("art_weekly_challenge", "ProtoArtSchedule", startTime=START, endTime=END,
           gameBoardArt=[{"id": "weekly_challenge_building", "prefab": "Entities/WeeklyChallengeBuilding",
                          "param1": "WeeklyChallenge_1", "usePrefabPosition": True}]),
]

STRINGS.update({
    # The weekly challenge's threshold base (used when a threshold names none), the first round's
    # raise (none), and the engagement thresholds (rounds a week) that pick the multiplier.
    "WeeklyChallenge_DefaultTierBase": "5",
    "WRR_FirstWeekMultiplier": "0",
    "WeeklyChallengeEngagementThresholds": "1;2",
})

RECORDS += [
    # Connect 4: started from its intro card, its building opens the board; each offer hands in
    # goods for coins, xp and points, and a full line (a row, column or diagonal of the 2 x 2
    # board) pays the line's points and a chest.
    record("exp_connect4", "ProtoEosExperiment", defaultValue="variant1"),
    record("c4_points", "ProtoInventoryItem", icon="icon_c4_points", isEventPoint=True,
           forEventId="Connect4_1"),
    record("c4_chest", "ProtoInventoryItem", icon="icon_c4_chest"),
    record("c4_board_1", "ProtoConnect4OfferSet", minLevel=1, maxLevel=100, fastFinishTimeSeconds=600,
           fastFinishBonus=5, buyThroughPrice=2, priority=1,
           offers=[{"id": "c4_berries", "item": "berries", "amount": 1, "points": 5, "coins": 2, "xp": 1},
                   {"id": "c4_twine", "item": "twine", "amount": 1, "points": 5, "coins": 2, "xp": 1},
                   {"id": "c4_wheat", "item": "wheat", "amount": 2, "points": 5, "coins": 2, "xp": 1},
                   {"id": "c4_corn", "item": "corn", "amount": 2, "points": 5, "coins": 2, "xp": 1}]),
    record("Connect4_1", "ProtoConnect4EventV2", startTimestamp=START, endTimestamp=END, levelUnlock=1,
           experiment="exp_connect4", offerSets=["c4_board_1"], eventPointsItem="c4_points",
           OrderBoardDialog="Connect4OrderBoard", pointsReward1x=10, pointsReward2x=20,
           pointsReward3x=30, prizeBoxReward1x="c4_chest", prizeBoxReward2x="c4_chest",
           prizeBoxReward3x="c4_chest"),
    intro_motd("motd_connect4_intro", "Connect4_1", "UI/Motd/Connect4Intro",
               "Connect4EventV2ActiveForAllState"),
    record("art_connect4", "ProtoArtSchedule", startTime=START, endTime=END,
           gameBoardArt=[{"id": "connect4_building", "prefab": "Entities/Connect4Building",
                          "param1": "Connect4_1", "usePrefabPosition": True}]),
]

# The leaderboard event's stage ends 8 seconds after its intro quest starts (when the player
# starts the stage); before that its end lies at the event's end.
LB_STAGE_END = ("'lb_stage_1_intro 1 isQuestStarted () 'lb_stage_1_intro 1 getQuestStartTime () 8 + "
                "%d 3 if ()" % END)

RECORDS += [
    # The leaderboard event: one stage, started from its intro card once its cooldown is over; the
    # stage's points (5 a wheat harvest) rank the player on the stage's leaderboard, and when the
    # stage ends the reward dialog pays the tier of the player's rank.
    record("exp_leaderboard_event", "ProtoEosExperiment", defaultValue="variant1"),
    record("lb_points", "ProtoInventoryItem", icon="icon_lb_points", isEventPoint=True,
           forEventId="Leaderboard_1"),
    record("lb_points_wheat", "ProtoLootTableChanges", tableName="loot_crop_wheat",
           fixedDrops=[{"item": "lb_points", "amount": 5,
                        "filterExpression": active_for_me("Leaderboard_1")}]),
    # The stage's intro: complete once started, and kept (with its start time) for an hour.
    record("lb_stage_1_intro", "ProtoQuest", autoComplete=True, invisibleAutoComplete=True,
           durationSeconds=3600, showAfterCompleteUntilExpire=True),
    record("lb_stage_1", "ProtoLeaderboard", startTime=START, endTime=LB_STAGE_END,
           leaderboardServerKey="lb_stage_1", leaderboardServerKeySuffix="'",
           inventoryPointKey="lb_points",
           rewardTiers=[{"tierId": "gold", "lootTableId": "loot_lb_gold", "rankPercentile": 0.1},
                        {"tierId": "silver", "lootTableId": "loot_lb_silver", "rankPercentile": 1}]),
    record("loot_lb_gold", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 40}]),
    record("loot_lb_silver", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 10}]),
    record("Leaderboard_1", "ProtoLeaderboardEventV2", startTimestamp=START, endTimestamp=END,
           levelUnlock=1, experiment="exp_leaderboard_event", RewardDialog="LeaderboardRewardDialog",
           leaderboardStages=[{"leaderboardId": "lb_stage_1", "introFTUEQuestId": "lb_stage_1_intro"}],
           eventPointsItemId="lb_points"),
    intro_motd("motd_leaderboard_intro", "Leaderboard_1", "UI/Motd/LeaderboardIntro",
               "LeaderboardEventV2CoolDownState"),
    record("art_leaderboard_event", "ProtoArtSchedule", startTime=START, endTime=END,
           gameBoardArt=[{"id": "leaderboard_building", "prefab": "Entities/LeaderboardBuilding",
                          "param1": "Leaderboard_1", "usePrefabPosition": True}]),
]

STRINGS.update({
    # The event board: open from level 1; the dialog of each kind of board event, and of none.
    "EventBoardLevelRequired": "1",
    "EventBoardGoalEventDialogId": "EventBoardGoalDialog",
    "EventBoardBoostedGoalEventDialogId": "EventBoardGoalDialog",
    "EventBoardBonusEventDialogId": "EventBoardGoalDialog",
    "EventBoardNoEventDialogId": "EventBoardNoEventDialog",
    "EventBoardFTUEDialogId": "EventBoardNoEventDialog",
    "EventBoardEventEndingNotifTimeOffset": "3600",
    "EventBoardEventEndingHudReminderDuration": "3600",
    # The special events queue (the quests' dialogs): first after 3 s, then each second, uncapped.
    "SpecialEventInitialWaitSeconds": "3",
    "SpecialEventBetweenWaitSeconds": "1",
    "SpecialEvent_COMPLETE_QUEST_Limit": "-1",
    "SpecialEvent_EXPIRED_QUEST_Limit": "-1",
    "SpecialEvent_EXPIRING_QUEST_Limit": "-1",
    "SpecialEvent_NEW_QUEST_Limit": "-1",
})

# The HUD's event board button shows while a pool of the board would be running.
EXPRESSIONS = {"EventBoardHUDIconExpression": "0 wouldEventBoardPoolBeActive ()"}

RECORDS += [
    # The event board's pool: one goal event for the whole pool, a harvest goal whose quest counts
    # the wheat the player gathers; every 2 wheat a milestone, each paying its loot.
    record("eb_pool_1", "ProtoEventBoardEventPool", startTimestamp=START, secondsActive=END - START,
           poolItemId="eb_pool_1",
           poolItems=[{"poolItemId": "eb_item_harvest", "template": "eb_harvest", "minLevel": 1,
                       "weight": 1}]),
    record("eb_harvest", "ProtoEventBoardEvent", eventID="eb_harvest", type="GOAL",
           milestones=["2", "2", "2"],
           milestoneLootTables=["loot_eb_milestone_1", "loot_eb_milestone_2", "loot_eb_milestone_3"],
           milestoneIncompleteIcons=["icon_eb_milestone", "icon_eb_milestone", "icon_eb_milestone"],
           milestoneIncompleteRewardId=["berries", "coins", "coins"], icon="icon_eb_harvest",
           descriptionTitleKey="EventBoard_Harvest_Title", descriptionKey="EventBoard_Harvest_Desc",
           quests=[{"eventName": "eb_harvest", "questId": "eb_quest_harvest", "minLevel": 1,
                    "maxLevel": 0}]),
    record("eb_quest_harvest", "ProtoQuest",
           tasks=[{"id": "eb_task_wheat", "quest": "eb_quest_harvest", "type": "ResourceChanged",
                   "subtype": "currency", "param": "wheat", "amount": 6}]),
    record("loot_eb_milestone_1", "ProtoLootTable", fixedDrops=[{"item": "berries", "amount": 2}]),
    record("loot_eb_milestone_2", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 15}]),
    record("loot_eb_milestone_3", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 30}]),
]

STRINGS.update({
    # The cruise ship: open from level 1 (to a club's members); its one excursion lasts the whole
    # cruise, less 10 seconds at its end (2 to prepare); the cruise server is asked every 5 s.
    "CruiseShipUnlockLevel": "1",
    "CruiseShipExcursionPeriodSeconds": str(END - START),
    "CruiseShipExcursionCooldownSeconds": "10",
    "CruiseShipExcursionPrepSeconds": "2",
    "CruiseShipLeaderboardPeriodSeconds": "600",
    "CruiseShipMinimumStaggerSeconds": "1",
    "CruiseShip_DAO_Update_Period_Seconds": "5",
    "CruiseShip_Use_DLC": "0",
    "CruiseShipMilestoneGoalPercents": "0.01,0.5,1",
})

RECORDS += [
    # The cruise ship: a cruise running for the whole content, its theme's visitors, who ask for
    # the club's orders; each order handed in adds happiness; the milestones pay their loot.
    record("cruise_theme_1", "ProtoCruiseShipTheme", shipVisualPath="Entities/CruiseShip",
           dockDressingVisualPath="Entities/CruiseShip",
           visitors=[{"themeId": "cruise_theme_1", "visitorPrefab": "Entities/CruiseVisitor",
                      "visitorNames": ["Visitor_Name_1", "Visitor_Name_2"],
                      "requestDialogKeys": ["Visitor_Request_1"], "rewardDialogKeys": ["Visitor_Reward_1"]}]),
    record("cruise_1", "ProtoCruiseShip", themeId="cruise_theme_1", startTimestamp=START,
           durationSeconds=END - START, orderCooldownSeconds=5, trashCooldownSeconds=5, personalGoal=1,
           numExcursion=1, skipCoolDownCost=1, skipTrashCooldownCost=1, startNumOrderSlots=2,
           maxNumOrderSlots=2, bonusHappiness=5, mainDialog="CruiseShipOrderboard",
           rewardMilestoneLootIds=["loot_cruise_milestone_1", "loot_cruise_milestone_2",
                                   "loot_cruise_milestone_3"], cruiseIcon="icon_cruise"),
    record("happiness", "ProtoInventoryItem", icon="icon_happiness", forCruiseShip=True),
    record("loot_cruise_milestone_1", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 25}]),
    record("loot_cruise_milestone_2", "ProtoLootTable", fixedDrops=[{"item": "berries", "amount": 3}]),
    record("loot_cruise_milestone_3", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 60}]),
]

RECORDS += [
    # The co-op event, for players in a club: each wheat harvest gives 5 points; the running
    # challenge pays 30 coins once the player's points reach its goal of 5.
    record("exp_coop_event", "ProtoEosExperiment", defaultValue="variant1"),
    record("coop_points", "ProtoInventoryItem", icon="icon_coop_points", isEventPoint=True,
           forEventId="CoopEvent_1"),
    record("coop_points_wheat", "ProtoLootTableChanges", tableName="loot_crop_wheat",
           fixedDrops=[{"item": "coop_points", "amount": 5,
                        "filterExpression": active_for_me("CoopEvent_1")}]),
    record("CoopEvent_1", "ProtoCoopEventV2", startTimestamp=START, endTimestamp=END, levelUnlock=1,
           experiment="exp_coop_event", eventPointItemId="coop_points",
           challenges=[{"challengeId": "coop_challenge_1", "baseGoal": 5, "maxContribution": 50,
                        "rewardsLootTableId": "loot_coop_challenge_1"}],
           megaRewardLootTableId="loot_coop_mega", megaRewardWinCondition="'coop_points 1 getInventoryItemCount () 50 >="),
    record("loot_coop_challenge_1", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 30}]),
    record("loot_coop_mega", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 100}]),

    # The crafting event: its first phase asks for a chicken feed made at the feed mill and pays
    # 25 coins; the second waits behind a time gate that has not opened.
    record("exp_crafting_event", "ProtoEosExperiment", defaultValue="variant1"),
    record("CraftingEvent_1", "ProtoCraftingEventV2", startTimestamp=START, endTimestamp=END,
           levelUnlock=1, experiment="exp_crafting_event",
           phases=[{"phaseId": "craft_phase_1", "phaseQuestId": "craft_phase_1_quest",
                    "rewardsLootTableId": "loot_craft_phase_1"},
                   {"phaseId": "craft_phase_2", "phaseQuestId": "craft_phase_2_quest",
                    "rewardsLootTableId": "loot_craft_phase_2", "unlockExpression": "false",
                    "unlockPrice": 5}]),
    record("craft_phase_1_quest", "ProtoQuest", invisibleAutoComplete=True,
           tasks=[{"id": "craft_phase_1_feed", "quest": "craft_phase_1_quest", "type": "ResourceChanged",
                   "subtype": "currency", "param": "chicken_feed", "amount": 1}]),
    record("craft_phase_2_quest", "ProtoQuest", invisibleAutoComplete=True,
           tasks=[{"id": "craft_phase_2_feed", "quest": "craft_phase_2_quest", "type": "ResourceChanged",
                   "subtype": "currency", "param": "cow_feed", "amount": 1}]),
    record("loot_craft_phase_1", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 25}]),
    record("loot_craft_phase_2", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 40}]),
]
