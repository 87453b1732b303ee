using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the art schedules of the database: once the game has loaded, and then every few seconds
/// or on the events each schedule lists (ArtScheduleUpdateEventTypes), it activates the schedules
/// whose time window and requirements hold and deactivates those that no longer do, opening a
/// schedule's cleanup dialog when it ends: the record art cleaned up is paid out in coins at its
/// cash-out value and the dialog shows how many items and coins.
/// </summary>
public class ArtScheduleManager : MonoBehaviour
{
	public static ArtScheduleManager Instance { get; private set; }

	private readonly Dictionary<string, ArtSchedule> _schedules = new Dictionary<string, ArtSchedule>();
	private readonly Dictionary<string, ArtScheduleRespawnGroup> _respawnGroups = new Dictionary<string, ArtScheduleRespawnGroup>();
	private bool _loaded;
	private float _nextPeriodicUpdate;

	private const float PeriodicUpdateSeconds = 3f;

	private void Awake()
	{
		Instance = this;
		SVEngineNotifications.GameDidLoad += UpdateNow;
		SVEngineNotifications.QuestCompleteEvent += OnQuestComplete;
		SVEngineNotifications.ExperimentsPulled += OnExperimentsPulled;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= UpdateNow;
		SVEngineNotifications.QuestCompleteEvent -= OnQuestComplete;
		SVEngineNotifications.ExperimentsPulled -= OnExperimentsPulled;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public static bool IsArtScheduleActive(string id)
	{
		ArtSchedule schedule;
		return Instance != null && id != null && Instance._schedules.TryGetValue(id, out schedule) && schedule.IsActive;
	}

	/// <summary>
	/// Seconds until an active schedule ends; 0 for one that is not active.
	/// </summary>
	public static long GetTimeLeft(string id)
	{
		if (!IsArtScheduleActive(id))
		{
			return 0L;
		}
		return System.Math.Max(0L, Instance._schedules[id].EndTime - SVTime.CurrentUnix());
	}

	/// <summary>
	/// Checks every schedule now.
	/// </summary>
	public void UpdateNow()
	{
		UpdateSchedules(null);
	}

	private void Update()
	{
		if (Time.time >= _nextPeriodicUpdate)
		{
			_nextPeriodicUpdate = Time.time + PeriodicUpdateSeconds;
			UpdateSchedules(ArtScheduleUpdateEventTypes.Periodic);
		}
	}

	private void OnQuestComplete(string questId)
	{
		UpdateSchedules(ArtScheduleUpdateEventTypes.QuestComplete);
	}

	private void OnExperimentsPulled()
	{
		UpdateSchedules(ArtScheduleUpdateEventTypes.ExperimentsPulled);
	}

	private void Load()
	{
		Dictionary<string, ProtoArtScheduleRespawnGroup> groups = SVProtoDatabase.GetDataByType<ProtoArtScheduleRespawnGroup>();
		if (groups != null)
		{
			foreach (KeyValuePair<string, ProtoArtScheduleRespawnGroup> group in groups)
			{
				_respawnGroups[group.Key] = new ArtScheduleRespawnGroup(group.Value);
			}
		}
		Dictionary<string, ProtoArtSchedule> schedules = SVProtoDatabase.GetDataByType<ProtoArtSchedule>();
		if (schedules != null)
		{
			foreach (KeyValuePair<string, ProtoArtSchedule> entry in schedules)
			{
				ArtScheduleRespawnGroup group = null;
				if (!string.IsNullOrEmpty(entry.Value.respawnGroupId))
				{
					_respawnGroups.TryGetValue(entry.Value.respawnGroupId, out group);
				}
				_schedules[entry.Key] = new ArtSchedule(entry.Value, group);
			}
		}
		_loaded = true;
	}

	/// <summary>
	/// Checks the schedules that listen to eventType (all of them when it is null).
	/// </summary>
	private void UpdateSchedules(ArtScheduleUpdateEventTypes? eventType)
	{
		if (!_loaded)
		{
			if (eventType != null)
			{
				// Nothing runs before the first full update after the game has loaded.
				return;
			}
			Load();
		}
		long now = SVTime.CurrentUnix();
		foreach (ArtScheduleRespawnGroup group in _respawnGroups.Values)
		{
			group.Update(now);
		}
		foreach (ArtSchedule schedule in _schedules.Values)
		{
			if (eventType != null && !ListensTo(schedule.Data, eventType.Value))
			{
				continue;
			}
			bool shouldBeActive = schedule.ShouldBeActive(now);
			if (shouldBeActive && !schedule.IsActive)
			{
				schedule.Activate();
			}
			else if (!shouldBeActive && schedule.IsActive)
			{
				schedule.Deactivate();
				if (schedule.CashOutValue > 0)
				{
					InventoryHelper.Currency.Add(GameProtoDatabase.GetSoftCostCurrencyName(), schedule.CashOutValue, "ArtScheduleCleanup");
				}
				if (!string.IsNullOrEmpty(schedule.Data.cleanupDialogPrefab))
				{
					GameObject dialog = SVUIManager.Instance.OpenDialogByName(schedule.Data.cleanupDialogPrefab);
					ArtScheduleCleanupDialog cleanup = dialog != null ? dialog.GetComponent<ArtScheduleCleanupDialog>() : null;
					if (cleanup != null)
					{
						cleanup.Setup(schedule.id, schedule.CleanedUpCount, schedule.CashOutValue);
					}
				}
			}
			else if (schedule.IsActive)
			{
				schedule.Refresh();
			}
		}
	}

	private static bool ListensTo(ProtoArtSchedule data, ArtScheduleUpdateEventTypes eventType)
	{
		if (data.updateTypes == null || data.updateTypes.Length == 0)
		{
			return eventType == ArtScheduleUpdateEventTypes.Periodic;
		}
		return System.Array.IndexOf(data.updateTypes, eventType) >= 0;
	}
}
