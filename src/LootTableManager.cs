using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rolls the content database's loot tables. A table gives all of its fixed drops (those whose
/// filter passes), each random drop with its drop rate (one at most from each xor group), and the
/// hero drops of the heroes taking part; the content's changes to a table (ProtoLootTableChanges)
/// add their drops to it. Boosts add random drops to tables while they run; what
/// such a drop gives is reported under its boost. Peeking gives the certain drops without rolling;
/// the potential rewards are everything a table can give.
/// </summary>
public class LootTableManager : MonoBehaviour
{
	public static LootTableManager Instance { get; private set; }

	/// <summary>Raised once the tables can be rolled: when the saved game has loaded (GameDidLoad).</summary>
	public static event Action LootTablesGenerated;

	private readonly Dictionary<string, List<ProtoRandomLootInfo>> _addedDrops = new Dictionary<string, List<ProtoRandomLootInfo>>();
	private readonly System.Random _random = new System.Random();

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		// Subscribed in Start, after the managers that set up the loaded game (the level) in Awake.
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
	}

	private void OnGameDidLoad()
	{
		if (LootTablesGenerated != null)
		{
			LootTablesGenerated();
		}
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>Sums what every boost added, by item.</summary>
	public static Dictionary<string, int> GetCombinedBoostLoot(Dictionary<Boost, Dictionary<string, int>> boostLoot)
	{
		Dictionary<string, int> combined = new Dictionary<string, int>();
		if (boostLoot != null)
		{
			foreach (Dictionary<string, int> loot in boostLoot.Values)
			{
				combined.AddWith(loot);
			}
		}
		return combined;
	}

	public void AddRandomDrop(string lootTableId, ProtoRandomLootInfo drop)
	{
		List<ProtoRandomLootInfo> drops;
		if (!_addedDrops.TryGetValue(lootTableId, out drops))
		{
			drops = new List<ProtoRandomLootInfo>();
			_addedDrops[lootTableId] = drops;
		}
		drops.Add(drop);
	}

	public void RemoveRandomDrop(string lootTableId, ProtoRandomLootInfo drop)
	{
		List<ProtoRandomLootInfo> drops;
		if (_addedDrops.TryGetValue(lootTableId, out drops))
		{
			drops.Remove(drop);
		}
	}

	public Dictionary<string, int> RollDoobers(string lootTableId, Dictionary<Boost, Dictionary<string, int>> boostLoot = null)
	{
		return RollDoobers(new LootArgs(lootTableId), boostLoot);
	}

	public Dictionary<string, int> RollDoobers(LootArgs args, Dictionary<Boost, Dictionary<string, int>> boostLoot = null)
	{
		return Collect(args, boostLoot, Mode.Roll);
	}

	public Dictionary<string, int> PeekDoobers(string lootTableId, Dictionary<Boost, Dictionary<string, int>> boostLoot = null)
	{
		return PeekDoobers(new LootArgs(lootTableId), boostLoot);
	}

	public Dictionary<string, int> PeekDoobers(LootArgs args, Dictionary<Boost, Dictionary<string, int>> boostLoot = null)
	{
		return Collect(args, boostLoot, Mode.Peek);
	}

	public List<BaseReward> RollRewards(string lootTableId, Dictionary<Boost, Dictionary<string, int>> boostLoot = null)
	{
		return ToRewards(RollDoobers(lootTableId, boostLoot));
	}

	public List<BaseReward> PeekRewards(string lootTableId, Dictionary<Boost, Dictionary<string, int>> boostLoot = null)
	{
		return ToRewards(PeekDoobers(lootTableId, boostLoot));
	}

	public Dictionary<string, int> GetPotentialRewards(LootArgs args, Dictionary<Boost, Dictionary<string, int>> boostLoot = null)
	{
		return Collect(args, boostLoot, Mode.Potential);
	}

	/// <summary>A battle changes nothing of what a table can give.</summary>
	public Dictionary<string, int> GetPotentialRewards(LootArgs args, Battle battle)
	{
		return Collect(args, null, Mode.Potential);
	}

	public int GetPotentialAmount(LootArgs args, string itemId)
	{
		int amount;
		GetPotentialRewards(args).TryGetValue(itemId, out amount);
		return amount;
	}

	/// <summary>One random drop of the table, chosen by drop rate; an empty pair if it has none.</summary>
	public KeyValuePair<string, int> RollSingleRandom(string lootTableId)
	{
		List<ProtoRandomLootInfo> drops = RandomDrops(lootTableId);
		float total = 0f;
		foreach (ProtoRandomLootInfo drop in drops)
		{
			total += DropRate(drop);
		}
		float roll = (float)_random.NextDouble() * total;
		foreach (ProtoRandomLootInfo drop in drops)
		{
			roll -= DropRate(drop);
			if (roll < 0f)
			{
				return new KeyValuePair<string, int>(drop.item, Amount(drop));
			}
		}
		return new KeyValuePair<string, int>(null, 0);
	}

	/// <summary>
	/// Rolls the table and shows each drop as a doober flying from position; modifier adds to the
	/// amount of the items it names that dropped.
	/// </summary>
	public Dictionary<string, int> SpawnDoobersAt(LootArgs args, Vector3 position, float delay = 0f, Dictionary<string, int> modifier = null, bool grantImmediately = false, string sourceId = null)
	{
		Dictionary<string, int> loot = RollDoobers(args);
		if (modifier != null)
		{
			foreach (KeyValuePair<string, int> extra in modifier)
			{
				if (loot.ContainsKey(extra.Key))
				{
					loot[extra.Key] += extra.Value;
				}
			}
		}
		int index = 0;
		foreach (KeyValuePair<string, int> kvp in loot)
		{
			SVUIManager.Instance.CreateDooberForResource(kvp.Key, kvp.Value, position, delay, grantImmediately, index++);
		}
		return loot;
	}

	/// <summary>
	/// Places the treasure chest that holds the table's loot at position, filled with a roll of the
	/// table; null when no chest is set up for the table.
	/// </summary>
	public TreasureChestController SpawnTreasureChestAt(string lootTableId, Vector3 position, Vector3 origin = default(Vector3))
	{
		ProtoTreasureChest chestData = null;
		foreach (ProtoTreasureChest chest in SVProtoDatabase.GetDataByType<ProtoTreasureChest>().Values)
		{
			if (chest.lootTableId == lootTableId)
			{
				chestData = chest;
				break;
			}
		}
		GameObject prefab = (chestData == null) ? null : SVAssetManager.Load<GameObject>(chestData.prefab);
		if (prefab == null)
		{
			return null;
		}
		GameObject chestObject = (GameObject)Instantiate(prefab, position, Quaternion.identity);
		TreasureChestController controller = chestObject.GetComponent<TreasureChestController>();
		if (controller != null)
		{
			foreach (KeyValuePair<string, int> kvp in RollDoobers(lootTableId))
			{
				controller.currencyIds.Add(kvp.Key);
				controller.currencyAmounts.Add(kvp.Value);
			}
		}
		return controller;
	}

	private enum Mode
	{
		Roll,
		Peek,
		Potential
	}

	private Dictionary<string, int> Collect(LootArgs args, Dictionary<Boost, Dictionary<string, int>> boostLoot, Mode mode)
	{
		Dictionary<string, int> loot = new Dictionary<string, int>();
		ProtoLootTable table = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(args.LootTableName);
		if (table == null)
		{
			return loot;
		}
		int multiple = Math.Max(1, args.Multiple);
		List<ProtoFixedLootInfo> fixedDrops = new List<ProtoFixedLootInfo>(table.fixedDrops);
		foreach (ProtoLootTableChanges changes in Changes(args.LootTableName))
		{
			fixedDrops.AddRange(changes.fixedDrops);
		}
		foreach (ProtoFixedLootInfo drop in fixedDrops)
		{
			if (Passes(drop))
			{
				Add(loot, drop.item, Amount(drop) * multiple);
			}
		}
		HashSet<string> xorGroupsDropped = new HashSet<string>();
		foreach (ProtoRandomLootInfo drop in RandomDrops(args.LootTableName))
		{
			if (!Passes(drop) || !Drops(drop, mode, args.POISkip))
			{
				continue;
			}
			if (!string.IsNullOrEmpty(drop.xorGroup) && mode != Mode.Potential && !xorGroupsDropped.Add(drop.xorGroup))
			{
				continue;
			}
			int amount = Amount(drop) * multiple;
			Add(loot, drop.item, amount);
			if (boostLoot != null && !string.IsNullOrEmpty(drop.ownerBoostId))
			{
				Boost boost = BoostManager.GetActiveBoostById(drop.ownerBoostId);
				if (boost != null)
				{
					Dictionary<string, int> added;
					if (!boostLoot.TryGetValue(boost, out added))
					{
						added = new Dictionary<string, int>();
						boostLoot[boost] = added;
					}
					Add(added, drop.item, amount);
				}
			}
		}
		if (args.Heroes != null)
		{
			HashSet<string> heroes = new HashSet<string>(args.Heroes);
			foreach (ProtoHeroLootInfo drop in table.heroDrops)
			{
				if (heroes.Contains(drop.hero) && Passes(drop) && Drops(drop, mode, args.POISkip))
				{
					Add(loot, drop.item, (Amount(drop) + drop.addAmount) * multiple);
				}
			}
		}
		return loot;
	}

	private List<ProtoRandomLootInfo> RandomDrops(string lootTableId)
	{
		List<ProtoRandomLootInfo> drops = new List<ProtoRandomLootInfo>();
		ProtoLootTable table = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(lootTableId);
		if (table != null)
		{
			drops.AddRange(table.randomDrops);
		}
		foreach (ProtoLootTableChanges changes in Changes(lootTableId))
		{
			drops.AddRange(changes.randomDrops);
		}
		List<ProtoRandomLootInfo> added;
		if (_addedDrops.TryGetValue(lootTableId, out added))
		{
			drops.AddRange(added);
		}
		return drops;
	}

	/// <summary>The content's changes to a table (an event adding its points to a harvest, say).</summary>
	private static IEnumerable<ProtoLootTableChanges> Changes(string lootTableId)
	{
		foreach (ProtoLootTableChanges changes in SVProtoDatabase.GetDataByType<ProtoLootTableChanges>().Values)
		{
			if (changes.tableName == lootTableId)
			{
				yield return changes;
			}
		}
	}

	/// <summary>
	/// Whether a random drop drops: always for the potential rewards, only when certain for a peek,
	/// by its rate for a roll. A POI skip at or above 1 guarantees the drops marked for it.
	/// </summary>
	private bool Drops(ProtoBaseRandomLootInfo drop, Mode mode, float poiSkip)
	{
		float rate = DropRate(drop);
		switch (mode)
		{
			case Mode.Potential:
				return rate > 0f;
			case Mode.Peek:
				return rate >= 1f;
			default:
				if (drop.guaranteeWithBigPOISkip && poiSkip >= 1f)
				{
					return true;
				}
				return _random.NextDouble() < rate;
		}
	}

	private static float DropRate(ProtoBaseRandomLootInfo drop)
	{
		return drop.dropRateExpression != null ? drop.dropRateExpression.EvaluateOrDefault(drop.dropRate) : drop.dropRate;
	}

	private static bool Passes(ProtoFixedLootInfo drop)
	{
		return drop.filterExpression == null || drop.filterExpression.EvaluateOrDefault(false);
	}

	private static int Amount(ProtoFixedLootInfo drop)
	{
		return drop.amountExpression != null ? drop.amountExpression.EvaluateOrDefault(drop.amount) : drop.amount;
	}

	private static void Add(Dictionary<string, int> loot, string itemId, int amount)
	{
		if (string.IsNullOrEmpty(itemId) || amount <= 0)
		{
			return;
		}
		int current;
		loot.TryGetValue(itemId, out current);
		loot[itemId] = current + amount;
	}

	private static List<BaseReward> ToRewards(Dictionary<string, int> loot)
	{
		List<BaseReward> rewards = new List<BaseReward>();
		foreach (KeyValuePair<string, int> kvp in loot)
		{
			rewards.Add(SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(kvp.Key) != null ? new HeroReward(kvp.Key, kvp.Value) : new ItemReward(kvp.Key, kvp.Value));
		}
		return rewards;
	}
}
