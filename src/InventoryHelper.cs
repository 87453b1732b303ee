using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Wellezo.Core.Util;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;

// Used as a catch-all to centralize frequently used inventory calls cleanly
public class InventoryHelper
{
	public const string GEM_SPEND_CONFIRM_PREF_KEY = "gemspendconfirm";

	//Getters for popular inventories
	public static SVInventory Currency { get { return SVPlayer.Instance == null ? null : SVPlayer.Instance.GetInventory("currency"); } }
	public static SVInventory Doobers { get { return SVPlayer.Instance == null ? null : SVPlayer.Instance.GetInventory("doobers"); } }
	public static SVInventory Flags { get { return SVPlayer.Instance == null ? null : SVPlayer.Instance.GetInventory("flags"); } }
	public static SVInventory Items { get { return SVPlayer.Instance == null ? null : SVPlayer.Instance.GetInventory("items"); } }
	public static GrantedMarketItemInventory GrantedMarketItems { get { return SVPlayer.Instance == null ? null : (GrantedMarketItemInventory)SVPlayer.Instance.GetInventory("grantedItem"); } }

	public static bool IsFlagSet(string flagName)
	{
		SVPlayer player = SVPlayer.Instance;
		// A missing player or flags inventory reads as unset instead of throwing.
		SVInventory ifl = player == null ? null : player.GetInventory("flags");
		return ifl != null && ifl.GetCount(flagName) > 0;
	}

	public static object isFlagSet(ProtoExpressionEvalContext evalContext, object[] args)
	{
		// This is an expression-language entry point; the argument count is checked before args[0]
		// is cast.
		ProtoExpression.CheckArgCount("isFlagSet", args, new[] { "flagName" });

		string flagName = (string)args[0];

		return IsFlagSet(flagName);
	}

	public static object getFlag(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getFlag", args, new[] { "flagName" });

		SVPlayer player = SVPlayer.Instance;
		SVInventory ifl = player == null ? null : player.GetInventory("flags");

		string flagName = (string)args[0];

		// Returns the raw count, and 0 when there is no player or flags inventory.
		return ifl != null ? ifl.GetCount(flagName) : 0;
	}

	// A convenience function for adding to an inventory.
	public static void AddItem(string inventoryName, string itemName, int amount, string reason)
	{
		SVPlayer svplayer = SVPlayer.Instance;
		// Assumes a player and a valid inventory name; either being null throws.
		SVInventory inv = svplayer.GetInventory(inventoryName);
		inv.Add(itemName, amount, reason);
	}

	/// <summary>
	/// Sets the item to a specific amount in the Currency inventory
	/// </summary>
	public static void DebugSetItem(string itemName, int amount)
	{
		int currentAmount = Currency.GetCount(itemName);
		// Removal is skipped at zero, so the count ends at exactly the requested amount.
		if (currentAmount > 0)
		{
			Currency.Remove(itemName, currentAmount, "debug");
		}

		Currency.Add(itemName, amount, "debug");
	}

	/// <summary>
	/// Checks an inventory for an item and sets it to at least the minimum value.
	/// Does nothing if the inventory already has at least the minimum value.
	/// </summary>
	public static void SetItemMinimumTo(string inventoryName, string itemName, int minimum, string reason)
	{
		SVPlayer svplayer = SVPlayer.Instance;
		SVInventory inv = svplayer.GetInventory(inventoryName);
		int currentAmount = inv.GetCount(itemName);
		if (currentAmount < minimum)
		{
			// Only the shortfall is added. Current 3 with minimum 10 adds 7.
			inv.Add(itemName, minimum - currentAmount, reason);
		}
	}

	public static bool CheckItems(IEnumerable<KeyValuePair<string, int>> requirement, SVInventory fromInventory)
	{
		//iterate through all items in the requirements collection
		foreach (KeyValuePair<string, int> kv in requirement)
		{
			string itemName = kv.Key;
			int requiredCount = kv.Value;
			int actualCount = fromInventory.GetCount(itemName);
			// Returns at the first shortfall. An empty requirement passes.
			if (actualCount < requiredCount)
			{
				//if we don't have enough of this item, the site fails the requirement test
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Passed in a Key/Value of item name and amount, will return a dictionary of with all the items not in your inventory
	/// </summary>
	/// <param name="requirement"></param>
	/// <param name="fromInventory"></param>
	/// <returns></returns>
	public static Dictionary<string, int> GetRemainingItems(IEnumerable<KeyValuePair<string, int>> requirement, SVInventory fromInventory)
	{
		Dictionary<string, int> missingItems = new Dictionary<string, int>();
		if (requirement == null)
		{
			return missingItems;
		}

		//iterate through all items in the requirements collection
		foreach (KeyValuePair<string, int> kv in requirement)
		{
			string itemName = kv.Key;
			int requiredCount = kv.Value;
			int actualCount = fromInventory.GetCount(itemName);
			if (actualCount < requiredCount)
			{
				// We don't have enough of the item.
				missingItems[itemName] = requiredCount - actualCount;
			}
		}
		return missingItems;
	}

	/// <summary>
	/// Returns the cost of an items of a certain quantity, in crowns
	/// </summary>
	public static int GetRemainingItemCost(string itemName,
		int requiredCount, SVInventory fromInventory,
		int cap = 0)
	{
		int totalcost = 0;
		ItemManager im = ItemManager.Instance;
		int actualCount = fromInventory.GetCount(itemName);
		int remainingItemCount = Mathf.Max(requiredCount - actualCount, 0);
		//iterate through all items in the requirements collection
		if (actualCount < requiredCount)
		{
			// We don't have enough of the item to begin with, and also not enough to account for the boost, so we need to buy
			int cost = im.GetItemCost(itemName, remainingItemCount);
			totalcost += cost;
		}

		// A cap of 0 or less means no cap.
		if (cap > 0)
		{
			// The cap limits the total after it is summed, not each item.
			totalcost = Mathf.Min(cap, totalcost);
		}

		return totalcost;
	}

	public static int GetRemainingItemsCost(IEnumerable<KeyValuePair<string, int>> requirement,
		SVInventory fromInventory,
		int cap = 0)
	{
		if (requirement == null) { return 0; }

		int totalcost = 0;
		ItemManager im = ItemManager.Instance;
		//iterate through all items in the requirements collection
		foreach (KeyValuePair<string, int> kv in requirement)
		{
			string itemName = kv.Key;
			int requiredCount = kv.Value;
			int actualCount = fromInventory.GetCount(itemName);
			int remainingItemCount = Mathf.Max(requiredCount - actualCount, 0);
			if (actualCount < requiredCount)
			{
				// We don't have enough of the item to begin with, and also not enough to account for the boost, so we need to buy
				int cost = im.GetItemCost(itemName, remainingItemCount);
				totalcost += cost;
			}
		}

		if (cap > 0)
		{
			totalcost = Mathf.Min(cap, totalcost);
		}

		return totalcost;
	}

	public static string GetDefaultLocalizedMissingItemText(ProtoInventoryItem missingItem, int amount)
	{
		return ZLoc.T2("Dialogs", "NeedMoreItems",
			"itemName", missingItem.GetItemNameToken(HeroItemExtensions.ItemNameType.Default)) + "\n" + missingItem.GetHintText();
	}

	/// <summary>
	/// Attempts to deduct all the i/k/v pairs requested by requirement from the fromInventory.
	/// Returns true is successful, and false if the fromInventory lacks sufficient funds to cover the requirements.
	/// (all-or-nothing--no reduction if the method returns false)
	/// </summary>
	public static bool DeductRequirements(IEnumerable<KeyValuePair<string, int>> requirement, SVInventory fromInventory, string reason, int cap = 0, string rewardName = null)
	{
		int ignored = 0;
		if (string.IsNullOrEmpty(rewardName))
		{
			const string format = "< {0} - {1} >";
			StringBuilder sb = new StringBuilder();
			if (requirement != null)
			{
				foreach (var requirementPair in requirement)
				{
					sb.AppendFormat(format, requirementPair.Key, requirementPair.Value);
				}
			}

			// rewardName stays null when there are no requirements, so the overload logs only
			// "Purchased".
			if (sb != null && !string.IsNullOrEmpty(sb.ToString()))
			{
				rewardName = "Requirements- " + sb.ToString();
			}
		}
		// Callers of this overload get no crown cost or purchased-resource breakdown.
		return DeductRequirements(requirement, fromInventory, ref ignored, null, reason, cap, rewardName);
	}

	/// <summary>
	/// Attempts to deduct all the i/k/v pairs requested by requirement from the player's fromInventory.
	/// For any resource purchase attempts that exceed the fromInventory the hard crown cost for these missing amounts
	/// are totaled and deducted from the crown inventory.
	///
	/// Returns true is successful, and false if the fromInventory lacks sufficient funds to cover the requirements.
	/// (all-or-nothing--no reduction if the method returns false)
	/// </summary>
	public static bool DeductRequirements(IEnumerable<KeyValuePair<string, int>> requirement, SVInventory fromInventory, ref int crownCost, Dictionary<string, int> resourcesPurchased, string reason, int cap = 0, string rewardName = null)
	{
		int totalCrowncost = 0;
		ItemManager im = ItemManager.Instance;
		Dictionary<string, int> itemsToDeduct = new Dictionary<string, int>();

		if (requirement != null)
		{
			foreach (KeyValuePair<string, int> kv in requirement)
			{
				// Deducting the requirement items from the requirement dictionary
				// into a seperate dictionary so the requirement dictionary is not modified
				// There by not affecting the dependent script's execution
				// Modifying the requirement dictionary is preventing to retry the boost
				string resourceName = kv.Key;
				int reqCount = kv.Value;
				int iCount = fromInventory.GetCount(resourceName);
				if (iCount < reqCount)
				{

					// Any partial stock is spent first; only the shortfall is priced in premium
					// currency. Holding 4 of 10 deducts 4 and buys 6.
					if (iCount > 0)
					{
						itemsToDeduct.Add(resourceName, iCount);
					}


					// We don't have enough of the item to begin with, and also not enough to account for the boost, so we need to buy
					int resourceAmount = Mathf.Max(reqCount - iCount, 0);
					totalCrowncost += im.GetItemCost(resourceName, resourceAmount);
					if (resourcesPurchased != null)
					{
						// Dictionary.Add throws if the requirement lists the same resource twice,
						// or if the caller passed in a non-empty dictionary.
						resourcesPurchased.Add(resourceName, resourceAmount);
					}
				}
				else
				{
					if (reqCount > 0)
					{
						itemsToDeduct.Add(resourceName, reqCount);
					}
				}
			}
		}

		if (cap > 0)
		{
			totalCrowncost = Mathf.Min(cap, totalCrowncost);
		}

		string premiumCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");

		// The premium check runs before any removal. Note that held premium currency may also be
		// listed in itemsToDeduct.
		if (fromInventory.GetCount(premiumCurrency) >= totalCrowncost)
		{
			// build up reward string based upon "< {0} - {1} >" with KeyValuePair of purchased resources <...><...>,
			// where 0 is the key and 1 is the quantity
			const string format = "< {0} - {1} >";
			StringBuilder sb = new StringBuilder();
			if (resourcesPurchased != null)
			{
				foreach (var resourcePair in resourcesPurchased)
				{
					sb.AppendFormat(format, resourcePair.Key, resourcePair.Value);
				}
			}
			string purchasedForString = "Purchased";
			if (!string.IsNullOrEmpty(rewardName))
			{
				purchasedForString += " for- '" + rewardName + "'";
			}
			if (!string.IsNullOrEmpty(sb.ToString()))
			{
				purchasedForString += " Resources - " + sb;
			}
			// Spend hard currency for the missing requirement items, with an additional reference in the inventory "reward" argument to all the resources purchased
			// We also add this reward argument to the reason in addition to the above rewardName to cover both RTL reporting and end user email
			fromInventory.Remove(premiumCurrency, totalCrowncost, reason, purchasedForString);

			// Deduct the actual requirement items in the first pass.
			fromInventory.DeductInventory(itemsToDeduct, reason);

			// crownCost is written only on success and stays untouched on failure.
			crownCost = totalCrowncost;
			return true;
		}

		return false;
	}

	// Some methods to set inventory directly.
	// flags
	public static void SetFlag(string flagName, int value)
	{
		SVPlayer player = SVPlayer.Instance;
		if (player == null)
		{
			return;
		}

		SVInventory ifl = player.GetInventory("flags");
		if (ifl == null)
		{
			return;
		}

		int deltaValue = value - ifl.GetCount(flagName);
		// A delta of zero takes the remove branch with amount 0.
		if (deltaValue > 0)
		{
			ifl.Add(flagName, deltaValue, "Flag");
		}
		else
		{
			ifl.Remove(flagName, -deltaValue, "Flag");
		}

		// Every flag change asks for a save, so avoid calling this in tight loops.
		SVGameManager.RequestSaveUserBlob();
	}

	public static int GetFlag(string flagName)
	{
		SVPlayer player = SVPlayer.Instance;
		if (player == null)
		{
			return 0;
		}

		SVInventory ifl = player.GetInventory("flags");
		if (ifl == null)
		{
			return 0;
		}

		return ifl.GetCount(flagName);
	}

	// Progress
	public static void AddProgress(int amount = 1)
	{
		Currency.Add("progress", amount, "Progress");
	}
	public static void ResetProgress()
	{
		Currency.Remove("progress", Currency.GetCount("progress"), "ResetProgress");
	}

	/// <summary>
	/// generic 'highwater flag' function
	/// If we are passed the highwater in the flag, then update it. Otherwise do nothing.
	/// </summary>
	public static void HighWaterFlag(string highWaterFlagName, int current)
	{
		var highwater = Flags.GetCount(highWaterFlagName);

		// The flag only ever rises. Highwater 5 with current 8 adds 3.
		if (current > highwater)
		{
			int diff = current - highwater;
			Flags.Add(highWaterFlagName, diff, "Flag");
		}
	}
	/// <param name="skipStorageCheck">If true, don't check for farm storage limit. This is useful when user has enough space within their current inventory.</param>
	public static void BuyItemFlow(string itemName, int quantity, string currency, int cost, SVInventory inventory, System.Action completeCallback, string trackInfo, bool skipStorageCheck = false)
	{
		// The overflow check runs even when it is skipped, so FarmStorageManager must exist either
		// way.
		StorageCheckResult storageCheck = FarmStorageManager.Instance.CheckForOverflow(itemName, quantity);
		if (skipStorageCheck || storageCheck.success)
		{
			ProtoInventoryItem itemData = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
			ILocalizerToken itemToken = itemData.GetItemNameToken();
			ILocalizerToken currencyToken = ZLoc.TK("Item", currency + "_name");
			string title = ZLoc.T2("Dialogs", "BuyItems_Title", "currency", currencyToken);
			string message = ZLoc.T2("Dialogs", "BuyItems_Body", "itemName", itemToken, "currency", currencyToken);

			BuyFlow(currency, cost, inventory, completeCallback, trackInfo, itemName, title, message);
		}
		else
		{
			FarmStorageManager.ShowUpgradeDialog(storageCheck, FarmStorageType.Barn);
		}
	}

	public static void BuyFlow(string currency, int cost, SVInventory inventory, System.Action completeCallback, string trackInfo, string trackInfo2, string buyTitleText = null, string buyBodyText = null)
	{
		string premiumCurrency = (string) SVProtoDatabase.GetSetting("HardCostCurrency");
		SVInventory cinv = InventoryHelper.Currency;
		int sourceCount = cinv.GetCount(currency);
		// They already have enough, deduct it now
		if (sourceCount >= cost)
		{
			// We warn the player before continuing with a resource spend.
			ConfirmCurrencyDeduction(currency, cost, inventory, trackInfo, () => PerformBuyFlow(currency, cost, inventory, completeCallback, trackInfo));
		}
		else
		{
			// Premium currency cannot be bought with itself, so a premium shortfall goes to the
			// get-more-premium notification.
			if (currency == premiumCurrency)
			{
				SVEngineNotifications.RaiseNeedMorePremiumCurrency(trackInfo, trackInfo2, cost);
			}
			else
			{
				// Only the missing amount is priced. Cost 50 with 30 held buys 20.
				int numCurrencyNeeded = cost - sourceCount;
				int hardCost = ItemManager.Instance.GetItemCost(currency, numCurrencyNeeded);
				BuyThroughDialog.Open(buyTitleText, buyBodyText, ZLoc.T("App", "BuyEm"), WellezoConvert.ToStringInvariant(hardCost), () =>
				{
					PremiumBuyForBuyFlow(hardCost, currency, numCurrencyNeeded, cost, inventory, completeCallback, trackInfo, trackInfo2);
				}, () => { });
			}
		}
	}

	public static void PremiumBuyForBuyFlow(int hardCost, string targetCurrency, int numCurrencyToBuy, int targetCost, SVInventory targetInventory, System.Action completeCallback, string trackInfo, string trackInfo2)
	{
		SVInventory currencyInventory = InventoryHelper.Currency;
		string hardCostCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");

		if (hardCost > 0 && currencyInventory.GetCount(hardCostCurrency) >= hardCost)
		{
			// We warn the player before continuing with a resource spend.
			ConfirmCurrencyDeduction(hardCostCurrency, hardCost, currencyInventory, trackInfo, () => PerformBuyFlow(hardCostCurrency, hardCost, currencyInventory, () =>
		   {
			   targetInventory.Add(targetCurrency, numCurrencyToBuy, "InventoryHelper.PremiumBuyForBuyFlow trackInfo=" + trackInfo + " trackInfo2=" + trackInfo2);
			   StatManager.Instance.TrackEconomy(hardCost, (string)SVProtoDatabase.GetSetting("HardCostCurrency"), "outflow", "buythrough_resources", trackInfo, trackInfo2);
			   // After topping up, BuyFlow runs again, so the player now has enough and reaches
			   // the normal confirm-and-spend path.
			   BuyFlow(targetCurrency, targetCost, targetInventory, completeCallback, trackInfo, trackInfo2);
		   }, trackInfo2));
		}
		else if (hardCost <= 0)
		{
			// A free top-up skips confirmation and still goes through PerformBuyFlow for a
			// zero-cost deduction.
			PerformBuyFlow(hardCostCurrency, hardCost, currencyInventory,
			() => BuyFlow(targetCurrency, targetCost, targetInventory, completeCallback, trackInfo, trackInfo2), trackInfo2);
		}
		else
		{
			SVEngineNotifications.RaiseNeedMorePremiumCurrency(trackInfo, trackInfo2, hardCost);
		}
	}

	public static void PerformBuyFlow(string currency, int cost, SVInventory inventory, System.Action completeCallback, string trackInfo)
	{
		string premiumCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
		int premiumCost = 0;
		Dictionary<string, int> resourcesPurchased = new Dictionary<string, int>();
		var costs = new[] { new KeyValuePair<string, int>(currency, cost) };
		// With one cost entry, any shortfall of currency is bought with premium inside
		// DeductRequirements.
		if (DeductRequirements(costs, inventory, ref premiumCost, resourcesPurchased, trackInfo))
		{
			foreach (var resourcePair in resourcesPurchased)
			{
				// No need to track 0 increases or for the premium currency itself of course
				if (resourcePair.Key != premiumCurrency)
				{
					StatManager.Instance.TrackEconomy(resourcePair.Value, resourcePair.Key, "inflow",
						"out_of_" + resourcePair.Key + "s", trackInfo, resourcePair.Key, "free_credit");
				}
			}
			completeCallback();
		}
		else if (currency == premiumCurrency)
		{
			SVEngineNotifications.RaiseNeedMorePremiumCurrency(trackInfo, string.Empty, cost);
		}
	}

	public static void BuyFlow(KeyValuePair<string, int>[] costs, Action<bool> completeCallback, string trackInfo, string trackInfo2)
	{
		if(costs == null || costs.Length == 0)
		{
			completeCallback(true);
			return;
		}

		Dictionary<string, int> remainingCost = InventoryHelper.GetRemainingItems(costs, InventoryHelper.Currency);

		// Any shortfall stops the spend here; the deduction below runs only when everything is
		// already held.
		if (remainingCost.Count > 0)
		{
			// Player needs resources
			if(remainingCost.ContainsKey(GameProtoDatabase.GetHardCostCurrencyName()))
			{
				// The player doesn't have enough crowns (the crowns is included in the price).
				SVEngineNotifications.RaiseNeedMorePremiumCurrency(trackInfo, trackInfo2, remainingCost[GameProtoDatabase.GetHardCostCurrencyName()]);
				if (completeCallback != null)
				{
					completeCallback(false);
				}
			}
			else
			{
				OutOfResourceDialog.Open(remainingCost,
					() => PremiumBuyForBuyFlow(costs, remainingCost, completeCallback, trackInfo, trackInfo2),
					() => { });
			}
			return;
		}

		// Player found enough resources. Spend them!
		InventoryHelper.ConfirmCurrencyDeduction(costs,
			trackInfo,
			()=>
			{
				bool success = DeductRequirementsWithPremiumBackup(costs, trackInfo);
				if (completeCallback != null)
				{
					completeCallback(success);
				}
			},
			()=>
			{
				if (completeCallback != null)
				{
					completeCallback(false);
				}
			});
	}

	public static void PremiumBuyForBuyFlow(KeyValuePair<string, int>[] originalCosts, Dictionary<string, int> missingItems, Action<bool> completeCallback, string trackInfo, string trackInfo2)
	{
		string premiumCurrency = GameProtoDatabase.GetHardCostCurrencyName();
		// The price is recomputed from the original costs against current stock, not from
		// missingItems, so it reflects the balance at click time.
		int hardCost = GetRemainingItemsCost(originalCosts, InventoryHelper.Currency);
		if(InventoryHelper.Currency.GetCount(premiumCurrency) >=hardCost)
		{
			// We warn the player before continuing with a resource spend.
			ConfirmCurrencyDeduction(premiumCurrency, hardCost, InventoryHelper.Currency, trackInfo,
			() =>
			{
				bool success = DeductRequirementsWithPremiumBackup(originalCosts, trackInfo);
				if (completeCallback != null)
				{
					completeCallback(success);
				}
			});
		}
		else
		{
			SVEngineNotifications.RaiseNeedMorePremiumCurrency(trackInfo, trackInfo2, hardCost);
			if (completeCallback != null)
			{
				completeCallback(false);
			}
		}
	}

	public static bool DeductRequirementsWithPremiumBackup(KeyValuePair<string, int>[] costs, string trackInfo)
	{
		string premiumCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
		int premiumCost = 0;
		Dictionary<string, int> resourcesPurchased = new Dictionary<string, int>();
		if(InventoryHelper.DeductRequirements(costs, InventoryHelper.Currency, ref premiumCost, resourcesPurchased, trackInfo))
		{
			foreach (var resourcePair in resourcesPurchased)
			{
				// No need to track 0 increases or for the premium currency itself of course
				if (resourcePair.Key != premiumCurrency)
				{
					StatManager.Instance.TrackEconomy(resourcePair.Value, resourcePair.Key, "inflow",
						"out_of_" + resourcePair.Key + "s", trackInfo, resourcePair.Key, "free_credit");
				}
			}

			if(premiumCost > 0)
			{
				StatManager.Instance.TrackEconomy(premiumCost, premiumCurrency, "outflow", "out_of_resources", trackInfo, string.Empty, string.Empty);
			}
			return true;
		}
		return false;
	}

	public static void ConfirmCurrencyDeduction(KeyValuePair<string, int>[] costs,
		string trackInfo, System.Action confirmCallback, System.Action cancelCallback = null)
	{
		// Confirms each cost in turn, starting at index 0; the final callback runs only after
		// every entry is accepted.
		RecursiveConfirmCurrencyDeduction(costs, 0, trackInfo, confirmCallback, cancelCallback);
	}

	/// <summary>
	/// Grants back the item costs when a user tries to spend resources but is missing some.
	///
	/// This method checks to see if there are any items missing and adds back the appropriate amount
	/// of that item/resource to the players inventory (so when they are purchasing the item they are
	/// only purchasing the resources they're lacking of that item) but also adds the crowns that
	/// the policy script previously put into the costs list to the players inventory
	/// </summary>
	public static void GrantBackItemCosts(KeyValuePair<string, int>[] costs, Dictionary<string, int> missingItems, string reason)
	{
		if(costs == null)
		{
			return;
		}

		foreach(var cost in costs) {
			if(missingItems.ContainsKey(cost.Key)) {
				int missingCount = missingItems[cost.Key];
				// For a missing item this adds back the held portion plus the premium price of the
				// full cost. missingItems must not be null.
				Currency.Add(cost.Key, cost.Value - missingCount,reason);
				Currency.Add(GameProtoDatabase.GetHardCostCurrencyName(), ItemManager.Instance.GetItemCost(cost.Key, cost.Value),reason);
			}
			else {
				Currency.Add(cost.Key, cost.Value,reason);
			}
		}
	}

	private static void RecursiveConfirmCurrencyDeduction(KeyValuePair<string, int>[] costs,
		int nextIndex, string trackInfo, System.Action confirmCallback, System.Action cancelCallback = null)
	{
		if (nextIndex < costs.Length)
		{
			// We warn the player before continuing with a resource spend.
			ConfirmCurrencyDeduction(costs[nextIndex].Key, costs[nextIndex].Value, InventoryHelper.Currency, trackInfo,
				() => RecursiveConfirmCurrencyDeduction(costs, nextIndex + 1, trackInfo, confirmCallback, cancelCallback), cancelCallback);
		}
		else if (confirmCallback != null) { confirmCallback(); }
	}

	public static void ConfirmCurrencyDeduction(string id, int amount,
		SVInventory inventory, string trackInfo, System.Action confirmCallback, System.Action cancelCallback = null, bool forceConfirmation = false, InventoryHelper.CreateSpendConfirmDialog createDialog = null)
	{

		// forceConfirmation shows the prompt even when the inventory would not ask for one.
		if (inventory.NeedConfirm(id, amount) || forceConfirmation)
		{
			// The dialog appears only for experiment variant 2; otherwise confirmation is skipped
			// and the callback runs at once.
			if (EosManager.Instance.GetExperimentVariantAsInt("tt_key_spend_confirmation") == 2 && !GemSpend_IgnoreStandardConfirmation)
			{
				string title = ZLoc.T("Dialogs", "SpendConfirm_Title");
				ILocalizerToken itemName = ZLoc.TK("Item", id + "_name", string.Empty, amount);

				string description = ZLoc.T2("Dialogs", "SpendConfirm_Body",
					"amount", amount,
					"itemName", itemName);

				SpendConfirmDialog confirmDialog = null;
				if (createDialog != null)
				{
					confirmDialog = createDialog();
				}
				// A factory that returns null falls back to the standard dialog.
				if (confirmDialog == null)
				{
					confirmDialog = SVUIManager.Instance.OpenCustomDialog<SpendConfirmDialog>();
				}

				StatManager.Instance.TrackCount("game_action", "buy_confirmation", "view_dialog", trackInfo, id, WellezoConvert.ToStringInvariant(amount));

				Action confirmation = () =>
				{
					StatManager.Instance.TrackCount("game_action", "buy_confirmation", "accept", trackInfo, id, WellezoConvert.ToStringInvariant(amount));
					if (confirmCallback != null) { confirmCallback(); }
				};

				Action cancellation = () =>
				{
					StatManager.Instance.TrackCount("game_action", "buy_confirmation", "decline", trackInfo, id, WellezoConvert.ToStringInvariant(amount));
					if (cancelCallback != null) { cancelCallback(); }
				};

				confirmDialog.Setup(title, description, ZLoc.T("Dialogs", "SpendConfirm_Yes"));
				confirmDialog.SetConfirmCallback(confirmation);
				confirmDialog.SetCancelCallback(cancellation);
			}
			else
			{
				if (confirmCallback != null)
				{
					confirmCallback();
				}
				// The flag is cleared after the callback, so the callback still sees it set during
				// this spend.
				GemSpend_ConfirmedFlow = false;
			}
		}
		else
		{
			if (confirmCallback != null) { confirmCallback(); }
			GemSpend_ConfirmedFlow = false;
		}
	}

	public static bool GemSpend_ConfirmedFlow = false;
	/// <summary>
	/// True only while a gem spend has already been confirmed through the opt-in preference; this
	/// suppresses a second standard prompt.
	/// </summary>
	public static bool GemSpend_IgnoreStandardConfirmation { get { return GemSpend_ConfirmedFlow && GemSpend_ShouldUseConfirmation; } }
	public static bool GemSpend_ShouldUseConfirmation
	{
		get
		{
			// Needs the server setting, the player's preference set to 1, and the tutorial to be
			// inactive.
			return GemSpendConfirmationEnabled &&
				PlayerPrefs.GetInt(GEM_SPEND_CONFIRM_PREF_KEY) == 1 &&
				!FTUEManager.IsFTUEActive();
		}
	}
	public static bool GemSpendConfirmationEnabled
	{
		get { return (int)SVProtoDatabase.GetSetting("GemSpendConfirmationEnabled") > 0; }
	}
	public delegate SpendConfirmDialog CreateSpendConfirmDialog();
}
