/*
 * Runs a market purchase from the buy event until the item is either placed or dropped.
 * OnMarketBuy adds one unit to the items inventory and spawns the item's prefab with its
 * components disabled. It hands that object to the placement controller and keeps the id,
 * category, object and data in the pending fields. When OnPlacementDone reports that same object
 * as placed, one of three routes runs: a stored copy is unstored free, a granted copy is consumed,
 * or the discounted cost is charged, possibly after a premium confirmation or a buy-through
 * dialog. Completed routes finish in StartConstruction, which commits the object; cancels go
 * through CancelPendingItem, which destroys it and removes the inventory unit again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Legacy.Wellezo.Zdk.ZLocalization;

public sealed class MarketController : MonoBehaviour {

	/// <summary>
	/// OnPlacementDone_BuyFlow_Confirmed joins this with the MarketCategory enum name of the bought
	/// item to form a per-category counter flag. It raises that flag by one for each charged
	/// purchase, for example from 2 to 3.
	/// </summary>
	public const string PURCHASE_FLAG_PREFIX = "count_purchased_market_category_";

	public GameObject SlamAnimationPrefab;
	public AnimationClip GemSpendConfirmAnimation;
	
	/// <summary>
	/// Set by the constructor and cleared in OnDestroy. Because the class is sealed, the type check
	/// in the constructor passes for every instance, so the most recently constructed one wins.
	/// </summary>
	public static MarketController Instance = null;
	
	public delegate void MarketItemPlaceEventHandler(string itemId, bool canceled);
	public static event MarketItemPlaceEventHandler OnMarketItemPlaceEvent;
	/// <summary>
	/// The null check makes raising with no subscribers a no-op. StartConstruction raises this with
	/// canceled false, and CancelPendingItem raises it with true only when an id was pending.
	/// </summary>
	public static void RaiseMarketItemPlaceEvent(string itemId, bool canceled)
	{
		if (OnMarketItemPlaceEvent != null)
			OnMarketItemPlaceEvent(itemId, canceled);
	}

	public delegate void MarketItemStartPlaceHandler(string itemId);
	/// <summary>
	/// Raised at the end of OnMarketBuy, and only after a prefab was actually spawned and selected
	/// for placement.
	/// </summary>
	public static event MarketItemStartPlaceHandler OnMarketItemStartPlace;
	public static void RaiseMarketItemStartPlace(string itemId)
	{
		if (OnMarketItemStartPlace != null)
			OnMarketItemStartPlace(itemId);
	}

	public delegate void MarketItemCrownBuyoutCancelHandler(string itemId);
	/// <summary>
	/// Raised by OnBuyAllCancel, just before the pending item is cancelled.
	/// </summary>
	public static event MarketItemCrownBuyoutCancelHandler OnMarketItemCrownBuyoutCancel;
	public static void RaiseMarketItemCrownBuyoutCancel(string itemId)
	{
		if (OnMarketItemCrownBuyoutCancel != null)
			OnMarketItemCrownBuyoutCancel(itemId);
	}
	
	public delegate void MarketItemCrownBuyoutHandler(string currency, int amount, string marketTab, string itemName);
	/// <summary>
	/// Raised by OnBuyAll after a successful buy-through, with the premium currency id and the
	/// total premium amount consumed.
	/// </summary>
	public static event MarketItemCrownBuyoutHandler OnMarketItemCrownBuyout;
	public static void RaiseMarketCrownBuyout(string currency, int amount, string marketTab, string itemName)
	{
		if (OnMarketItemCrownBuyout != null)
			OnMarketItemCrownBuyout(currency, amount, marketTab, itemName);
	}

	/// <summary>
	/// Found by object name on the first OnMarketBuy. OnPlacementDone dereferences it, so a buy
	/// must have happened before any placement result arrives for a pending item.
	/// </summary>
	private EntityPlacementController _placementController;
	/// <summary>
	/// These four fields describe the single item being placed. A new OnMarketBuy overwrites them.
	/// StartConstruction and CancelPendingItem null the id, object and data but leave the category
	/// as it was.
	/// </summary>
	private string _pendingItemId = null;
	private string _pendingItemCategory = null;
	private GameObject _pendingItem = null;
	private IProtoMarketItem _pendingItemData = null;
	/// <summary>
	/// Fetched in Start. The buy-flow methods use it without a null check, so Start must have run
	/// before any purchase completes.
	/// </summary>
	private SVInventory _currencyInventory = null;

	/// <summary>
	/// When set, OnMarketBuy attaches a downward bouncing arrow to this object. StartConstruction
	/// removes the arrow and clears the field; CancelPendingItem leaves both in place.
	/// </summary>
	public static GameObject PlacementLocationGuideObject;

	public MarketController()
	{
		if (GetType() == typeof(MarketController))
		{
			Instance = this;
		}
	}

	/// <summary>
	/// Returns null when nothing is pending. It also returns null when the bought item had no
	/// prefab, because the data is stored only after a successful spawn.
	/// </summary>
	public IProtoMarketItem GetPendingItem() {
		return _pendingItemData;
	}
	
	/// <summary>
	/// Each subscription here is undone in OnDestroy. Leaving MarketPlacementState calls
	/// CancelPendingItem, so any exit from placement without construction discards the item.
	/// </summary>
	void Start()
	{
		SVGameNotifications.MarketBuy += OnMarketBuy;
		SVEngineNotifications.PlacementDone += OnPlacementDone;
		SVGameNotifications.InventorySell += OnInventorySell;
		MarketPlacementState.ExitState += CancelPendingItem;

		_currencyInventory = SVPlayer.Instance.GetInventory("currency");
	}
	
	void OnDestroy()
	{
		SVGameNotifications.MarketBuy -= OnMarketBuy;
		SVEngineNotifications.PlacementDone -= OnPlacementDone;
		SVGameNotifications.InventorySell -= OnInventorySell;
		MarketPlacementState.ExitState -= CancelPendingItem;
		Instance = null;
	}
	
	/// <summary>
	/// Starts placement for a bought item. It records the id and category first, so they are set
	/// even when no object can be spawned.
	/// </summary>
	void OnMarketBuy(string itemId, IProtoMarketItem buyableItem, string category)
	{
		if (_placementController == null) _placementController = GameObject.Find("EntityPlacement").GetComponent<EntityPlacementController>();

		_pendingItemId = itemId;
		_pendingItemCategory = category;

		// add to inventory temporarily in case we need to store it
		SVPlayer player = SVPlayer.Instance;
		SVInventory inventory = player == null ? null : player.GetInventory("items");
		if (inventory != null)
		{
			// This provisional unit is what CancelPendingItem takes back with Remove of one unit
			// of the same id if the purchase is abandoned.
			inventory.Add(_pendingItemId, 1, "marketBuy", false, null, true);
		}

		if (buyableItem != null)
		{
			string prefab = (buyableItem as IProtoPrefab).prefab;
			// For a ProtoMill, the prefab is read through that concrete type instead of through
			// the IProtoPrefab interface.
			if (buyableItem is ProtoMill)
			{
				prefab = (buyableItem as ProtoMill).prefab;
			}
			// With a null or empty prefab nothing is spawned, no game state changes and no start
			// event fires. The provisional inventory unit and the recorded id stay.
			if (prefab != null && prefab.Length > 0)
			{
				GameObject prefabObject = SVAssetManager.Load<GameObject>(prefab);
				// Spawned on the ground under the screen centre, then moved below to the pointer's
				// ground position before selection.
				_pendingItem = SVEntitiesManager.CreateEntity(prefabObject, SVTouchManager.GroundPositionFromScreen(new Vector3(Screen.width / 2, Screen.height / 2, 0)), 1);
				// Disable all components on the pending item.  We'll re-enable when we start construction.  This
				// avoids issues with unitys scripting execution order and prevents many other scripts from
				// treating the item like a real placed item, before we're done with it.
				SVComponentUtil.DisableAllComponents(_pendingItem);
				// But keep renderer and collider
				Renderer pendingRenderer = _pendingItem.GetComponent<Renderer>();
				Collider pendingCollider = _pendingItem.GetComponent<Collider>();
				// Only the renderer and collider come back on, so the item stays visible and can
				// be hit while being dragged.
				if (pendingRenderer != null)
				{
					pendingRenderer.enabled = true;
				}
				if (pendingCollider != null)
				{
					pendingCollider.enabled = true;
				}
				_pendingItemData = buyableItem;
				// Replaces the market state with the placement state. Leaving the placement state
				// later triggers CancelPendingItem through the ExitState subscription in Start.
				SVGameStateManager.Instance.PopGameState(MarketState.Instance);
				SVGameStateManager.Instance.PushGameState(MarketPlacementState.Instance);
				
				_pendingItem.gameObject.transform.position = SVTouchManager.PointerPositionOnGround;
				
				HoldToEdit holdToEdit = _pendingItem.GetComponent<HoldToEdit>();
				// Defaults to 0 when the prefab has no HoldToEdit. Otherwise the component's
				// UIOffset is passed on to SelectEntity.
				int yOffset = 0;
				if (holdToEdit != null)
				{
					yOffset = holdToEdit.UIOffset;
				}
				_placementController.SelectEntity(_pendingItem, false, false, yOffset);
				_placementController.SwitchEntityEnabled = false; // disable switch entity when placing items from Market to prevent errors
				_placementController.JustDragFromMarket = true; // disable to remove item when draging entity to panel
				SVFastFinish fastFinish = _pendingItem.GetComponent<SVFastFinish>();
				// A fast-finish component is set up only for multi-stage buildings, priced in the
				// premium currency at the building's construction acceleration cost.
				if (fastFinish != null && buyableItem is IProtoMultiStageBuilding)
				{
					fastFinish.Setup((string)SVProtoDatabase.GetSetting("HardCostCurrency"), (buyableItem as IProtoMultiStageBuilding).constructionAccelerationCashCost);
				}
				MultiStageBuilding multiStageBuilding = _pendingItem.GetComponent<MultiStageBuilding>();
				if (multiStageBuilding != null)
				{
					// Marks the new building as unfinished; construction itself begins only in
					// StartConstruction.
					multiStageBuilding.Complete = false;
				}
				SVDataScript data = _pendingItem.GetComponent<SVDataScript>();
				if (data != null)
				{
					// Gives the spawned entity's data the market item id as its instance name.
					data.ProtoInstanceName = _pendingItemId;
				}

				if (PlacementLocationGuideObject != null) 
				{
					BouncyArrow.AttachArrow(PlacementLocationGuideObject, BouncyArrow.ArrowDirection.Down, 15f, 15f, BouncyArrow.ArrowStyle.Tap);
				}

				RaiseMarketItemStartPlace(_pendingItemId);
			}
		}
		
	}

	/// <summary>
	/// Ignores results for any object other than the pending one. A false result cancels the
	/// purchase; a true one picks a route in priority order: stored copy, then granted copy, then
	/// paid purchase.
	/// </summary>
	void OnPlacementDone(GameObject item, bool result)
	{
		try
		{
			if (_pendingItem != null && _pendingItem.Equals(item))
			{
				if (result)
				{
					GrantedMarketItemInventory granted = InventoryHelper.GrantedMarketItems;

					//check if this building was picked up, stored and placed back
					// if so - give it back without charging, incrementing inventory, etc
					if (BackPorchManager.Instance.GetStoredCount(_pendingItemId) > 0)
					{
						BackPorchManager.Instance.UnstoreItem(_pendingItemId);

						SVEngineNotifications.RaiseEntityUnstored(_pendingItemId);
						MultiStageBuilding multiStageBuilding = _pendingItem.GetComponent<MultiStageBuilding>();
						if(multiStageBuilding != null)
						{
							// Lets a stored multi-stage building reappear without waiting its
							// construction time again.
							multiStageBuilding.SkipConstructionTime = true;
						}

						// The two trailing flags are true, true here, true, false for a granted
						// copy, and false, false for charged purchases.
						SVGameNotifications.RaiseMarketBuyComplete(_pendingItemId, _pendingItemData, _pendingItemCategory, true, true);
						StartConstruction(true);
					}
					else if (granted.GetCount(_pendingItemId) > 0)
					{
						// Consumes one granted copy instead of charging currency.
						granted.Remove(_pendingItemId, 1, "PlacedMarketItemFromInventory");
						SVGameNotifications.RaiseMarketBuyComplete(_pendingItemId, _pendingItemData, _pendingItemCategory, true, false);
						StartConstruction();
					}
					else
					{
						OnPlacementDone_BuyFlow();
					}
				}
				else
				{
					CancelPendingItem();
				}
				
				// This re-enables switching, which OnMarketBuy turned off. It runs on both success
				// and cancel; if an earlier step threw, the catch below does it.
				_placementController.SwitchEntityEnabled = true;
			}
		}
		catch (Exception e)
		{
			// Any exception is logged, switching is turned back on, and a still-pending item is
			// cancelled, so the placement state is not left active.
			Debug.LogException(e);
			if (_placementController != null)
			{
				_placementController.SwitchEntityEnabled = true;
			}
			if (_pendingItem != null)
			{
				CancelPendingItem();
			}
		}
	}

	/// <summary>
	/// With no item data the purchase completes with no charge. Otherwise the discounted costs are
	/// charged, with a confirmation step when they are paid in premium currency alone.
	/// </summary>
	void OnPlacementDone_BuyFlow()
	{
		if (_pendingItemData == null)
		{
			SVGameNotifications.RaiseMarketBuyComplete(_pendingItemId, _pendingItemData, _pendingItemCategory, false, false);
			StartConstruction();
			return;
		}
		else
		{
			string premium = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
			
			KeyValuePair<string, int>[] purchaseCosts = ItemManager.Instance.GetDiscountPurchaseCosts(_pendingItemData);
			// Only a cost list with exactly one entry, in the premium currency, asks for
			// confirmation. For example, [(premium, 50)] shows the dialog, while [(premium, 50),
			// (coins, 10)] goes straight to the charge. Confirming continues the charge; declining
			// cancels the item.
			if (purchaseCosts.Length == 1 && purchaseCosts[0].Key == premium)
			{
				// EDGE CASE: Show confirm dialog to warn user that premium currency will be consumed.
				
				InventoryHelper.ConfirmCurrencyDeduction(purchaseCosts[0].Key, purchaseCosts[0].Value, _currencyInventory, "MarketBuy", 
					() => { OnPlacementDone_BuyFlow_Confirmed(purchaseCosts); },
					() => { CancelPendingItem(); }
				);
				
				// Done! Wait for confirm callback...
				return;
			}
			else
			{
				OnPlacementDone_BuyFlow_Confirmed(purchaseCosts);
			}
		}
	}

	/// <summary>
	/// When DeductInventory succeeds, the per-category counter is raised and construction starts.
	/// When it fails, the player is offered a buy-through via PromptBuyAll.
	/// </summary>
	void OnPlacementDone_BuyFlow_Confirmed(KeyValuePair<string, int>[] purchaseCosts)
	{
		if (_currencyInventory.DeductInventory(purchaseCosts, "MarketPlacementDone." + _pendingItemId, _pendingItemId))
		{
			// The flag uses the proto's own marketCategory, not the category string recorded from
			// the buy event.
			string category = ((MarketCategory)_pendingItemData.marketCategory).ToString();
			string countPurchasedFlag = PURCHASE_FLAG_PREFIX + category;
			InventoryHelper.SetFlag(countPurchasedFlag, InventoryHelper.GetFlag(countPurchasedFlag) + 1);
			
			SVGameNotifications.RaiseMarketBuyComplete(_pendingItemId, _pendingItemData, _pendingItemCategory, false, false);
			StartConstruction();
		}
		else
		{
			PromptBuyAll();
		}
	}

	/// <summary>
	/// Works out which currencies are short and by how much, then opens one of three prompts. A
	/// short premium currency goes to the premium prompt. A single short currency opens the
	/// out-of-resource dialog, and several open the buy-through dialog.
	/// </summary>
	void PromptBuyAll()
	{
		string premiumCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
		string[] specialCostNames = GameProtoDatabase.GetSpecialCostCurrencyNames();

		// some cost may be a discounted cost, do not use IProtoMarketItem.purchaseCosts
		KeyValuePair<string, int>[] pairs = ItemManager.Instance.GetDiscountPurchaseCosts(_pendingItemData);

		//The list of currencies* we need to buy, and the amount of each we need.
		List< KeyValuePair<string, int> > currencyDeficits = new List< KeyValuePair<string, int> >();

		//The number of currencies* we are missing.
		int currencyDeficitCount = 0;

		//True if premium currency is among the missing currencies
		bool requiresOnlyPremiumCurrency = false;

		// Stays true only while every short currency is in the special cost list. Any other short
		// currency clears it, and if that currency is the premium one, requiresOnlyPremiumCurrency
		// is set as well.
		bool isOnlyBasicCurrency = true;
		foreach (KeyValuePair<string, int> purchasePair in pairs)
		{
			string currency = purchasePair.Key;
			int amount = purchasePair.Value;

			int balance = _currencyInventory.GetCount(currency);
			if (amount > balance)
			{

				if (Array.IndexOf(specialCostNames, currency) == -1)
				{
					isOnlyBasicCurrency = false;
					if (currency == premiumCurrency)
					{
						requiresOnlyPremiumCurrency = true;
					}
				}

				// For example, a cost of 100 coins against a balance of 60 records a deficit of
				// 40.
				currencyDeficits.Add(new KeyValuePair<string, int>(currency, amount - balance));
				currencyDeficitCount++;
			}
		}

		//The player doesn't need to buy anything?
		if (currencyDeficitCount == 0)
		{
			//No more dialogs! Go ahead and buy.
			return;
		}

		//Get the total cost in premium currency.
		int totalCost = InventoryHelper.GetRemainingItemsCost(pairs, _currencyInventory);

		//Missing premium currency goes straight to the premium currency prompt.
		if (requiresOnlyPremiumCurrency)
		{
			// The cancel path raises the buyout-cancel event and then cancels the item.
			SVEngineNotifications.RaiseNeedMorePremiumCurrency("market", _pendingItemId, totalCost, OnBuyAllCancel);
			return;
		}

		//Name of the item being bought.
		ProtoData itemProto = _pendingItemData as ProtoData;
		// Falls back to the localization key made from the id plus "_name" when the item data is
		// not a ProtoData.
		ILocalizerToken itemNameToken = itemProto == null ? ZLoc.TK("Item", _pendingItemId + "_name", string.Empty, 1) : HeroItemExtensions.GetItemNameToken(itemProto, 1);

		//Make our message.

		//Dialog Title
		string dialogTitle = null;
		
		//Dialog Body
		string dialogBody = null;

		///send stamp amounts if basic currency only
		if(isOnlyBasicCurrency)
		{
			// Stamp wording is used only when every short currency is a special one. In that case
			// the single- and multi-deficit branches below keep this title and body.
			dialogTitle = ZLoc.T2("Dialogs", "BuyStamps_Title");
			dialogBody = ZLoc.T2("Dialogs", "BuyStamps_Body", "itemName", itemNameToken);
		}

		//Create the dialog.
		if (currencyDeficitCount == 1)
		{
			KeyValuePair<string, int> currencyDeficit = currencyDeficits[0];

			string currency = currencyDeficit.Key;
			int currencyAmount = currencyDeficit.Value;

			// The icon comes from the currency's own item data; the amount shown is the deficit,
			// not the full cost.
			string currencyIconName = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(currency).icon;

			//Basic currency items have prettified messages already, skip this in those cases.
			if (!isOnlyBasicCurrency)
			{
				//Dialog Body
				ILocalizerToken itemToken = ZLoc.TK("Item", currency + "_name", string.Empty, 3);

				dialogTitle = ZLoc.T2("Dialogs", "BuyItems_Title", "currency", itemToken);
				dialogBody = ZLoc.T2("Dialogs", "BuyItems_Body", "itemName", itemNameToken, "currency", itemToken);
			}

			// Accepting runs OnBuyAll; declining runs OnBuyAllCancel. The button shows the premium
			// total from GetRemainingItemsCost.
			OutOfResourceDialog.Open(dialogTitle, dialogBody, currencyIconName, currencyAmount.ToStringInvariant(), ZLoc.T("App", "BuyEm"), totalCost.ToStringInvariant(), OnBuyAll, OnBuyAllCancel);
		}
		else
		{
			//Basic currency items have prettified messages already, skip this in those cases.
			if (!isOnlyBasicCurrency)
			{
				dialogTitle = ZLoc.T2("Dialogs", "BuyItemsMultiCurrency_Title");
				dialogBody = ZLoc.T2("Dialogs", "BuyItemsMultiCurrency_Body", "itemName", itemNameToken);
			}

			// Several deficits are shown only as one combined premium total, with no per-currency
			// icon.
			BuyThroughDialog.Open(dialogTitle, dialogBody, ZLoc.T("App", "BuyEm"), totalCost.ToStringInvariant(), OnBuyAll, OnBuyAllCancel);
		}
	}

	void OnBuyAllCancel()
	{
		RaiseMarketItemCrownBuyoutCancel(_pendingItemId);
		CancelPendingItem();
	}

	/// <summary>
	/// Builds the purchase as a closure, then runs it either straight away or after a premium
	/// confirmation.
	/// </summary>
	void OnBuyAll()
	{
		string premium = (string)SVProtoDatabase.GetSetting("HardCostCurrency");

		// Recomputes the discounted costs at run time instead of reusing the ones shown in the
		// dialog.
		Action performPurchase = () =>
		{
			int totalConsumedCost = 0;
			Dictionary<string, int> currencyCostsConsumed = new Dictionary<string, int>();
			// some cost may be a discounted cost, do not use IProtoMarketItem.purchaseCosts
			bool deductResult = InventoryHelper.DeductRequirements(ItemManager.Instance.GetDiscountPurchaseCosts(_pendingItemData), _currencyInventory, ref totalConsumedCost, currencyCostsConsumed, "MarketBuyThrough");

			if (deductResult)
			{
				// Every currency consumed other than premium is tracked as an economy inflow under
				// its own id.
				foreach (KeyValuePair<string, int> p in currencyCostsConsumed)
				{
					if (p.Key != premium)
					{
						StatManager.Instance.TrackEconomy(p.Value, p.Key, "inflow", "out_of_" + p.Key + "s", _pendingItemCategory, p.Key, "free_credit");
					}
				}

				RaiseMarketCrownBuyout(premium, totalConsumedCost, _pendingItemCategory, _pendingItemId);

				SVGameNotifications.RaiseMarketBuyComplete(_pendingItemId, _pendingItemData, _pendingItemCategory, false, false);

				StartConstruction();
			}
			else
			{
				// Premium currency most likely not enough, prompt for more premium. Basically same code block as buying
				// single item but in case of failure, cancel everything.
				int needPremiumCurrency = InventoryHelper.GetRemainingItemsCost(ItemManager.Instance.GetDiscountPurchaseCosts(_pendingItemData),
											_currencyInventory);

				// On failure the player is asked for more premium currency, and declining that
				// prompt cancels the pending item.
				SVEngineNotifications.RaiseNeedMorePremiumCurrency("market", _pendingItemId, needPremiumCurrency,
					delegate() { CancelPendingItem(); });
			}
		};

		//Need to confirm premium currency deduction?
		int transactionCost = InventoryHelper.GetRemainingItemsCost(ItemManager.Instance.GetDiscountPurchaseCosts(_pendingItemData), _currencyInventory);
		int totalPCount = _currencyInventory.GetCount(premium);
		// Confirmation is asked only when a positive premium amount is due and the balance covers
		// it. For example, a cost of 30 with 50 held shows the dialog; with 20 held, or a cost of
		// 0, the purchase runs at once and its own result decides.
		if (transactionCost > 0 && totalPCount >= transactionCost)
		{
			InventoryHelper.ConfirmCurrencyDeduction(premium, transactionCost, _currencyInventory, "MarketBuyThrough", 
				() =>
				{
					performPurchase();
				},
				() =>
				{
					CancelPendingItem();
				}
			);
		}
		else
		{
			performPurchase();
		}
	}

	/// <summary>
	/// Commits the pending object and clears the pending state. The stored flag only suppresses the
	/// build doober for items that are not constructable buildings.
	/// </summary>
	void StartConstruction(bool stored = false)
	{
		// The object is moved into the entity manager before its components come back on in the
		// next steps.
		SVEntitiesManager.Instance.MoveEntity(_pendingItem);
		RaiseMarketItemPlaceEvent(_pendingItemId, false);
		// Undoes the bulk disable done in OnMarketBuy.
		SVComponentUtil.EnableAllComponents(_pendingItem);
		
		SVConstructableBuilding building = _pendingItem.GetComponent<SVConstructableBuilding>();
		if (building)
		{
			// Passes the item data as a multi-stage building proto; the cast gives null for other
			// item types.
			building.StartConstruction(_pendingItemData as IProtoMultiStageBuilding);
		}
		else if(!stored)
		{
			DooberBatch.SpawnBuildDoober(_pendingItem);
		}
		
		// The category field is not cleared here, so it still holds the last purchase's category.
		_pendingItem = null;
		_pendingItemId = null;
		_pendingItemData = null;
		
		// Removes the forced market state wherever it is in the stack, then pops the placement
		// state.
		SVGameStateManager.Instance.RemoveStateFromStack(ForcedMarketState.Instance);
		SVGameStateManager.Instance.PopGameState(MarketPlacementState.Instance);
		HUDTween.RaiseReset(HUDTweenType.disperse);

		// The guide arrow is removed only after a successful placement, and the guide object is
		// forgotten.
		if(PlacementLocationGuideObject != null)
		{
			BouncyArrow.RemoveArrow();
			PlacementLocationGuideObject = null;
		}

		InventoryHelper.AddProgress();
	}
	
	/// <summary>
	/// Also runs as the ExitState handler, so it can be called when nothing is pending. The
	/// inventory rollback and the cancel event happen only when an id is pending.
	/// </summary>
	public void CancelPendingItem()
	{
		if(_pendingItemId != null)
		{
			SVInventory inventory = InventoryHelper.Items;
			if (inventory != null)
			{
				// Takes back the unit added provisionally in OnMarketBuy.
				inventory.Remove(_pendingItemId, 1, "Market_Buy_Cancel");
			}
			
			RaiseMarketItemPlaceEvent(_pendingItemId, true);
		}

		GameObject.Destroy(_pendingItem);

		_pendingItem = null;
		_pendingItemId = null;
		_pendingItemData = null;
		
		// Pops the placement state without touching the forced market state, unlike
		// StartConstruction.
		SVGameStateManager.Instance.PopGameState(MarketPlacementState.Instance);
		HUDTween.RaiseReset(HUDTweenType.disperse);
	}

	/// <summary>
	/// Removes one unit of the sold item's id from the currency inventory.
	/// </summary>
	void OnInventorySell(string itemId)
	{
		SVPlayer player = SVPlayer.Instance;
		SVInventory inventory = player == null ? null : player.GetInventory("currency");
		if (inventory != null)
		{
			inventory.Remove(itemId, 1, "MarketController.InventorySell", itemId);
		}
	}


}
