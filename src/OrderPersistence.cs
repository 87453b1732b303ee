/*
 * Converts orders to and from blob dictionaries for saving. Tasks are stored as id/quantity
 * dictionaries and rewards through ItemReward's own blob format. Only the base rewards are saved;
 * the boosted list is rebuilt when first needed. Schema, rush, recipient, state, skip and scripted
 * data are written and read only when includeMeta is true. Restore returns null when no task or
 * reward survives, or when meta is expected but the schema id is missing.
 */
using System;
using System.Collections.Generic;

public partial class Order
{
	public static BlobSaveDictionary GetOrderDataToSave(Order order, bool includeMeta = true)
	{
		BlobSaveDictionary dictionaryToReturn = new BlobSaveDictionary();
		{
			BlobSaveList tasks = new BlobSaveList();
			BlobSaveDictionary taskBlob;
			for (int i = 0; i < order.Tasks.Count; i++)
			{
				taskBlob = GetTaskBlobDataToSave(order.Tasks[i]);
				tasks.Add(taskBlob);
			}
			dictionaryToReturn.Add(PERSISTENCE_TASKS_KEY, tasks);
		}
		{
			BlobSaveList rewards = new BlobSaveList();
			BlobSaveDictionary rewardBlob;
			// Base rewards are saved rather than Rewards, so boost extras are not persisted twice.
			for (int i = 0; i < order._rewards.Count; i++)
			{
				rewardBlob = GetRewardBlobDataToSave(order._rewards[i]);
				rewards.Add(rewardBlob);
			}
			dictionaryToReturn.Add(PERSISTENCE_REWARDS_KEY, rewards);
		}
		if (includeMeta)
		{
			dictionaryToReturn.Add(PERSISTENCE_SCHEMA_KEY, order.SchemaId);
			dictionaryToReturn.Add(PERSISTENCE_RUSHED_TIME_KEY, order.RushedEndTimestamp);
			if (!String.IsNullOrEmpty(order.OrderRecipientId))
			{
				dictionaryToReturn.Add(PERSISTENCE_RECIPIENT_KEY, order.OrderRecipientId);
			}
			dictionaryToReturn.Add(PERSISTENCE_STATE_KEY, (int)order._state);
			dictionaryToReturn.Add(PERSISTENCE_SKIP_TIME_KEY, order.SkipRefreshEndTimestamp);
			dictionaryToReturn.Add(PERSISTENCE_SCRIPTED_KEY, order.IsScripted);
		}
		return dictionaryToReturn;
	}

	public static Order RestoreOrderFromBlobData(Dictionary<string, object> membersAndValues, bool includeMeta = true)
	{
		List<OrderTask> tasks = new List<OrderTask>();
		List<Dictionary<string, object>> taskDicts = membersAndValues.GetList<Dictionary<string, object>>(PERSISTENCE_TASKS_KEY);
		OrderTask orderTask;
		foreach (Dictionary<string, object> taskDict in taskDicts)
		{
			orderTask = RestoreTaskFromBlobData(taskDict);
			if (orderTask != null)
			{
				tasks.Add(orderTask);
			}
		}
		if (tasks.Count == 0)
		{
			return null;
		}
		List<ItemReward> rewards = new List<ItemReward>();
		List<Dictionary<string, object>> rewardDicts = membersAndValues.GetList<Dictionary<string, object>>(PERSISTENCE_REWARDS_KEY);
		ItemReward reward;
		foreach (Dictionary<string, object> rewardDict in rewardDicts)
		{
			reward = RestoreRewardFromBlobData(rewardDict);
			if (reward != null)
			{
				rewards.Add(reward);
			}
		}
		if (rewards.Count == 0)
		{
			return null;
		}
		// Without meta the order keeps the placeholder schema id "none", so schema-driven
		// timestamps in Complete and Skip find no schema.
		string schemaId = "none";
		if (includeMeta && !membersAndValues.TryGetValueOfType(PERSISTENCE_SCHEMA_KEY, out schemaId))
		{
			return null;
		}
		Order returnOrder = new Order(tasks, rewards, schemaId);
		if (includeMeta)
		{
			returnOrder.OrderRecipientId = membersAndValues.GetOrDefault<string>(PERSISTENCE_RECIPIENT_KEY);
			returnOrder._rushedEndTimestamp = membersAndValues.GetOrDefault(PERSISTENCE_RUSHED_TIME_KEY, 0);
			// A missing state defaults to 0, which is Active.
			returnOrder._state = (OrderState)membersAndValues.GetOrDefault(PERSISTENCE_STATE_KEY, 0);
			returnOrder._skipRefreshEndTimestamp = membersAndValues.GetOrDefault(PERSISTENCE_SKIP_TIME_KEY, 0);
			returnOrder._isScripted = membersAndValues.GetOrDefault(PERSISTENCE_SCRIPTED_KEY, false);
		}
		return returnOrder;
	}


	public static BlobSaveDictionary GetTaskBlobDataToSave(OrderTask task)
	{
		return new BlobSaveDictionary
		{
			{PERSISTENCE_ITEM_KEY, task.ItemId},
			{PERSISTENCE_QTY_KEY, task.Quantity}
		};
	}

	public static OrderTask RestoreTaskFromBlobData(Dictionary<string, object> membersAndValues)
	{
		string id;
		int qty;
		if (!TryRestoreItemQtyFromBlobData(membersAndValues, out id, out qty))
		{
			return null;
		}
		return new OrderTask(id, qty);
	}

	public static BlobSaveDictionary GetRewardBlobDataToSave(ItemReward reward)
	{
		return reward.GetBlobDataToSave();
	}

	/// <summary>
	/// The reward's item and quantity come from the base class restore. This method itself never
	/// returns null.
	/// </summary>
	public static ItemReward RestoreRewardFromBlobData(Dictionary<string, object> membersAndValues)
	{
		ItemReward reward = new ItemReward();
		reward.RestoreFromBlobData(membersAndValues);
		return reward;
	}

	private static bool TryRestoreItemQtyFromBlobData(
		Dictionary<string, object> membersAndValues,
		out string itemId,
		out int quantity)
	{
		itemId = membersAndValues.GetOrDefault(PERSISTENCE_ITEM_KEY, string.Empty);
		quantity = membersAndValues.GetOrDefault(PERSISTENCE_QTY_KEY, 0);
		// A missing id becomes the empty string, not null. Only a missing or non-positive quantity
		// causes a task to be dropped.
		return itemId != null && quantity > 0;
	}
}
