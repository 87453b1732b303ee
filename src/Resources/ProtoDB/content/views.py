"""The views part's content records (see make_protodb.py for how to write them): the currencies that
the HUD counts and that doobers carry, and the sprites that the views name in code."""

RECORDS = [
    record("coins", "ProtoInventoryItem", icon="coins_icon"),
    record("cash", "ProtoInventoryItem", icon="cash_icon"),
    record("xp", "ProtoInventoryItem", icon="xp_icon"),
    # Whether a gem spend asks for confirmation first (InventoryHelper.ConfirmCurrencyDeduction asks
    # in variant 2); the players who are not in it do not.
    record("tt_key_spend_confirmation", "ProtoEosExperiment", defaultValue="control"),
]

# SVDoober shows the soft currency with this sprite; FastFinish's pick shows this one by default.
EXTRA_SPRITES = ["CoinIconsingle_01_icon", "ShieldCraftable_02_Icon"]
