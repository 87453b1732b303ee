"""The social part's content records (see make_protodb.py for how to write them): the speed seed
that friends send each other as the sunshine gift, the farm hand (knight) that club members lend
each other, the welcome wagon's message of the day (opened from the messages, not popped up), and
the main leaderboard: weekly periods from a Monday, one league of 30 players in one tier; the
experiments poll's club bucket (the club id modulo this value) and the speed seeds that the speed
seed intro grants."""

STRINGS = {
    "GuildExperimentModValue": "10",
    "GiftingInitialSpeedSeedGrant": "5",
    # Where a club's message of the day is put: the app, the club and the language fill it in.
    "GuildsUpdateMotdUrl": "apps/{0}/guilds/{1}/meta?lang={2}",
}

RECORDS = [
    record("speedseed", "ProtoInventoryItem", icon="icon_speedseed"),
    record("hero_farmhand", "ProtoHero", icon="icon_hero_farmhand", canLend=True, heroType="Hero"),
    record("motd_welcome_wagon", "ProtoMotd", cardType="WelcomeWagon", prefab="UIPrefabs/WelcomeWagonMOTD",
           cardDataProtoId="", autopopRequirements="false"),
    record("league_bronze", "ProtoRealLeague", numParticipants=30, tierPrefix="bronze",
           tiers=[{"tierPrefix": "bronze", "tierId": "1", "requirements": "true"}], promoteRank=3, demoteRank=25,
           leagueLevel=1),
    record("WRR_Leaderboard_01", "ProtoRealLeaderboard", startDateTimestamp=1704067200, periodSeconds=604800,
           durationSeconds=604800, updateFrequencySeconds=60, leaderboardServerKey="wrr",
           leagueProtoIds=["league_bronze"], noLeaguesId="league_bronze"),
]
