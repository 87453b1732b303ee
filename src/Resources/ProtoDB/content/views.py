"""The views part's content records (see make_protodb.py for how to write them): the currencies that
the HUD counts and that doobers carry, and the sprites that the views name in code."""

STRINGS = {
    # Gem spends may be confirmed by a second press, for the players who turn that on (the player
    # preference that InventoryHelper reads).
    "GemSpendConfirmationEnabled": "1",
}

RECORDS = [
    record("coins", "ProtoInventoryItem", icon="coins_icon", hardCashPrice=1),
    record("cash", "ProtoInventoryItem", icon="cash_icon"),
    record("xp", "ProtoInventoryItem", icon="xp_icon"),
    # Whether a gem spend asks for confirmation first (InventoryHelper.ConfirmCurrencyDeduction asks
    # in variant 2); the players who are not in it do not.
    record("tt_key_spend_confirmation", "ProtoEosExperiment", defaultValue="control"),
    # The store's packages (IAPv2Dialog's coins and cash pages), two a page, each sold under the
    # item code of a product of the shipped catalog (Resources IAP/catalog).
    record("iap_coins_1", "ProtoInAppPurchase", itemCode="coins_pack_1", icon="coins_icon", showToUser=True,
           cardType="Coins", currencyAmounts={"coins": 500}),
    record("iap_coins_2", "ProtoInAppPurchase", itemCode="coins_pack_2", icon="coins_icon", showToUser=True,
           cardType="Coins", currencyAmounts={"coins": 1500}),
    record("iap_cash_1", "ProtoInAppPurchase", itemCode="cash_pack_1", icon="cash_icon", showToUser=True,
           cardType="Keys", currencyAmounts={"cash": 10}),
    record("iap_cash_2", "ProtoInAppPurchase", itemCode="cash_pack_2", icon="cash_icon", showToUser=True,
           cardType="Keys", currencyAmounts={"cash": 30}),
]

# SVDoober shows the soft currency with this sprite; FastFinish's pick shows this one by default.
EXTRA_SPRITES = ["CoinIconsingle_01_icon", "ShieldCraftable_02_Icon"]
