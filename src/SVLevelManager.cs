using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's level, worked out from the "xp" count of the currency inventory and the levels
/// of the content database (the highest level whose xpRequirement the xp reaches). It reads 0
/// until the game has loaded; each level gained after that raises LevelUp.
/// </summary>
public class SVLevelManager : MonoBehaviour
{
	private const string kXpItem = "xp";

	public static SVLevelManager Instance { get; private set; }

	public static event Action<SVLevelManager, ProtoLevel> LevelUp;

	public int Level { get; private set; }

	/// <summary>How far the xp has come from this level's requirement towards the next (0 to 1).</summary>
	public float LevelProgress
	{
		get
		{
			ProtoLevel current = FindLevel(Level);
			ProtoLevel next = FindLevel(Level + 1);
			if (current == null || next == null || next.xpRequirement <= current.xpRequirement)
			{
				return 1f;
			}
			float progress = (float)(Xp() - current.xpRequirement) / (next.xpRequirement - current.xpRequirement);
			return Math.Max(0f, Math.Min(1f, progress));
		}
	}

	private void Awake()
	{
		Instance = this;
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
		SVEngineNotifications.ResourceChanged += OnResourceChanged;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public static int GetMaxLevel()
	{
		int max = 0;
		foreach (ProtoLevel level in SVProtoDatabase.GetDataByType<ProtoLevel>().Values)
		{
			max = Math.Max(max, level.level);
		}
		return max;
	}

	private void OnGameDidLoad()
	{
		Level = LevelForXp(Xp());
	}

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud)
	{
		if (Level == 0 || inventoryName != "currency" || itemName != kXpItem)
		{
			return;
		}
		int reached = LevelForXp(amount);
		while (Level < reached)
		{
			Level++;
			if (LevelUp != null)
			{
				LevelUp(this, FindLevel(Level));
			}
		}
	}

	private static int Xp()
	{
		return SVPlayer.Instance == null ? 0 : SVPlayer.Instance.GetInventory("currency").GetCount(kXpItem);
	}

	private static int LevelForXp(int xp)
	{
		int reached = 1;
		foreach (ProtoLevel level in SVProtoDatabase.GetDataByType<ProtoLevel>().Values)
		{
			if (xp >= level.xpRequirement && level.level > reached)
			{
				reached = level.level;
			}
		}
		return reached;
	}

	private static ProtoLevel FindLevel(int number)
	{
		foreach (ProtoLevel level in SVProtoDatabase.GetDataByType<ProtoLevel>().Values)
		{
			if (level.level == number)
			{
				return level;
			}
		}
		return null;
	}
}
