using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One art schedule at runtime: while it is active its HUD, game board and record art is shown,
/// and the art's IArtScheduleCallbacks components are told so. When it ends, the record art that
/// is cleaned up is counted, with the market value (sellPrice) of its records as the cash-out.
/// </summary>
public class ArtSchedule
{
	private readonly ProtoArtSchedule _data;
	private readonly List<GameObject> _spawned = new List<GameObject>();
	private readonly Dictionary<GameObject, string> _recordIds = new Dictionary<GameObject, string>();

	public ArtSchedule(ProtoArtSchedule data, ArtScheduleRespawnGroup respawnGroup)
	{
		_data = data;
		RespawnGroup = respawnGroup;
	}

	public string id
	{
		get { return _data.id; }
	}

	public ProtoArtSchedule Data
	{
		get { return _data; }
	}

	/// <summary>
	/// The group that respawns this schedule's record art, or null when it has none.
	/// </summary>
	public ArtScheduleRespawnGroup RespawnGroup { get; private set; }

	public bool IsActive { get; private set; }

	/// <summary>How many record objects the last Deactivate cleaned up, and their cash-out value.</summary>
	public int CleanedUpCount { get; private set; }
	public int CashOutValue { get; private set; }

	public long EndTime
	{
		get { return _data.endTime.EvaluateOrDefault(0L); }
	}

	/// <summary>
	/// Active from startTime to endTime (an empty bound is open) while requirements holds.
	/// </summary>
	public bool ShouldBeActive(long now)
	{
		long start = _data.startTime.EvaluateOrDefault(0L);
		long end = _data.endTime.EvaluateOrDefault(long.MaxValue);
		return now >= start && now < end && _data.requirements.EvaluateOrDefault(true);
	}

	public void Activate()
	{
		IsActive = true;
		if (_data.hudArt != null)
		{
			foreach (ProtoArtScheduleHud art in _data.hudArt)
			{
				ArtScheduleHud.Activate(art);
			}
		}
		if (_data.gameBoardArt != null)
		{
			foreach (ProtoArtScheduleGameBoard art in _data.gameBoardArt)
			{
				GameObject prefab = SVAssetManager.Load<GameObject>(art.prefab);
				if (prefab == null)
				{
					continue;
				}
				GameObject parent = string.IsNullOrEmpty(art.parent) ? null : GameObject.Find(art.parent);
				GameObject obj = Object.Instantiate(prefab, parent != null ? parent.transform : null, art.usePrefabPosition);
				Spawned(obj, art.param1);
			}
		}
		SpawnRecordArt();
	}

	/// <summary>
	/// Spawns the record art again once its respawn group lets it back.
	/// </summary>
	public void Refresh()
	{
		_spawned.RemoveAll(obj => obj == null);
		if (_spawned.Count == 0 && RespawnGroup != null && !RespawnGroup.IsDespawned(id))
		{
			SpawnRecordArt();
		}
	}

	private void SpawnRecordArt()
	{
		if (_data.protoDataArt == null || (RespawnGroup != null && RespawnGroup.IsDespawned(id)))
		{
			return;
		}
		foreach (ProtoArtScheduleProtoData art in _data.protoDataArt)
		{
			GameObject obj = ArtScheduleProtoData.Spawn(this, art);
			if (obj != null)
			{
				_recordIds[obj] = art.protoId;
				Spawned(obj, art.param1);
			}
		}
	}

	private void Spawned(GameObject obj, string param)
	{
		_spawned.Add(obj);
		foreach (Component component in obj.GetComponentsInChildren(typeof(IArtScheduleCallbacks), true))
		{
			((IArtScheduleCallbacks)component).ArtScheduleActivate(this, param);
		}
	}

	/// <summary>
	/// Removes the art; art whose IArtScheduleGroupRespawnCallbacks refuses is left in place.
	/// </summary>
	public void Deactivate()
	{
		IsActive = false;
		CleanedUpCount = 0;
		CashOutValue = 0;
		if (_data.hudArt != null)
		{
			foreach (ProtoArtScheduleHud art in _data.hudArt)
			{
				ArtScheduleHud.Deactivate(art);
			}
		}
		foreach (GameObject obj in _spawned)
		{
			if (obj == null)
			{
				continue;
			}
			IArtScheduleGroupRespawnCallbacks respawn = obj.GetComponent(typeof(IArtScheduleGroupRespawnCallbacks)) as IArtScheduleGroupRespawnCallbacks;
			if (respawn != null && !respawn.AllowDespawn())
			{
				continue;
			}
			foreach (Component component in obj.GetComponentsInChildren(typeof(IArtScheduleCallbacks), true))
			{
				((IArtScheduleCallbacks)component).ArtScheduleCleanup();
			}
			string recordId;
			if (_recordIds.TryGetValue(obj, out recordId))
			{
				ProtoMarketItem record = SVProtoDatabase.GetDataByID(recordId) as ProtoMarketItem;
				CleanedUpCount++;
				CashOutValue += record != null ? record.sellPrice : 0;
			}
			ArtScheduleProtoData.Forget(obj);
			Object.Destroy(obj);
		}
		_spawned.Clear();
		_recordIds.Clear();
	}
}
