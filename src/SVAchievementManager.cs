using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's achievements. An achievement (ProtoAchievement) is unlocked from its level on
/// while its active expression holds, and complete once its progress expression reaches its steps;
/// completion raises SVEngineNotifications.AchievementCompleted once. Collecting a completed
/// achievement grants its loot table's rewards into the inventory, once. The completed and collected
/// achievements are kept in the user blob; the state is checked when the game has loaded
/// (then OnAchievementsSynched is raised) and on every periodic update.
/// </summary>
public class SVAchievementManager : MonoBehaviour, IUserBlobCallbacks2
{
	private const string kCompleted = "completed";
	private const string kCollected = "collected";

	public static SVAchievementManager Instance { get; private set; }

	public static event Action OnAchievementsSynched;

	private readonly HashSet<string> completed = new HashSet<string>();
	private readonly HashSet<string> collected = new HashSet<string>();

	private void Awake()
	{
		Instance = this;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
		SVEngineNotifications.PeriodicUpdate3sec += CheckCompletion;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		SVEngineNotifications.PeriodicUpdate3sec -= CheckCompletion;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>How many achievements the player has completed.</summary>
	public static int GetTotalEarned()
	{
		return Instance == null ? 0 : Instance.completed.Count;
	}

	public bool IsUnlocked(string achievementId)
	{
		ProtoAchievement achievement = SVProtoDatabase.GetDataByTypeAndId<ProtoAchievement>(achievementId);
		if (achievement == null)
		{
			return false;
		}
		int level = SVLevelManager.Instance == null ? 0 : SVLevelManager.Instance.Level;
		return level >= achievement.levelUnlock && (achievement.active == null || achievement.active.EvaluateOrDefault(true));
	}

	public bool IsComplete(string achievementId)
	{
		return completed.Contains(achievementId);
	}

	public bool IsCollected(string achievementId)
	{
		return collected.Contains(achievementId);
	}

	/// <summary>
	/// Grants a completed achievement's loot into the inventory and marks it collected; false when
	/// it is not complete or already collected.
	/// </summary>
	public bool Collect(string achievementId)
	{
		ProtoAchievement achievement = SVProtoDatabase.GetDataByTypeAndId<ProtoAchievement>(achievementId);
		if (achievement == null || !IsComplete(achievementId) || !collected.Add(achievementId))
		{
			return false;
		}
		if (!string.IsNullOrEmpty(achievement.loot) && LootTableManager.Instance != null)
		{
			foreach (BaseReward reward in LootTableManager.Instance.RollRewards(achievement.loot))
			{
				ItemReward item = reward as ItemReward;
				if (item != null)
				{
					item.GrantSilently();
				}
			}
		}
		SVGameManager.RequestSaveUserBlob();
		return true;
	}

	private void OnGameDidLoad()
	{
		CheckCompletion();
		if (OnAchievementsSynched != null)
		{
			OnAchievementsSynched();
		}
	}

	private void CheckCompletion()
	{
		foreach (ProtoAchievement achievement in SVProtoDatabase.GetDataByType<ProtoAchievement>().Values)
		{
			if (completed.Contains(achievement.id) || achievement.progress == null || !IsUnlocked(achievement.id))
			{
				continue;
			}
			if (achievement.progress.EvaluateOrDefault(0L) >= Math.Max(1, achievement.steps))
			{
				completed.Add(achievement.id);
				SVGameManager.RequestSaveUserBlob();
				SVEngineNotifications.RaiseAchievementCompleted(achievement.id);
			}
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		data.Add(kCompleted, new BlobSaveList(new List<object>(completed).GetEnumerator(), true));
		data.Add(kCollected, new BlobSaveList(new List<object>(collected).GetEnumerator(), true));
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		Fill(completed, membersAndValues, kCompleted);
		Fill(collected, membersAndValues, kCollected);
	}

	private static void Fill(HashSet<string> set, Dictionary<string, object> membersAndValues, string key)
	{
		set.Clear();
		object saved;
		if (membersAndValues.TryGetValue(key, out saved) && saved is List<object>)
		{
			foreach (object id in (List<object>)saved)
			{
				set.Add(Convert.ToString(id));
			}
		}
	}
}
