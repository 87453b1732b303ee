"""The content part's records (see make_protodb.py for how to write them): the avatars a player picks
in the profile, the card that leads to the gem spend confirmation, the first-run tutorial on the new
game's plot, a ruin the market sells, and the boards of the weekly challenge's tournament, whose
league brings a second hero."""

RECORDS = [
    # Avatars (AvatarManager): the default is free; the others are bought once, with coins or gems,
    # and stay the player's (the farmer costs more coins than a new game holds). The avatar picker
    # is on for every player unless the experiment service says otherwise.
    record("tt_avatarpic_onoff", "ProtoEosExperiment", defaultValue="1"),
    record("Avatar_default", "ProtoAvatar", icon="avatar_default", unlockExpression="true"),
    record("Avatar_farmer", "ProtoAvatar", icon="avatar_farmer", currency="coins", amount=150,
           unlockExpression="true"),
    record("Avatar_captain", "ProtoAvatar", icon="avatar_captain", currency="cash", amount=5,
           unlockExpression="true"),
    # The card among the messages of the day that opens the game settings, where the player turns
    # on the confirmation of gem spends.
    record("MOTD_GemSpendConfirm", "ProtoMotd", prefab="MOTD/GemSpendConfirmCard", levelRequirement=1),
]

# A player's picture (Friend.Picture, the profile's ProfileIcon) names its sprite by the avatar's id.
EXTRA_SPRITES = ["Avatar_farmer", "Avatar_captain"]

RECORDS += [
    # The first-run tutorial on the new game's plot (NewGameUserBlob: FirstPlot): the player is led
    # to plant wheat in it, then to harvest it; each step takes only the tap on the plot.
    record("ftue_plant", "ProtoQuest", isFTUE=True, autoStart=True, autoSpawn=True,
           onStartActions=[{"actionType": "ForcePlantAllPlots", "param1": "crop_wheat", "param2": "0,0"}]),
    record("ftue_harvest", "ProtoQuest", isFTUE=True, autoStart=True, autoSpawn=True, spawnsFrom="ftue_plant",
           onStartActions=[{"actionType": "ForceHarvestAllPlots", "param1": "crop_wheat", "param2": "0,0"}]),
]

RECORDS += [
    # A ruin (an adventure) that the market sells and places; the castle keep lists a card for it,
    # with its mastery stars.
    record("ruin_old_tower", "ProtoRuin", prefab="Entities/Ruin", icon="icon_ruin_old_tower",
           marketIcon="icon_ruin_old_tower", showInMarket=True, marketPriority=5, levelUnlock=1,
           purchaseCosts={"coins": 15}, maxInstances=1, ruinType="Adventure",
           masteryLevels=[{"masteryLevel": 1, "masteryPointsRequirement": 10},
                          {"masteryLevel": 2, "masteryPointsRequirement": 30},
                          {"masteryLevel": 3, "masteryPointsRequirement": 60}]),
]

# The weekly challenge's tournament (events.py: WeeklyChallenge_1's tournamentConfigs): its boards
# run in the challenge's rounds (8 seconds every 9 from the challenge's start; a board closes a
# second before its round, so that the round's end finds it over), so that a round's points rank
# the player on the real board among the other players the leaderboard server holds, and the round
# over, the league pays the player's place. The faux board (made-up rivals) runs
# alongside.
WC_START = 1700000000

RECORDS += [
    record("league_wc", "ProtoRealLeague", numParticipants=30, tierPrefix="wc",
           tiers=[{"tierPrefix": "wc", "tierId": "1", "requirements": "true"}], promoteRank=3, demoteRank=25,
           leagueLevel=1,
           rewards=[{"id": "league_wc_1", "rank": 1, "lootTableId": "loot_league_wc_1"},
                    {"id": "league_wc_2", "rank": 2, "lootTableId": "loot_league_wc_2"},
                    {"id": "league_wc_3", "rank": 3, "lootTableId": "loot_league_wc_3"}]),
    record("loot_league_wc_1", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 60}]),
    # The runner-up is consoled with the head gardener (events.py), who overrides the gardener.
    record("loot_league_wc_2", "ProtoLootTable",
           fixedDrops=[{"item": "coins", "amount": 40}, {"item": "hero_head_gardener", "amount": 1}]),
    record("loot_league_wc_3", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 20}]),
    # The tournament's buff reel (events.py), spun with gems for a coin prize.
    record("loot_wc_reel", "ProtoLootTable", fixedDrops=[{"item": "coins", "amount": 5}]),
    record("wc_tournament_real", "ProtoRealLeaderboard", startDateTimestamp=WC_START, periodSeconds=9,
           durationSeconds=7, updateFrequencySeconds=1, leaderboardServerKey="wc_tournament",
           leagueProtoIds=["league_wc"], noLeaguesId="league_wc"),
    # The faux board: two made-up rivals whose scores climb along the curve of Leaderboards/
    # WCTournamentCurves towards their targets (the league's thresholds).
    record("league_wc_faux", "ProtoFauxLeague", numParticipants=3, rankRewardLootIds=["loot_league_wc_3"],
           weeklychallengeTuningThreshholds=[
               {"tierBaseValue": 5, "tierMultipliers": [1], "LvlPctAdd_MinLvl": 1, "LvlPctAdd_MaxLvl": 100,
                "madMultipliers": [1, 1, 1]},
               {"tierBaseValue": 10, "tierMultipliers": [1], "LvlPctAdd_MinLvl": 1, "LvlPctAdd_MaxLvl": 100,
                "madMultipliers": [1, 1, 1]}]),
    record("wc_rival_1", "ProtoFauxLeaderboardMember", nameLocKey="WC_Rival_1", scoreUpdateIntervalSeconds=1,
           scoreUpdateCurveId="steady"),
    record("wc_rival_2", "ProtoFauxLeaderboardMember", nameLocKey="WC_Rival_2", scoreUpdateIntervalSeconds=1,
           scoreUpdateCurveId="steady"),
    record("wc_tournament_faux", "ProtoFauxPeriodicLeaderboard", startDateTimestamp=WC_START, periodSeconds=9,
           durationSeconds=7, updateFrequencySeconds=1, potentialParticipantProtoIds=["wc_rival_1", "wc_rival_2"],
           curvesPrefabName="Leaderboards/WCTournamentCurves", leagueProtoIds=["league_wc_faux"]),
]
