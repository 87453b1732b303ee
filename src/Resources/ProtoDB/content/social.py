"""The social part's content records (see make_protodb.py for how to write them): the speed seed
that friends send each other as the sunshine gift, the farm hand (knight) that club members lend
each other, and the welcome wagon's message of the day (opened from the messages, not popped up)."""

RECORDS = [
    record("speedseed", "ProtoInventoryItem", icon="icon_speedseed"),
    record("hero_farmhand", "ProtoHero", icon="icon_hero_farmhand", canLend=True, heroType="Hero"),
    record("motd_welcome_wagon", "ProtoMotd", cardType="WelcomeWagon", prefab="UIPrefabs/WelcomeWagonMOTD",
           cardDataProtoId="", autopopRequirements="false"),
]
