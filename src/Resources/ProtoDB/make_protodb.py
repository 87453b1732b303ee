#!/usr/bin/env python3
"""Writes ProtoDB.bytes, the content database that GameProtoDatabase loads ("ProtoDB/ProtoDB"):
the plainest content that lets the game start headless. Run it again after changing the lists.
Wire format, as SVProtoSerializer2 reads it: ProtoDatabase field 1 is a map entry {1: id,
2: ProtoData}; a ProtoSetting is ProtoData's sub-message 113 with {2: stringValue,
3: ProtoExpression {1: rpn token, repeated}}."""
import os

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


def varint(n):
    out = bytearray()
    while True:
        b = n & 0x7F
        n >>= 7
        out.append(b | (0x80 if n else 0))
        if not n:
            return bytes(out)


def field(number, payload):
    if isinstance(payload, str):
        payload = payload.encode("utf-8")
    return varint(number << 3 | 2) + varint(len(payload)) + payload


def setting(string_value=None, tokens=None):
    body = b""
    if string_value is not None:
        body += field(2, string_value)
    if tokens is not None:
        body += field(3, b"".join(field(1, t) for t in tokens))
    return field(113, body)


def database():
    out = b""
    for key, value in sorted(STRINGS.items()):
        out += field(1, field(1, key) + field(2, setting(string_value=value)))
    for key, tokens in sorted(EXPRESSIONS.items()):
        out += field(1, field(1, key) + field(2, setting(tokens=tokens)))
    return out


with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "ProtoDB.bytes"), "wb") as f:
    f.write(database())
