using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Item mastery: each mastery (ProtoMastery) has tiers of tasks to collect amounts of items. The
/// amount of every doober of a task's item that lands in the inventory counts towards the current
/// tier; when all its tasks are done the tier completes and pays its loot. A group whose masteries
/// are all complete is mastered. Each completed tier whose boostType is BonusSellCoins raises the
/// coins paid for the item by MasteryCoinBonusPercentPerTier. Progress is kept in the player's blob.
/// </summary>
public class MasteryManager : MonoBehaviour, IUserBlobCallbacks2
{
	private const string BLOBDATA_TIERS = "tiers";
	private const string BLOBDATA_PROGRESS = "progress";

	public static MasteryManager Instance { get; private set; }

	/// <summary>Completed tier count by mastery id.</summary>
	private readonly Dictionary<string, int> _completedTiers = new Dictionary<string, int>();
	/// <summary>Collected amount by mastery id and item, for the current tier.</summary>
	private readonly Dictionary<string, int> _progress = new Dictionary<string, int>();

	public HashSet<string> CompletedMasteryGroups
	{
		get
		{
			Dictionary<string, bool> groups = new Dictionary<string, bool>();
			foreach (ProtoMastery mastery in SVProtoDatabase.GetDataByType<ProtoMastery>().Values)
			{
				if (string.IsNullOrEmpty(mastery.groupName))
				{
					continue;
				}
				bool complete = CompletedTierCount(mastery) >= mastery.tiers.Length;
				bool groupComplete;
				groups[mastery.groupName] = groups.TryGetValue(mastery.groupName, out groupComplete) ? groupComplete && complete : complete;
			}
			HashSet<string> result = new HashSet<string>();
			foreach (KeyValuePair<string, bool> kvp in groups)
			{
				if (kvp.Value)
				{
					result.Add(kvp.Key);
				}
			}
			return result;
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
		SVEngineNotifications.InventoryCurrencyChangedEvent += OnInventoryCurrencyChanged;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.InventoryCurrencyChangedEvent -= OnInventoryCurrencyChanged;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>The index of the item's highest completed tier; -1 when none is complete.</summary>
	public int GetMasteryTierNumberForItem(string itemId)
	{
		ProtoMastery mastery = GetMasteryForItem(itemId);
		return (mastery == null) ? -1 : CompletedTierCount(mastery) - 1;
	}

	public static int CalculateBonusCoins(MerchantOffer offer)
	{
		return CalculateBonusCoins(offer.itemId, offer.coinPrice);
	}

	public static int CalculateBonusCoins(string itemId, int coins)
	{
		if (Instance == null)
		{
			return 0;
		}
		ProtoMastery mastery = Instance.GetMasteryForItem(itemId);
		int tiers = 0;
		for (int i = 0; mastery != null && i < Instance.CompletedTierCount(mastery); i++)
		{
			if (mastery.tiers[i].boostType == BoostModifierType.BonusSellCoins)
			{
				tiers++;
			}
		}
		int percentPerTier = SVProtoDatabase.GetSettingOrDefault("MasteryCoinBonusPercentPerTier", 0);
		return coins * tiers * percentPerTier / 100;
	}

	/// <summary>Expression function: mastery can be introduced once some mastery is open to the player.</summary>
	public static object canStartMasteryFTUE(ProtoExpressionEvalContext evalContext, object[] args)
	{
		foreach (ProtoMastery mastery in SVProtoDatabase.GetDataByType<ProtoMastery>().Values)
		{
			if (mastery.tiers.Length > 0 && mastery.filterExpression.EvaluateOrDefault(true))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>Expression function: the best drop rate among the tasks of the current tiers.</summary>
	public static object getMasteryDropRate(ProtoExpressionEvalContext evalContext, object[] args)
	{
		float rate = 0f;
		if (Instance != null)
		{
			foreach (ProtoMastery mastery in SVProtoDatabase.GetDataByType<ProtoMastery>().Values)
			{
				ProtoMasteryTier tier = Instance.CurrentTier(mastery);
				if (tier != null)
				{
					foreach (ProtoMasteryTask task in tier.tasks)
					{
						rate = Math.Max(rate, task.dropRate);
					}
				}
			}
		}
		return rate;
	}

	/// <summary>A doober's amount landing in the inventory (its grant reasons start with "doober").</summary>
	private void OnInventoryCurrencyChanged(string reason, string itemId, int amount, string description)
	{
		if (amount > 0 && reason != null && reason.StartsWith("doober"))
		{
			OnDooberCollected(itemId, amount);
		}
	}

	private void OnDooberCollected(string itemId, int amount)
	{
		foreach (ProtoMastery mastery in SVProtoDatabase.GetDataByType<ProtoMastery>().Values)
		{
			ProtoMasteryTier tier = CurrentTier(mastery);
			if (tier == null || !mastery.filterExpression.EvaluateOrDefault(true))
			{
				continue;
			}
			bool counted = false;
			bool tierDone = true;
			foreach (ProtoMasteryTask task in tier.tasks)
			{
				string key = ProgressKey(mastery, task.itemId);
				int progress;
				_progress.TryGetValue(key, out progress);
				if (task.itemId == itemId && progress < task.amount)
				{
					progress = Math.Min(task.amount, progress + amount);
					_progress[key] = progress;
					counted = true;
				}
				tierDone &= progress >= task.amount;
			}
			if (tierDone)
			{
				CompleteTier(mastery, tier);
			}
			if (counted)
			{
				SVGameManager.RequestSaveUserBlob();
			}
		}
	}

	private void CompleteTier(ProtoMastery mastery, ProtoMasteryTier tier)
	{
		foreach (ProtoMasteryTask task in tier.tasks)
		{
			_progress.Remove(ProgressKey(mastery, task.itemId));
		}
		_completedTiers[mastery.id] = CompletedTierCount(mastery) + 1;
		if (!string.IsNullOrEmpty(tier.lootTableId) && LootTableManager.Instance != null)
		{
			foreach (BaseReward reward in LootTableManager.Instance.RollRewards(tier.lootTableId))
			{
				(reward as ItemReward).GrantSilently();
			}
		}
	}

	private ProtoMastery GetMasteryForItem(string itemId)
	{
		foreach (ProtoMastery mastery in SVProtoDatabase.GetDataByType<ProtoMastery>().Values)
		{
			if (mastery.itemId == itemId)
			{
				return mastery;
			}
		}
		return null;
	}

	private int CompletedTierCount(ProtoMastery mastery)
	{
		int count;
		_completedTiers.TryGetValue(mastery.id, out count);
		return count;
	}

	private ProtoMasteryTier CurrentTier(ProtoMastery mastery)
	{
		int completed = CompletedTierCount(mastery);
		return completed < mastery.tiers.Length ? mastery.tiers[completed] : null;
	}

	private static string ProgressKey(ProtoMastery mastery, string itemId)
	{
		return mastery.id + ":" + itemId;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary tiers = new BlobSaveDictionary();
		foreach (KeyValuePair<string, int> kvp in _completedTiers)
		{
			tiers.Add(kvp.Key, kvp.Value);
		}
		BlobSaveDictionary progress = new BlobSaveDictionary();
		foreach (KeyValuePair<string, int> kvp in _progress)
		{
			progress.Add(kvp.Key, kvp.Value);
		}
		return new BlobSaveDictionary()
		{
			{ BLOBDATA_TIERS, tiers },
			{ BLOBDATA_PROGRESS, progress },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_completedTiers.Clear();
		_progress.Clear();
		Dictionary<string, object> tiers = membersAndValues.GetDictionary(BLOBDATA_TIERS);
		if (tiers != null)
		{
			foreach (KeyValuePair<string, object> kvp in tiers)
			{
				_completedTiers[kvp.Key] = Convert.ToInt32(kvp.Value);
			}
		}
		Dictionary<string, object> progress = membersAndValues.GetDictionary(BLOBDATA_PROGRESS);
		if (progress != null)
		{
			foreach (KeyValuePair<string, object> kvp in progress)
			{
				_progress[kvp.Key] = Convert.ToInt32(kvp.Value);
			}
		}
	}
}
