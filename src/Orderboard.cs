using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// This is the parent class for all orderboard objects. An orderboard has the possibility to create Orders
public class Orderboard : AbstractOrderboard
{ 
	#region Events
	public static event OrderboardOrderEvent OrdersAdjusted;
    protected void RaiseOrdersAdjusted(int index)
    {
        if (OrdersAdjusted != null)
        {
            OrdersAdjusted(Id, _orders[index], index);
        }
    }
	#endregion
	
	#region Variables
	// Orderboard State
	private long _fillCooldownEndTimeSeconds;
	private int _skipRefreshTimeSeconds;
	private bool _allowSkipping;
	
	private SODictionary<ProtoOrderRecipient> _recipients = new SODictionary<ProtoOrderRecipient>();
	protected ProtoOrderRecipient _lastOrderFilledRecipient;
	private SortedList<long, HashSet<int>> _ordersAwaitingUpdate = new SortedList<long, HashSet<int>>();
	#endregion

	#region Properties
	/// - Getters
	public long FillCooldownEndTimeSeconds { get { return _fillCooldownEndTimeSeconds; } }
	public int SkipRefreshTimeSeconds { get { return _skipRefreshTimeSeconds; } }
	public float TotalCooldownTimeSeconds { get { return _orderboardData.deliveryWaitSeconds; } }
	public bool AllowSkipping { get { return _allowSkipping; } }
	public ProtoOrderRecipient LastOrderFilledRecipient { get { return _lastOrderFilledRecipient; } }

	/// <summary>
	/// Updates are needed only while some order timer or the fill cooldown is pending. A fill
	/// cooldown end time of zero means no cooldown is running.
	/// </summary>
	protected override bool ShouldUpdate { get { return (_ordersAwaitingUpdate.Count > 0 || _fillCooldownEndTimeSeconds > 0) && base.ShouldUpdate; } }
	#endregion

	#region Constructor/Setup
	public Orderboard(string id, ProtoOrderboard orderboardData) : base(id, orderboardData)
    {
       ProcessRecipients();
    }
	
	private void ProcessRecipients()
	{
		if (_orderboardData.possibleRecipients != null)
        {
            foreach (ProtoOrderRecipient r in _orderboardData.possibleRecipients)
            {
                _recipients.Add(r.orderRecipientId, r);
            }
        }
	}
	#endregion

	#region Initialization
	// Initializes orderboard-specific attributes
	protected override void InitializeInternal()
	{
		base.InitializeInternal();
		
		_skipRefreshTimeSeconds = _orderboardData.skipRefreshSecondsExpression.EvaluateOrDefault(0);
		_allowSkipping = _orderboardData.allowSkippingExpression.EvaluateOrDefault(true);
		
		// Orders still in skip cooldown stay out of the cached state until they are replaced.
		// Rushed orders count as live but also need a timer so they can be replaced when they
		// expire.
		for (int i = 0; i < _orders.Count; i++)
		{
			if (_orders[i].IsInSkipCooldown)
			{
				AddSkipRefreshToList(_orders[i].SkipRefreshEndTimestamp, i);
			} else {
				if (_orders[i].IsRushed)
				{
					AddSkipRefreshToList(_orders[i].RushedEndTimestamp, i);
				}
				AddOrderToCachedState(_orders[i]);
			}
		}
		
		// Runs after restoring the saved orders so that only the indices from _orders.Count up to
		// _maxNumOrders get new orders.
		FillExtraSlots(); // Fill slots if below max number of orders.
	}
	#endregion
	
	#region Update
	// Provides regular updates to the UI as part of the GSM Update Loop.
	protected override void UpdateInternal()
	{		
		// Keys are unix end times in ascending order, so the loop stops at the first time not yet
		// reached. Every index sharing that time is processed before the key is removed.
		while (_ordersAwaitingUpdate.Count > 0 && _ordersAwaitingUpdate.Keys[0] <= SVTime.CurrentUnix())
		{
            HashSet<int> indices = _ordersAwaitingUpdate.Values[0];
            foreach (int index in indices)
            {
                EndOrderCooldown(index);
            }
            // The first key is removed only after its indices are handled. EndOrderCooldown can
            // re-add an index under a later timestamp, and that goes in as a different key.
            _ordersAwaitingUpdate.RemoveAt(0);
		}

		if (_fillCooldownEndTimeSeconds != 0 && _fillCooldownEndTimeSeconds <= SVTime.CurrentUnix())
		{
			EndFillCooldown();
		}
	}
	#endregion
	
	#region Level Changes
	// Unique behavior that occurs when a level up occurs
	protected override void OnLevelUp(SVLevelManager levelManager, ProtoLevel level)
	{		
		base.OnLevelUp(levelManager, level);

		if (_hasLoaded && IsUnlocked)
		{
			_skipRefreshTimeSeconds = _orderboardData.skipRefreshSecondsExpression.EvaluateOrDefault(0);
			_allowSkipping = _orderboardData.allowSkippingExpression.EvaluateOrDefault(true);

			FillExtraSlots(); // Fill slots if below max number of orders.
		}
	}
	private void FillExtraSlots()
	{
		if (_orders.Count < _maxNumOrders)
		{
			// Appends new orders at the end, so existing indices and their entries in
			// _ordersAwaitingUpdate keep pointing at the same orders.
			for (int i = _orders.Count; i < _maxNumOrders; i++)
			{
				Order order = CreateOrder(i);
				_orders.Add(order);
			AddOrderToCachedState(order);

			}

			RaiseOrdersUpdated();
		}
	}
	#endregion
	#region Requirements/GetPrices

	public override bool CanFillOrders()
	{
		// Filling is blocked while a delivery cooldown runs; zero means none is active.
		return _fillCooldownEndTimeSeconds == 0 && base.CanFillOrders();
	}

	#endregion
	
	protected override void ReactivateUserInternal()
	{
		EnsureCompletableOrder ();
	}

	private void EnsureCompletableOrder()
	{
		if (_orders == null)
		{
			return;
		}

		Order order = null;
		int index = 0;
		// Smaller sums of missing amounts win. Any order that is not skipped replaces this
		// starting value.
		int leastMissing = Int32.MaxValue;

		for (int i = 0; i < _orders.Count; i++)
		{
			Dictionary<string, int> missingItems = _orders[i].GetTaskMissingItemsDictionary ();

			// If some order needs nothing more, no order is adjusted and no event is raised.
			if (missingItems.Count == 0)
			{
				// Orderboard can already complete this order
				order = null;
				return;
			}

			bool hasAllItems = true;
			int orderMissingSum = 0;

			foreach (KeyValuePair<string,int> itemCost in _orders[i].GetTaskCostDictionary())
			{
				if (missingItems.ContainsKey(itemCost.Key))
				{
					int itemMissing = missingItems[itemCost.Key];

					// If the whole cost of an item is missing, none of it is held. That order is
					// not a candidate. For example, cost 5 and missing 5 gives 0 held, so it is
					// rejected; cost 5 and missing 2 is a candidate.
					if (itemCost.Value - itemMissing == 0)
					{
						hasAllItems = false;
						break;
					}

					orderMissingSum += itemMissing;
				}
			}

			if (hasAllItems)
			{
				// This order has all items to complete!

				if (order == null || orderMissingSum < leastMissing)
				{
					// This order takes the least amount to complete so far,
					// or it's the first order being checked
					order = _orders[i];
					leastMissing = orderMissingSum;
					index = i;
				}
			}
		}

		if (order != null)
		{
			// Only the candidate with the smallest total missing is lowered to match inventory. On
			// a tie, the earlier index is kept.
			order.AdjustTasksDownToInventory();
			RaiseOrdersAdjusted(index);
		}
	}

	#region Actions
	// Fill the Order
	protected override bool FillOrderInternal(Order order, int orderIndex)
	{
		// Prepare the cooldown period.
		_fillCooldownEndTimeSeconds = SVTime.CurrentUnix() + (long)_orderboardData.deliveryWaitSeconds;
		
		
		if (order.IsRushed)
		{
			// A rushed order that is filled early must drop its pending timer, or the timer would
			// later replace whatever order now sits at that index.
			RemoveSkipRefreshFromList(order.RushedEndTimestamp, orderIndex);
		}

		_orders[orderIndex].Complete(); // Complete the order

		// Set current recipient
		_lastOrderFilledRecipient = GetRecipientData(order.OrderRecipientId);

		// Raise Order Filled Event
		RaiseOrderFilled(orderIndex);
		
		LogOrderFilled(order);

		AddToPendingRewards(order.Rewards);

		// Replacement happens last, because the steps above read the completed order's recipient
		// and rewards.
		ReplaceOrderAt(orderIndex, true);

		return true; // Return success
	}
	public void EndFillCooldown()
	{
		_fillCooldownEndTimeSeconds = 0;
		RaiseCooldownEnded();
	}
	
	public ProtoOrderRecipient GetRecipientData(string recipientId)
	{
		ProtoOrderRecipient recipientData = null;
		if (!string.IsNullOrEmpty(recipientId))
		{
			if (_recipients.ContainsKey(recipientId))
			{
				recipientData = _recipients[recipientId];
			}
			else
			{
				// An unknown id still yields a recipient record, so callers get null only for a
				// null or empty id.
				recipientData = new ProtoOrderRecipient();
				recipientData.orderRecipientId = recipientId;
				recipientData.icon = string.Empty; // Without an Icon specified it will fallback on the Default Icon for UI elements that need it.
			}
		}

		return recipientData;
	}
	
	// Skip eligible Order at specified index
	public override void SkipOrder(int orderIndex)
	{		
		_orders[orderIndex].Skip(SkipRefreshTimeSeconds); // Skip the order
		
		// Raise Event
		RaiseOrderSkipped(orderIndex);
		
		RemoveOrderFromCachedState(_orders[orderIndex]);

		// Removed from the cached state before the timer is added, so a skipped order no longer
		// counts while it waits to be refreshed.
		AddSkipRefreshToList(_orders[orderIndex].SkipRefreshEndTimestamp, orderIndex);
	}
	private void AddSkipRefreshToList(long timestamp, int index)
	{
        if (!_ordersAwaitingUpdate.ContainsKey(timestamp))
        {
            HashSet<int> newList = new HashSet<int>();
            _ordersAwaitingUpdate.Add(timestamp, newList);
        }
        _ordersAwaitingUpdate[timestamp].Add(index);
	}

	private void RemoveSkipRefreshFromList(long timestamp, int index)
	{
		// Throws if no entry exists for the timestamp, so callers must pass the same timestamp
		// that was added.
		HashSet<int> indices = _ordersAwaitingUpdate[timestamp];
		
		if (indices.Contains(index))
		{
			if (indices.Count == 1)
			{
				// If this is the only order at that time, remove the whole key
				_ordersAwaitingUpdate.Remove(timestamp);
			}
			else
			{
				indices.Remove(index);
			}
		}
	}

	public override void ForceRefreshSkippedOrder(int orderIndex)
	{
		long timestamp = _orders[orderIndex].SkipRefreshEndTimestamp;
		RemoveSkipRefreshFromList(timestamp, orderIndex);
		EndSkipCooldownForOrder(orderIndex);		
    }

	private void EndOrderCooldown(int orderIndex)
	{
		Order order = _orders[orderIndex];

		if (order.IsInSkipCooldown)
		{
			// If the timer fired before the order's own end time, the order is queued again under
			// its current end time instead of being replaced early.
			if (SVTime.CurrentUnix() >= order.SkipRefreshEndTimestamp)
			{
				EndSkipCooldownForOrder(orderIndex);
			}
			else
			{
				// Raced condition. This doesn't stop other keys from being examined if it still has a timestamp in the middle. Could cause performance issues.
				AddSkipRefreshToList(order.SkipRefreshEndTimestamp, orderIndex);
			}
		}
		else if (order.IsRushed)
		{
			if (SVTime.CurrentUnix() >= order.RushedEndTimestamp)
			{
				EndRushedOrder(orderIndex);
			}
			else
			{
				// Raced condition. This doesn't stop other keys from being examined if it still has a timestamp in the middle. Could cause performance issues.
				AddSkipRefreshToList(order.RushedEndTimestamp, orderIndex);
			}
		}
	}

	private void EndSkipCooldownForOrder(int orderIndex)
	{
		Order order = _orders[orderIndex];
		if (order.IsInSkipCooldown)
		{
			ReplaceOrderAt(orderIndex, false, order.IsScripted);
		}
	}
	
	private void EndRushedOrder(int orderIndex)
	{
		Order order = _orders[orderIndex];

		ReplaceOrderAt(orderIndex, false, order.IsScripted);

		ProtoOrderSchema skippedSchema = SVProtoDatabase.GetDataByTypeAndId<ProtoOrderSchema>(order.SchemaId);
		if (skippedSchema != null && skippedSchema.skipTimestampId.IsNotNullOrEmpty())
		{
			// Records when the rushed order expired, against the schema's skip timestamp id.
			TuningManager.Instance.SetTuningTimestamp(skippedSchema.skipTimestampId, SVTime.CurrentUnix());
		}
	}
	#endregion
	
	#region Order Creation
	// New, backup create method.
	// In case that the standard create order method fails, the application needs a reliable backup.
	// Currently this is a string. However, this backup creation comes with it's own rules, requirements, and requirement checks.
	protected override Order BackupCreateOrder(string attemptedSchemaId, int index = 0)
	{
		Order order = null;

		ProtoOrderSchema backupSchema = ChooseSchema(_orderboardData.orderSchemaSources, index, attemptedSchemaId);
		order = BuildOrderFromSchema(backupSchema);

		// Last resort for creating an order, use your own legacy backup schema.
		if (order == null)
		{
			// Relies on backupSchema being non-null here, and again in the final fallback name.
			order = UseBackupSchema(backupSchema.id);
		}

		// While in the scripted flow, use the scripted reward schema if it exists.
		if (RUXManager.IsInRUXFlow)
		{
			ProtoOrderSchema scriptedSchema = SVProtoDatabase.GetDataByTypeAndId<ProtoOrderSchema>(_orderboardData.scriptedRewardSchemaId);
			if (scriptedSchema != null)
			{
				order = BuildOrderFromSchema(scriptedSchema, index);
			}
		}

		// If it's still null, the in-game backup system has failed. Create an order.
		if (order == null) {
			List<OrderTask> failureTasks = new List<OrderTask>() { new OrderTask("Pineapple", 4) };
			List<ItemReward> failureRewards = new List<ItemReward>() { new ItemReward("coin", 8), new ItemReward("xp", 4) };
			order = new Order(failureTasks, failureRewards, ("COMPLETE FAILURE: " + backupSchema.id));
		}
		
		return order;
	}
	
	protected override Order PostCreationOrderProcessing(Order order, int index = 0)
	{
	   base.PostCreationOrderProcessing(order, index);
	   
		// Apply a recipient to the order.
		ApplyRandomOrderRecipient(order);

		// Rushed Orders need to have a timestamp to replace it.
		if (order.IsRushed)
		{
			// The index passed in must be the slot this order will occupy, since the timer is tied
			// to that index.
			AddSkipRefreshToList(order.RushedEndTimestamp, index);
		}
		
		return order;
	}

	public void ApplyRandomOrderRecipient(Order order)
	{
		// Apply orderRecipientId by determining if any of the possibleRecipients are unlocked. Choose one from list if so
		if (order != null && _orderboardData.possibleRecipients != null)
		{
			ProtoOrderRecipient[] eligibleRecipients = _orderboardData.possibleRecipients.Where(x => x.unlockExpression.EvaluateOrDefault(true)).ToArray();				
			if (eligibleRecipients.Length > 0)
			{
				// Range with int arguments excludes the max, so every eligible recipient can be
				// picked.
				int rand = UnityEngine.Random.Range(0, eligibleRecipients.Length);
				order.OrderRecipientId = eligibleRecipients[rand].orderRecipientId;
			}
		}
	}
	#endregion

	protected override ProtoOrderSchema ChooseSchemaInternal(ProtoOrderSchemaSource[] schemaSources, int index = 0, string excludedSchema = null)
	{
		// Check if this order index is allowed to contain a scripted order
		if (RUXManager.Instance != null && RUXManager.Instance.ShouldUseRUXOrderSchemaForOrderIndex(index, _orders.Count))
		{
			ProtoOrderSchema ruxOrderSchema = RUXManager.Instance.GetOrderboardSchema(Id);
			if (ruxOrderSchema != null)
			{
				return ruxOrderSchema;
			}
		}
		
		return ChooseRandomSchema(schemaSources, excludedSchema);
	}
	
	public override void RUXReplaceOrders()
	{
		if (!RUXManager.IsInRUXFlow)
		{
			return;
		}
		
		for (int i = 0; i < _maxNumOrders; i++)
		{
			ReplaceOrderAt(i, true);
		}
	}
}
