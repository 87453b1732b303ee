/*
 * Runs one order board from its proto data: it unlocks the board through an expression, keeps the
 * list of current orders, builds replacement orders and logs filled orders to flags and a timed
 * history. The constructor loads the schemas. Initialize subscribes to level-up and, once the
 * board is unlocked, runs InitializeInternal, which recomputes tunings and empties the per-item
 * and per-schema caches. New orders come from the scripted sequence while it lasts, then from a
 * chosen schema, then from a subclass backup. Those caches feed IsItemSourceEligible, so repeat
 * caps depend on callers keeping them in step with _orders. Restoring a save before Initialize
 * keeps the restored orders, because InitializeInternal only creates a list when _orders is null.
 */
using System;
using System.Collections.Generic;
using DataMigrator;
using Wellezo.Core.Util;

public delegate void OrderboardEvent(string orderboardId);
/// <summary>
/// The index is the order's position in _orders, the same index the Raise methods read from.
/// </summary>
public delegate void OrderboardOrderEvent(string orderboardId, Order order, int index);
public abstract class AbstractOrderboard
{
	public readonly string Id = null;
	protected readonly ProtoOrderboard _orderboardData = null;
	
	/// <summary>
	/// Each entry is one order slot. GetCurrentOrders hands out this live list itself, so callers
	/// see and change the board's own orders.
	/// </summary>
	protected List<Order> _orders = null;
	public List<Order> GetCurrentOrders() { return _orders; }

	protected List<ItemReward> _pendingRewards = null;
	public List<string> CachedHelpers;
	/// <summary>
	/// Only written when orderLogMaxSeconds is above zero; it is saved and restored under its own
	/// key.
	/// </summary>
	private PersistedObjectHistory<Order> _completedOrderLog = null;

	/// <summary>
	/// Counts tasks per item id across the current orders, and the next field counts orders per
	/// schema id; a key is removed when its count reaches zero, so a present key means at least one
	/// use.
	/// </summary>
	protected SODictionary<int> _cachedTaskItemCounts;
	protected SODictionary<int> _cachedSchemaUsageCounts;

	/// <summary>
	/// Both caps are compared with "&gt; -1" in IsItemSourceEligible, so a negative value switches
	/// the cap off; a missing expression evaluates to 0 here.
	/// </summary>
	protected int _absoluteMaxRepeats = 0;
	protected int _absoluteMaxTasks = 0;
	protected bool _allowWorkshopRepeatsInOrder = false;
	protected int _maxNumOrders = 0;

	/// <summary>
	/// Next position in _processedScriptedOrders; a negative value means the scripted sequence is
	/// finished. It is saved under "sqidx".
	/// </summary>
	protected int _scriptedOrderIndex = 0;
	protected List<ProtoScriptedOrder> _processedScriptedOrders = null;

	protected bool _isInitialized = false;
	public bool IsInitialized { get { return _isInitialized; } }

	public float CurrentMultiplier { get { return _orderboardData.rewardMultiplier; } }

	protected bool _hasLoaded = false;

	protected bool _isDebug = false;

	private bool _isUnlocked = false;
	public bool IsUnlocked { get { return _isUnlocked; } }

	/// <summary>
	/// True once the scripted index is negative. Assigning true sets it to -1; assigning false
	/// leaves a non-negative index alone and keeps a negative one at -1.
	/// </summary>
	protected bool HasCompletedScriptedOrders
	{
		get { return _scriptedOrderIndex < 0; }
		set
		{
			if(value)
			{
				_scriptedOrderIndex = -1;
			}
			else if(_scriptedOrderIndex < 0)
			{
				_scriptedOrderIndex = -1;
			}
		}
	}

	/// <summary>
	/// Suffixes joined to item ids and then given the tuningsPrefix by GetPrefixedId to form flag
	/// names.
	/// </summary>
	private const string REWARDS_EARNED_FLAG = "Earned";
	private const string NUM_ORDERS_SOLD_FLAG = "OrdersFilled";
	private const string UNIVERSAL_QUANTITY_SOLD_FLAG = "ItemsSold";
	private const string INDIVIDUAL_ITEMS_SOLD_FLAG = "Sold";

	/// <summary>
	/// The events are static, so every subscriber hears every board and tells them apart by the Id
	/// argument.
	/// </summary>
	public static event OrderboardEvent CooldownEnded;
	protected void RaiseCooldownEnded()
	{
		if(CooldownEnded != null)
		{
			CooldownEnded(Id);
		}
	}
	public static event OrderboardEvent AllOrdersUpdated;
	protected void RaiseOrdersUpdated()
	{
		if(AllOrdersUpdated != null)
		{
			AllOrdersUpdated(Id);
		}
	}
	public static event OrderboardEvent Unlocked;
	protected void RaiseUnlocked()
	{
		if(Unlocked != null)
		{
			Unlocked(Id);
		}
	}
	public static event OrderboardOrderEvent OrderUpdated;
	/// <summary>
	/// Reads _orders[index], so the index must be inside the list when raised.
	/// </summary>
	protected void RaiseOrderUpdated(int index)
	{
		if(OrderUpdated != null)
		{
			OrderUpdated(Id, _orders[index], index);
		}
	}
	public static event OrderboardOrderEvent OrderFilled;
	protected void RaiseOrderFilled(int index)
	{
		if(OrderFilled != null)
		{
			OrderFilled(Id, _orders[index], index);
		}
	}
	public static event OrderboardOrderEvent OrderSkipped;
	protected void RaiseOrderSkipped(int index)
	{
		if(OrderSkipped != null)
		{
			OrderSkipped(Id, _orders[index], index);
		}
	}

	/// <summary>
	/// Wholesale is checked before timed, so data with both flags set yields a WholesaleOrderboard.
	/// </summary>
	public static AbstractOrderboard CreateOrderboardFromData(ProtoOrderboard orderboardData)
	{
		if(orderboardData.sellOrdersWholesale)
		{
			return new WholesaleOrderboard(orderboardData.id, orderboardData);
		}
		else if(orderboardData.isTimed)
		{
			return new TimedOrderboard(orderboardData.id, orderboardData);
		}
		else
		{
			return new Orderboard(orderboardData.id, orderboardData);
		}
	}

	/// <summary>
	/// Field initializers run before this body, so _schemas already exists when GetSchemas fills
	/// it.
	/// </summary>
	public AbstractOrderboard(string id, ProtoOrderboard orderboardData)
	{
		Id = id;
		_orderboardData = orderboardData;
		_completedOrderLog = new PersistedObjectHistory<Order>(GetOrderSaveDataForHistory, RestoreOrderFromSaveData, orderboardData.orderLogMaxSeconds);
		GetSchemas();
	}

	/// <summary>
	/// Source schemas that the database does not return are skipped. The backup schema is loaded
	/// only when no source already added it under the same id.
	/// </summary>
	private void GetSchemas()
	{		
		if(_orderboardData.orderSchemaSources != null)
		{
			for(int i = 0; i < _orderboardData.orderSchemaSources.Length; ++i)
			{
				string schemaId = _orderboardData.orderSchemaSources[i].schemaId;

				ProtoOrderSchema schema = SVProtoDatabase.GetDataByTypeAndId<ProtoOrderSchema>(schemaId);
				if (schema == null)
				{
					continue;
				}
				_schemas.Add(schemaId, schema);
			}
		}

		if(!string.IsNullOrEmpty(_orderboardData.backupSchemaId))
		{
			string schemaId = _orderboardData.backupSchemaId;
			if(!_schemas.ContainsKey(schemaId))
			{
				ProtoOrderSchema schema = SVProtoDatabase.GetDataByTypeAndId<ProtoOrderSchema>(schemaId);
				_schemas.Add(schemaId, schema);
			}
		}
	}

	/// <summary>
	/// Keeps only the entries whose sequenceId matches this board's orderSequenceId, in array
	/// order; _scriptedOrderIndex indexes into this filtered list.
	/// </summary>
	private void ProcessScriptedOrders()
	{
		_processedScriptedOrders = new List<ProtoScriptedOrder>();
		for(int i = 0; i < _orderboardData.scriptedOrderSequences.Length; i++)
		{
			ProtoScriptedOrder potentialSource = _orderboardData.scriptedOrderSequences[i];
			if(potentialSource.sequenceId == _orderboardData.orderSequenceId)
			{
				_processedScriptedOrders.Add(potentialSource);
			}
		}
	}

	protected SODictionary<ProtoOrderSchema> _schemas = new SODictionary<ProtoOrderSchema>();

	/// <summary>
	/// _hasLoaded is set first so the level-up and land-expansion handlers start acting. A missing
	/// unlock expression counts as unlocked. A locked board listens for land expansion so it can
	/// recheck later.
	/// </summary>
	public void Initialize()
	{
		_hasLoaded = true;
		SVLevelManager.LevelUp += OnLevelUp;
		if(!_isUnlocked)
		{
			_isUnlocked = _orderboardData.isUnlockedExpression.EvaluateOrDefault(true);
			if(!_isUnlocked)
			{
				SVGameNotifications.LandExpansion += HandleLandExpansion;
			}
		}
		if(_isUnlocked)
		{
			InitializeInternal();
			_isInitialized = true;
		}
	}

	/// <summary>
	/// An existing list, such as one from RestoreOrders, is kept. The scripted sequence is loaded
	/// only if it is not finished and a sequence id is set; with no id it is marked finished at
	/// once.
	/// </summary>
	protected virtual void InitializeInternal()
	{
		if(_orders == null)
		{
			_orders = new List<Order>();
		}

		if(!HasCompletedScriptedOrders)
		{
			if(!string.IsNullOrEmpty(_orderboardData.orderSequenceId))
			{
				ProcessScriptedOrders();
			}
			else
			{
				HasCompletedScriptedOrders = true;
			}
		}
		
		// Empties both caches without re-adding _orders; AddCurrentOrdersToCache is the method
		// that refills them.
		ResetCachedState();

		_absoluteMaxRepeats = _orderboardData.globalMaxNumRepeatsExpression.EvaluateOrDefault(0);
		_absoluteMaxTasks = _orderboardData.globalMaxNumTasksExpression.EvaluateOrDefault(1);
		_allowWorkshopRepeatsInOrder = _orderboardData.allowWorkshopRepeatsExpression.EvaluateOrDefault(true);
		_maxNumOrders = _orderboardData.numOrderSlotsExpression.EvaluateOrDefault(0);

		// Invalid orders are handed to OrderboardManager.SkipOrder by their slot index.
		for(int i = 0; i < _orders.Count; i++)
		{
			var order = _orders[i];
			if(!order.IsValid())
			{
				OrderboardManager.Instance.SkipOrder(Id, i);
			}
        }
	}

	public void OnDestroy()
	{
		SVLevelManager.LevelUp -= OnLevelUp;
		SVGameNotifications.LandExpansion -= HandleLandExpansion;
	}

	/// <summary>
	/// Recomputes the same tunings as InitializeInternal, then rechecks the unlock.
	/// </summary>
	protected virtual void OnLevelUp(SVLevelManager levelManager, ProtoLevel level)
	{
		if(!_hasLoaded)
		{
			return;
		}

		_absoluteMaxRepeats = _orderboardData.globalMaxNumRepeatsExpression.EvaluateOrDefault(0);
		_absoluteMaxTasks = _orderboardData.globalMaxNumTasksExpression.EvaluateOrDefault(1);
		_allowWorkshopRepeatsInOrder = _orderboardData.allowWorkshopRepeatsExpression.EvaluateOrDefault(true);
		_maxNumOrders = _orderboardData.numOrderSlotsExpression.EvaluateOrDefault(0);
		
		CheckAndUnlockBoard();
	}

	private void HandleLandExpansion(string id, string eventId)
	{
		if(!_hasLoaded)
		{
			return;
		}

		CheckAndUnlockBoard();
	}

	/// <summary>
	/// Only acts while locked. On unlock it runs Initialize, which now sees the board as unlocked
	/// and runs InitializeInternal, and only then raises Unlocked.
	/// </summary>
	public void CheckAndUnlockBoard()
	{
		if(!_isUnlocked)
		{
			_isUnlocked = _orderboardData.isUnlockedExpression.EvaluateOrDefault(true);
			if(_isUnlocked)
			{
				Initialize();
				RaiseUnlocked();
			}
		}
	}

	/// <summary>
	/// Stamps this board's id on each order, then adopts the given list itself as _orders.
	/// </summary>
	public void RestoreOrders(List<Order> orders)
	{
		foreach(Order order in orders)
		{
			order.OrderboardId = Id;
		}
		_orders = orders;
	}

	public void RestoreRewards(List<ItemReward> rewards)
	{
		_pendingRewards = rewards;
	}

	/// <summary>
	/// Returns null when i is at or past Count, e.g. i = 3 on a board holding three orders.
	/// </summary>
	public Order GetOrderAt(int i)
	{
		Order order = null;
		if(i < _orders.Count)
		{
			order = _orders[i];
		}
		return order;
	}

	public List<ItemReward> GetPendingRewards()
	{
		return _pendingRewards;
	}

	/// <summary>
	/// Returns 0 when the schema has no entry in the cache.
	/// </summary>
	public int GetNumOrdersWithSchemaId(string schemaId)
	{
		int orderCount = 0;
		_cachedSchemaUsageCounts.TryGetValue(schemaId, out orderCount);
		return orderCount;
    }

	/// <summary>
	/// Inactive orders are not filled and give false; the history entry is written only when the
	/// subclass reports success.
	/// </summary>
	public bool FillOrder(int orderIndex)
	{
		bool filledOrder = false;
		var order = _orders[orderIndex];

		if (order.IsActive)
		{
			filledOrder = FillOrderInternal(order, orderIndex);
			if(filledOrder)
			{
				LogOrderForHistory(order);
			}
		}

		return filledOrder;
	}

	protected abstract bool FillOrderInternal(Order order, int orderIndex);

	public void UpdateOrderboard()
	{
		if(ShouldUpdate)
		{
			UpdateInternal();
		}
	}

	/// <summary>
	/// By default updates wait for initialization; subclasses may override this.
	/// </summary>
	protected virtual bool ShouldUpdate
	{
		get { return _isInitialized; }
	}

	protected abstract void UpdateInternal();

	/// <summary>
	/// Needs the board unlocked, the trigger expression true (false when missing), and the player
	/// outside the RUX flow.
	/// </summary>
	public bool TryReactivateUser()
	{
		bool reactivated = _isUnlocked && _orderboardData.reactivationTriggerExpression.EvaluateOrDefault(false) && !RUXManager.IsInRUXFlow;

		if(reactivated)
		{
			ReactivateUserInternal();
		}

		return reactivated;
    }

	protected abstract void ReactivateUserInternal();

	public virtual bool CanFillOrders()
	{
		return IsUnlocked;
    }

	public abstract void RUXReplaceOrders();

    /// <summary>
    /// The first batch is copied into a new list, so the board does not share the caller's list;
    /// later batches are appended. Null input does nothing and requests no save.
    /// </summary>
    protected void AddToPendingRewards(List<ItemReward> rewards)
	{
		if(rewards != null)
		{
			if(_pendingRewards == null)
			{
				_pendingRewards = new List<ItemReward>(rewards);
			}
			else
			{
				_pendingRewards.AddRange(rewards);
			}
			SVGameManager.RequestSaveUserBlob();
		}
	}

    /// <summary>
    /// A save is requested even when id is null.
    /// </summary>
    protected void AddToCachedHelpers(string id)
    {
        if (id != null)
        {
            if (CachedHelpers == null)
            {
                CachedHelpers = new List<string>();
            }
            CachedHelpers.Add(id);
        }

        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// List.Remove drops only the first matching entry.
    /// </summary>
    protected void RemoveFromCachedHelpers(string id)
    {
        if (id != null)
        {
            CachedHelpers.Remove(id);
        }

        SVGameManager.RequestSaveUserBlob();
    }

    public abstract void SkipOrder(int orderIndex);

	public abstract void ForceRefreshSkippedOrder(int orderIndex);

	/// <summary>
	/// The cache still holds the old order while the new one is created, so eligibility sees its
	/// items. With removeFromState false the old order is added once more first, so the later
	/// removal cancels out: if item A had count 1, it is 2 during creation and stays 1 afterwards,
	/// instead of being dropped. replaceScripted rebuilds from the old order as a scripted base.
	/// </summary>
	protected void ReplaceOrderAt(int i, bool removeFromState = true, bool replaceScripted = false)
	{
		if(!removeFromState)
		{
			AddOrderToCachedState(_orders[i]);
		}
		Order newOrder = null;
		if(replaceScripted)
		{
			newOrder = CreateOrder(i, _orders[i]);
		}
		else
		{
			newOrder = CreateOrder(i);
		}
		RemoveOrderFromCachedState(_orders[i]);
		_orders[i] = newOrder;
		AddOrderToCachedState(newOrder);
		RaiseOrderUpdated(i);
	}

	/// <summary>
	/// Returns false for a null order or a negative index. Indexes past the slot count are moved to
	/// the last slot, e.g. four slots and i = 7 gives slot 3.
	/// </summary>
	public bool ReplaceOrderAt(int i, Order order)
	{
		bool orderSwapped = false;
		if(order != null && i >= 0)
		{
			order.OrderboardId = Id;
			if(i >= _maxNumOrders)
			{
				i = _maxNumOrders - 1;
			}
			RemoveOrderFromCachedState(_orders[i]);
			_orders[i] = order;
			AddOrderToCachedState(order);
			RaiseOrderUpdated(i);
			orderSwapped = true;
		}
		return orderSwapped;
	}

	/// <summary>
	/// Tries the scripted sequence while it is unfinished, falls back to a schema-driven order when
	/// that yields null, and always stamps the board id through PostCreationOrderProcessing.
	/// </summary>
	protected Order CreateOrder(int index = 0, Order baseOrder = null)
	{
		Order newOrder = null;
		if(!HasCompletedScriptedOrders)
		{
			newOrder = BuildScriptedOrder(index, baseOrder);
		}

		if(newOrder == null)
		{
			newOrder = BuildSchemaDrivenOrder(index);
		}

		newOrder = PostCreationOrderProcessing(newOrder, index);
		return newOrder;
	}

	/// <summary>
	/// When the chosen schema cannot build an order, the subclass backup gets the schema id that
	/// failed.
	/// </summary>
	protected Order BuildSchemaDrivenOrder(int index = 0)
	{
		Order newOrder = null;
		ProtoOrderSchema chosenSchema = ChooseSchema(_orderboardData.orderSchemaSources, index);
		newOrder = BuildOrderFromSchema(chosenSchema, index);
		if(newOrder == null)
		{
			newOrder = BackupCreateOrder(chosenSchema.id, index);
		}

		return newOrder;
    }
	protected abstract Order BackupCreateOrder(string attemptedSchemaId, int index = 0);

	/// <summary>
	/// A base order is rebuilt without moving the index. A sequence entry advances the index only
	/// when its build succeeds, so a failed build is retried next time. Running past the end marks
	/// the sequence finished and returns null.
	/// </summary>
	protected Order BuildScriptedOrder(int index = 0, Order baseOrder = null)
	{
		Order newOrder = null;
		ScriptedOrderBuilder scriptedBuilder = new ScriptedOrderBuilder(_schemas[_orderboardData.scriptedRewardSchemaId]);
		if(baseOrder != null)
		{
			newOrder = scriptedBuilder.BuildOrder(baseOrder);
		}
		else if(_processedScriptedOrders != null && (_scriptedOrderIndex >= 0 && _scriptedOrderIndex < _processedScriptedOrders.Count))
		{
			newOrder = scriptedBuilder.BuildOrder(_processedScriptedOrders[_scriptedOrderIndex]);
			if(newOrder != null)
			{
				_scriptedOrderIndex++;
			}
		}
		else
		{
			HasCompletedScriptedOrders = true;
		}

		return newOrder;
	}

	/// <summary>
	/// A null builder gives a null order. The item pool goes through IsItemSourceEligible before
	/// the builder picks, so sources already over their repeat caps are left out.
	/// </summary>
	protected Order BuildOrderFromSchema(ProtoOrderSchema schema, int index = 0)
	{
		Order order = null;
		schema = ProvideSchemaOverrides(schema, index);
		AbstractOrderBuilder orderBuilder = AbstractOrderBuilder.InitializeOrderBuilderFromSchema(schema);
		OrderItemSourcePool itemPool = null;
		if(orderBuilder != null)
		{
			itemPool = GetItemPoolForOrder(orderBuilder, index);
			itemPool.FilterItems(IsItemSourceEligible);
			order = orderBuilder.BuildOrder(itemPool);
		}
		return order;
	}

	protected virtual OrderItemSourcePool GetItemPoolForOrder(AbstractOrderBuilder builder, int index = 0)
	{
		return builder.CreateOrderItemDictionary(_orderboardData.defaultItemSources);
	}

	/// <summary>
	/// Writes the current tunings onto the given schema: the task cap, same-source crafts and the
	/// board's reward multiplier.
	/// </summary>
	protected virtual ProtoOrderSchema ProvideSchemaOverrides(ProtoOrderSchema schema, int index = 0)
	{
		schema.maxTaskOverride = _absoluteMaxTasks;
		schema.allowCraftsFromSameSource = _allowWorkshopRepeatsInOrder;
		schema.rewardCalculator.extraMultiplier = _orderboardData.rewardMultiplier;
		return schema;
	}

	/// <summary>
	/// Only the reward multiplier is applied here; no task or craft overrides are set and the item
	/// pool is not filtered for eligibility.
	/// </summary>
	protected Order UseBackupSchema(string failedSchemaId)
	{
		Order order = null;
		var schema = _schemas[_orderboardData.backupSchemaId];
		schema.rewardCalculator.extraMultiplier = _orderboardData.rewardMultiplier;
		// Tags the shared backup schema with the failed id while this order is built, e.g. "b: x";
		// the original id is put back afterwards.
		string originalSchemaId = schema.id;
		schema.id = originalSchemaId + ": " + failedSchemaId;
		var orderBuilder = AbstractOrderBuilder.InitializeOrderBuilderFromSchema(schema);
		if(orderBuilder != null)
		{
			OrderItemSourcePool itemPool = orderBuilder.CreateOrderItemDictionary(_orderboardData.defaultItemSources);
			order = orderBuilder.BuildOrder(itemPool);
		}
		schema.id = originalSchemaId;
		return order;
	}

	/// <summary>
	/// Subclasses may extend this; the base only stamps the board id.
	/// </summary>
	protected virtual Order PostCreationOrderProcessing(Order order, int index = 0)
	{
		order.OrderboardId = Id;
		return order;
	}

	protected ProtoOrderSchema ChooseSchema(ProtoOrderSchemaSource[] schemaSources, int creationIndex = 0, string excludedSchema = null)
	{
		return ChooseSchemaInternal(schemaSources, creationIndex, excludedSchema);
	}

	protected abstract ProtoOrderSchema ChooseSchemaInternal(ProtoOrderSchemaSource[] schemaSources, int creationIndex = 0, string excludedSchema = null);

	/// <summary>
	/// Excluded schemas get weight 0, and negative weights stay in the array but are not added to
	/// the total. Example: weights 50, excluded, 30 give [50, 0, 30] with a total of 80.
	/// </summary>
	protected ProtoOrderSchema ChooseRandomSchema(ProtoOrderSchemaSource[] schemaSources, string excludedSchema = null)
	{
		int[] schemaWeights = new int[schemaSources.Length];
		int availableWeight = 0;
		for(int i = 0; i < schemaSources.Length; i++)
		{
			ProtoOrderSchemaSource schemaSource = schemaSources[i];
			if(excludedSchema != null && schemaSource.schemaId == excludedSchema)
			{
				schemaWeights[i] = 0;
			}
			else
			{
				schemaWeights[i] = schemaSource.percentChanceExpression.EvaluateOrDefault(0);
				if(schemaWeights[i] > 0)
				{
					availableWeight += schemaWeights[i];
				}
			}
		}

		int index = OrderboardHelpers.GetRandomWeightedIndexFromArray(schemaWeights, availableWeight);
		return _schemas[schemaSources[index].schemaId];
    }

    /// <summary>
    /// Null sources give null. The index is clamped into range, e.g. with three sources 5 becomes 2
    /// and -1 becomes 0.
    /// </summary>
    protected ProtoOrderSchema ChooseIndexedSchema(ProtoOrderSchemaSource[] schemaSources, int creationIndex = 0)
	{
		if(schemaSources == null)
		{
			return null;
		}
		if(creationIndex >= schemaSources.Length)
		{
			creationIndex = schemaSources.Length - 1;
		}
		if(creationIndex < 0)
		{
			creationIndex = 0;
		}
		return _schemas[schemaSources[creationIndex].schemaId];
	}

	/// <summary>
	/// Counts one per task, not per quantity, so two tasks for the same item add 2.
	/// </summary>
	protected void AddOrderToCachedState(Order order)
	{
		for(int i = 0; i < order.Tasks.Count; i++)
		{
			OrderTask orderTask = order.Tasks[i];
			if(!_cachedTaskItemCounts.ContainsKey(orderTask.ItemId))
			{
				_cachedTaskItemCounts[orderTask.ItemId] = 0;
			}
			_cachedTaskItemCounts[orderTask.ItemId]++;
        }

		if(!_cachedSchemaUsageCounts.ContainsKey(order.SchemaId))
		{
			_cachedSchemaUsageCounts[order.SchemaId] = 0;
		}
		_cachedSchemaUsageCounts[order.SchemaId]++;
    }

	/// <summary>
	/// Missing keys are ignored, and keys are removed at zero so ContainsKey stays meaningful for
	/// HasOrderWithItem.
	/// </summary>
	protected void RemoveOrderFromCachedState(Order order)
	{
		for(int i = 0; i < order.Tasks.Count; i++)
		{
			OrderTask t = order.Tasks[i];
			if(!_cachedTaskItemCounts.ContainsKey(t.ItemId))
			{
				continue;
			}
			_cachedTaskItemCounts[t.ItemId]--;
			if(_cachedTaskItemCounts[t.ItemId] == 0)
			{
				_cachedTaskItemCounts.Remove(t.ItemId);
			}
		}

		if(!_cachedSchemaUsageCounts.ContainsKey(order.SchemaId))
		{
			return;
		}
		_cachedSchemaUsageCounts[order.SchemaId]--;
		if(_cachedSchemaUsageCounts[order.SchemaId] == 0)
		{
			_cachedSchemaUsageCounts.Remove(order.SchemaId);
		}
	}

	protected void ResetCachedState()
	{
		if(_cachedTaskItemCounts == null)
		{
			_cachedTaskItemCounts = new SODictionary<int>();
		}
		else
		{
			_cachedTaskItemCounts.Clear();
		}

		if(_cachedSchemaUsageCounts == null)
		{
			_cachedSchemaUsageCounts = new SODictionary<int>();
		}
		else
		{
			_cachedSchemaUsageCounts.Clear();
		}
	}

	/// <summary>
	/// Does nothing while _orders is null.
	/// </summary>
	protected void AddCurrentOrdersToCache()
	{
		if(_orders != null)
		{
			for(int i = 0; i < _orders.Count; i++)
			{
				AddOrderToCachedState(_orders[i]);
           }
		}
	}

	public bool HasOrderWithItem(string itemTrigger)
	{
		return _cachedTaskItemCounts.ContainsKey(itemTrigger);
	}

	/// <summary>
	/// True only when some active order reports that it can complete.
	/// </summary>
	public bool HasCompletableOrder()
	{
		if(_orders != null)
		{
			for(int i = 0; i < _orders.Count; i++)
			{
				if(_orders[i].IsActive && _orders[i].CanComplete())
				{
					return true;
                }
			}
		}
		return false;
	}

	/// <summary>
	/// The caps use "&gt;", so reaching a cap still passes: with an absolute cap of 1, an item in
	/// one task (count 1) stays eligible, while one in two tasks (count 2) is excluded. Items
	/// absent from the cache skip the cap check.
	/// </summary>
	virtual protected bool IsItemSourceEligible(ProtoOrderItemSource source)
	{
		int numAvailable = 0;
		int maxGlobalRepeats = source.maxGlobalRepeats.EvaluateOrDefault(-1);
		if(_cachedTaskItemCounts.TryGetValue(source.itemId, out numAvailable))
		{
			//  numAvailable is greater than the absolute max, or is greater than the max for this item.
			if((_absoluteMaxRepeats > -1 && numAvailable > _absoluteMaxRepeats) || (maxGlobalRepeats > -1 && numAvailable > maxGlobalRepeats))
			{
				return false;
			}
		}

		if(source.runtimeChooseWeight <= 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Only applies to Orderboard instances. A recipient whose unlock expression is now false is
	/// replaced with a random one.
	/// </summary>
	public void ValidateOrders()
	{
		if(_orders == null)
		{
			return;
		}

		foreach(Order order in _orders)
		{
			if(!string.IsNullOrEmpty(order.OrderRecipientId))
			{
				ProtoOrderRecipient orderRecipient = null;
				Orderboard orderboard = this as Orderboard;
				if(orderboard != null)
				{
					orderRecipient = (this as Orderboard).GetRecipientData(order.OrderRecipientId);
					if(orderRecipient != null)
					{
						if(!orderRecipient.unlockExpression.EvaluateOrDefault(true))
						{
							orderboard.ApplyRandomOrderRecipient(order);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Example: a task for item "x" with quantity 3 adds 3 to prefix+"xSold" and to
	/// prefix+"ItemsSold", and 1 to prefix+"OrdersFilled".
	/// </summary>
	protected void LogOrderFilled(Order order)
	{
		for (int i = 0; i < order.Rewards.Count; i++)
		{
			ItemReward rewardItem = order.Rewards[i];
			IncrementFlag(rewardItem.ItemId + REWARDS_EARNED_FLAG, rewardItem.Quantity);
		}

		int totalItemsSold = 0;
		for (int i = 0; i < order.Tasks.Count; i++)
		{
			OrderTask task = order.Tasks[i];
			IncrementFlag(task.ItemId + INDIVIDUAL_ITEMS_SOLD_FLAG, task.Quantity);
			totalItemsSold += task.Quantity;
		}

		IncrementFlag(NUM_ORDERS_SOLD_FLAG, 1);
		IncrementFlag(UNIVERSAL_QUANTITY_SOLD_FLAG, totalItemsSold);
	}

	private void LogOrderForHistory(Order order)
	{
		if(_orderboardData.orderLogMaxSeconds > 0)
		{
			_completedOrderLog.LogObjectForNow(order);
        }
	}

	/// <summary>
	/// The cutoff is now minus secondsAgo, e.g. 3600 asks for entries from the last hour.
	/// </summary>
	public List<KeyValuePair<long, Order>> GetPrunedOrderHistory(long secondsAgo)
	{
		return _completedOrderLog.GetPrunedHistory(SVTime.CurrentUnix() - secondsAgo);
    }

	protected string GetPrefixedId(string nakedId)
	{
		return _orderboardData.tuningsPrefix + nakedId;
	}

	protected void IncrementFlag(string flag, int amount = 1)
	{
		InventoryHelper.Flags.Add(GetPrefixedId(flag), amount, "Achievements", false, "adding a flag", true);
	}

	/// <summary>
	/// Removes the flag's whole current count, bringing it to zero.
	/// </summary>
	protected void ResetFlag(string flag)
	{
		InventoryHelper.Flags.Remove(GetPrefixedId(flag), InventoryHelper.Flags.GetCount(GetPrefixedId(flag)), "Achievements");
	}

	/// <summary>
	/// Passes the current count of currentFlag to HighWaterFlag for bestFlag.
	/// </summary>
	protected void HighwaterFlag(string bestFlag, string currentFlag)
	{
		InventoryHelper.HighWaterFlag(GetPrefixedId(bestFlag), InventoryHelper.Flags.GetCount(GetPrefixedId(currentFlag)));
	}

	/// <summary>
	/// History entries pass false to the save and restore calls, while GetBlobDataToSave and
	/// RestoreFromBlobData pass true for live orders.
	/// </summary>
	private BlobSaveDictionary GetOrderSaveDataForHistory(Order order)
	{
		return Order.GetOrderDataToSave(order, false);
	}

	private Order RestoreOrderFromSaveData(Dictionary<string, object> data)
	{
		return Order.RestoreOrderFromBlobData(data, false);
	}

	/// <summary>
	/// These keys are read back by RestoreFromBlobData, so changing one stops existing saves from
	/// restoring that part.
	/// </summary>
	private const string PERSISTENCE_ORDERS_KEY = "orders";
	private const string PERSISTENCE_REWARDS_KEY = "rwds";
	private const string PERSISTENCE_SEQUENCE_INDEX_KEY = "sqidx";
	private const string PERSISTENCE_HISTORY_KEY = "log";
	private const string PERSISTENCE_HELPERS_KEY = "helpers";
	/// <summary>
	/// Empty orders, rewards, helpers and history are left out of the save. The sequence index is
	/// always written, including -1 for a finished sequence.
	/// </summary>
	public virtual BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary saveData = new BlobSaveDictionary ();

        BlobSaveList orderSaveList = new BlobSaveList();
        List<Order> orders = GetCurrentOrders();
        if (orders != null && orders.Count > 0)
        {
            for (int i = 0; i < orders.Count; i++)
            {
                orderSaveList.Add(Order.GetOrderDataToSave(orders[i], true));
            }
            saveData.Add(PERSISTENCE_ORDERS_KEY, orderSaveList);
        }

        List<ItemReward> rewards = GetPendingRewards();
        if (rewards != null && rewards.Count > 0)
        {
            BlobSaveList rewardsSaveList = new BlobSaveList();
            for (int i = 0; i < rewards.Count; i++)
            {
                BlobSaveDictionary rewardSaveDict = Order.GetRewardBlobDataToSave(rewards[i]);
                rewardsSaveList.Add(rewardSaveDict);
            }

            saveData.Add(PERSISTENCE_REWARDS_KEY, rewardsSaveList);
        }

        if (CachedHelpers != null && CachedHelpers.Count > 0)
        {
            BlobSaveList helpersSaveList = new BlobSaveList();
            for (int i = 0; i < CachedHelpers.Count; i++)
            {
                helpersSaveList.Add(CachedHelpers[i]);
            }

            saveData.Add(PERSISTENCE_HELPERS_KEY, helpersSaveList);
        }

        if(_completedOrderLog != null && _completedOrderLog.Count > 0)
		{
			BlobSaveList historySaveList = _completedOrderLog.GetBlobSaveList();
			if(historySaveList != null)
			{
				saveData.Add(PERSISTENCE_HISTORY_KEY, historySaveList);
			}
		}

		saveData.Add(PERSISTENCE_SEQUENCE_INDEX_KEY, _scriptedOrderIndex);

        return saveData;
    }

    /// <summary>
    /// Marks the board unlocked whatever the data holds. Rewards and helpers are restored first;
    /// with no orders it returns false before history and the sequence index are read, so those
    /// keep their current values. A missing index becomes 0 and restarts the sequence.
    /// </summary>
    public virtual bool RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        bool hasOrders = false;
		_isUnlocked = true;

		List<Dictionary<string, object>> rewardsSaveList = membersAndValues.GetList<Dictionary<string, object>>(PERSISTENCE_REWARDS_KEY);
        if (rewardsSaveList != null)
        {
            List<ItemReward> rewards = new List<ItemReward>();
            foreach (var rewardSaveDict in rewardsSaveList)
            {
                ItemReward rew = Order.RestoreRewardFromBlobData(rewardSaveDict);
                if (rew != null)
                {
                    rewards.Add(rew);
                }
            }

            if (rewards.Count > 0)
            {
                RestoreRewards(rewards);
            }
        }

        List<string> helpersSaveList = membersAndValues.GetList<string>(PERSISTENCE_HELPERS_KEY);
        if (helpersSaveList != null)
        {
            CachedHelpers = new List<string>();
            if (helpersSaveList.Count > 0)
            {
                foreach (string savedHelper in helpersSaveList)
                {
                    if (savedHelper != null)
                    {
                        CachedHelpers.Add(savedHelper);
                    }
                }
            }
        }

        List<Order>	orders = new List<Order>();
        List<Dictionary<string, object>> orderSaveList = membersAndValues.GetList<Dictionary<string, object>>(PERSISTENCE_ORDERS_KEY);
        if(orderSaveList != null)
        {
            foreach(var orderSaveDict in orderSaveList)
            {
                Order order = Order.RestoreOrderFromBlobData(orderSaveDict, true);
                if(order != null)
                {
                    orders.Add(order);
                }
            }
        }

		if(orders.Count == 0)
		{
			return hasOrders;
		}
		

		RestoreOrders(orders);

		List<Dictionary<string, object>> orderHistorySaveList = membersAndValues.GetList<Dictionary<string, object>>(PERSISTENCE_HISTORY_KEY);
		if(orderHistorySaveList != null && orderHistorySaveList.Count > 0)
		{
			_completedOrderLog.RestoreFromData(orderHistorySaveList);
        }

		_scriptedOrderIndex = membersAndValues.GetOrDefault(PERSISTENCE_SEQUENCE_INDEX_KEY, 0);

        return true;
    }

    /// <summary>
    /// With the list dropped, InitializeInternal starts from a new empty list and resets both
    /// caches; a locked board is left with _orders null.
    /// </summary>
    public void ReplaceAllOrders()
	{
		_orders = null;
		Initialize();
	}
}
