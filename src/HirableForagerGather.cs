public partial class HirableForager {
	#region NEW

	#region Gather with an option, to avoid the index lifetime issue

	/// <summary>
	/// Lets the player skip buying any loot; SetState then clears the quantities and returns to
	/// ReadyToSearch.
	/// </summary>
	public void GatherNone() {
		if (_state != HirableForagerState.SearchComplete) {
			SVDebugLog.SplunkLog("HirableForager.GatherNone _state="+_state+"!="+HirableForagerState.SearchComplete);
			return;
		}
		SetState(HirableForagerState.ReadyToSearch);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Builds the gather option for one rolled quantity using the same cost formula as
	/// GetGatherOptions. The index must fall within _searchItemQuantities.
	/// </summary>
	public void Gather(int quantityIndex) {
		if (_state != HirableForagerState.SearchComplete) {
			SVDebugLog.SplunkLog("HirableForager.Gather(int) _state="+_state+"!="+HirableForagerState.SearchComplete);
			return;
		}
		
		ProtoInventoryItem searchItem = GetSearchItem();
		int quantity = _searchItemQuantities[quantityIndex];
        int buffedsoftprice = BoostManager.ApplyBoost(searchItem.maxSeafaringPrice,
		                                              BoostModifierType.BonusSellCoins, searchItem.id);
		int cost = (int)(quantity * buffedsoftprice * (1f-(ProtoData.lootPriceDiscountPct/100f)));

		Gather(new HirableForagerGatherOption(quantity, cost, searchItem.id));
	}
	
	/// <summary>
	/// Charges option.Cost in the soft currency for option.Quantity of the item; tracking, the
	/// state change and successCallback run only after the purchase succeeds.
	/// </summary>
	public void Gather(HirableForagerGatherOption option, System.Action successCallback = null) {
		if (_state != HirableForagerState.SearchComplete) {
			SVDebugLog.SplunkLog("HirableForager.Gather(HirableForagerCollectOption) _state="+_state+"!="+HirableForagerState.SearchComplete);
			return;
		}

		SVInventory balance = InventoryHelper.Currency;

		InventoryHelper.BuyItemFlow(option.ItemName, option.Quantity, (string) SVProtoDatabase.GetSetting("SoftCostCurrency"), option.Cost, balance, ()=> {
			StatManager.Instance.TrackCount("game_actions", "premium_help", "use", option.ItemName, option.Quantity.ToString(), option.Cost.ToString(), 1);
			StatManager.Instance.TrackEconomy(
				option.Cost,
				(string) SVProtoDatabase.GetSetting("SoftCostCurrency"),
				"outflow",
				"premium_help",
				option.ItemName,
				option.Quantity.ToString(),
				null);
			PerformGather(option.Quantity);
			if (successCallback != null) {
				successCallback();
			}
		},
                                    "HirableForager.Collect", true);
	}

	/// <summary>
	/// Stores the bought quantity before entering Gathering, so Collect and the blob save both see
	/// it.
	/// </summary>
	protected void PerformGather(int quantity) {
		_collectItemQuantity = quantity;
		SetState(HirableForagerState.Gathering);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Grants the gathered quantity only when storage can take it, then enters Cooldown.
	/// </summary>
	public void Collect() {
		if (_state != HirableForagerState.GatherComplete) {
			SVDebugLog.SplunkLog("HirableForager.Gather(HirableForagerCollectOption) _state="+_state+"!="+HirableForagerState.SearchComplete);
			return;
		}

		StorageCheckResult storageCheckResult = FarmStorageManager.Instance.CheckForOverflow(_searchItem, _collectItemQuantity);

		if (storageCheckResult.success) {
			SVUIManager.Instance.CreateDooberForResource(_searchItem, _collectItemQuantity, transform.position,
			                                             0f, // delay
			                                             0, // rewardType
			                                             false); // tintOne
			SetState(HirableForagerState.Cooldown);
		} else {
			// Without enough room the state stays GatherComplete, so a later tap retries the
			// collection.
			FarmStorageManager.ShowUpgradeDialog(storageCheckResult, FarmStorageType.Barn);
		}

	}

	#endregion

	#endregion
}
