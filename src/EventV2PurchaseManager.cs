/*
 * Buys and activates an event boost, trying payment sources in a fixed order: owned consumables,
 * then the boost's own currency after a confirmation, then keys when that currency is coins and
 * the player lacks enough, and otherwise a request for more premium currency. Each accepted path
 * ends in CompletePurchaseBoost, which removes the payment, records stats and activates the boost.
 * The declined and short paths leave the inventory untouched.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;
using System.Collections.Generic;

public static class EventV2PurchaseManager
{
    public static void PurchaseBoost(ProtoBoost protoBoost)
    {
        SVInventory inventory = InventoryHelper.Currency;
        // Without a currency inventory the purchase is dropped silently, with no dialog or
        // notification.
        if (inventory == null)
        {
            return;
        }
        string currency = protoBoost.currency;
        int price = protoBoost.GetPrice();
        var consumableItem = BoostManager.GetConsumableItem(protoBoost);
        // Consumables are used whenever the player holds enough of them, even if the currency
        // would also cover the price.
        bool usingConsumable = consumableItem != null && BoostManager.HasEnoughConsumablesToActivate(protoBoost);
        if (usingConsumable == true)
        {
                //Using the consumable version of the boost.
                CompletePurchaseBoost(protoBoost, consumableItem.id,
                BoostManager.GetConsumableAmount(protoBoost), inventory);

        }
        else if (inventory.GetCount(currency) >= price)
        {
            // Player has enough currency to buy the boost

            InventoryHelper.ConfirmCurrencyDeduction(currency, price,
                inventory, "PurchaseBoost", () =>
                {
                    // CALLBACK YES - player has enough currency and chose to continue
                    CompletePurchaseBoost(protoBoost, currency, price, inventory);
                },
                () =>
                {
                    // CALLBACK NO - player chose not to continue
                });
        }
        else if (currency == "coin")
        {
            //Not enough coins, use keys to buy boost

            price = protoBoost.GetPrice();
            Dictionary<string, int> itemsToBeBought = new Dictionary<string, int>();
            itemsToBeBought.Add(protoBoost.currency, price);
            // Prices the coin shortfall in keys; this number is shown on the dialog button and is
            // the key amount removed on acceptance.
            int keyCostForCoins = InventoryHelper.GetRemainingItemsCost(itemsToBeBought, inventory, 0);
            int percentBonus = protoBoost.GetModifierAmountByType(BoostModifierType.EventPoints);

            var currencyToken = ZLoc.TK("Item", currency + "_name", "count", percentBonus);
            string itemDescription = ZLoc.T2("Dialogs", "Event_MarketCard_Boost", new object[] { "percent", percentBonus });
            string title = ZLoc.T2("Dialogs", "BuyItems_Title", new object[] { "currency", currencyToken });
            string body = ZLoc.T2("Dialogs", "BuyItems_Body", new object[]
            {
                "itemName", itemDescription,
                "currency", currencyToken
            });

            BuyThroughDialog.Open(title, body, ZLoc.T("App", "BuyEm", null), WellezoConvert.ToStringInvariant(keyCostForCoins), () =>
            {
                // CALLBACK YES - player chose to pay with keys
                inventory.Remove("key", keyCostForCoins, "PurchaseBoost", itemDescription);
                // Completion then runs with the coin currency and price, the same arguments the
                // confirmed-currency branch passes.
                CompletePurchaseBoost(protoBoost, currency, price, inventory);
            },
            () =>
            {
                // CALLBACK NO - player chose not to continue
            });
        }
        else
        {
            //Not enough currency. Redirect to premium currency purchase dialog.
            int remainingCost = InventoryHelper.GetRemainingItemCost(currency, protoBoost.GetPrice(), inventory, 0);

            SVEngineNotifications.RaiseNeedMorePremiumCurrency("merchant",
                "PurchaseBoost", remainingCost);
        }
    }

    /// <summary>
    /// Shared final step. The consumable branch passes the item id and consumable amount as
    /// currency and price, so the stats record the consumable rather than a currency. Stats are
    /// skipped when no StatManager exists, but the boost is still activated.
    /// </summary>
    private static void CompletePurchaseBoost(ProtoBoost protoBoost, string currency, int price, SVInventory inventory)
    {
        inventory.Remove(currency, price, "PurchaseBoost", protoBoost != null ? protoBoost.GetItemName() : "could not retrieve name of the boost");
        //Track it!
        if (StatManager.Instance != null)
        {
            StatManager.Instance.TrackEconomy(-price, currency, "outflow", "event", "boost", protoBoost.id, protoBoost.typeID);
            StatManager.Instance.TrackCount("game_actions", protoBoost.typeID, "boost", protoBoost.id, 1);
        }

        BoostManager.ActivateBoost(protoBoost);
    }
}
