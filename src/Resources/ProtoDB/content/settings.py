"""Settings: the ProtoSetting records that the managers read by name (see make_protodb.py)."""

# Settings with a string value.
STRINGS = {
    "SoftCostCurrency": "coins",
    "HardCostCurrency": "cash",
    "SpecialCostCurrency": "pearls",
    "SpecialCostCurrencyNames": "pearls_red;pearls_green;pearls_blue",
    "ConsumablesCurrency": "consumables",
    "FarmPlot": "farm_plot",
    "AndroidMarketURL": "",
    "FVHSAndroidURL": "",
    "FVHSStoreAndroidURL": "",
    "FVHSStoreAndroidURLTracker": "",
    "W2EPPrioritySettings": "unity",
}

# Settings with an expression value, as its tokens in reverse Polish order.
EXPRESSIONS = {
    "AllianceChatNotifsEnabled": ["false"],
    "BuyPage_EscalatingStarterPack_OnOff": ["false"],
    "BuyPage_NewDialog": ["false"],
    "BuyPage_NewLayout": ["false"],
    "BuyPage_ShowThemePack": ["false"],
    "Buypage_Phase2ThemePacks_OnOff": ["false"],
    "ConsumablesAvailable": ["false"],
    "TwiceIsNiceActive": ["false"],
    "TwiceIsNiceSelect": ["false"],
}

RECORDS = []
