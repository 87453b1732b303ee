"""The social part's content records (see make_protodb.py for how to write them): the speed seed
that friends send each other as the sunshine gift, and the farm hand (knight) that club members
lend each other."""

RECORDS = [
    record("speedseed", "ProtoInventoryItem", icon="icon_speedseed"),
    record("hero_farmhand", "ProtoHero", icon="icon_hero_farmhand", canLend=True, heroType="Hero"),
]
