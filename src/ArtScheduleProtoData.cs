using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The record part of art schedules: spawns the prefab of a record (ProtoArtScheduleProtoData.protoId)
/// under a scene anchor and remembers which schedule each such object belongs to.
/// </summary>
public static class ArtScheduleProtoData
{
	private static readonly Dictionary<GameObject, ArtSchedule> _schedulesByObject = new Dictionary<GameObject, ArtSchedule>();

	/// <summary>
	/// The schedule that spawned obj, or null when no schedule did.
	/// </summary>
	public static ArtSchedule GetArtScheduleForProtoDataObject(GameObject obj)
	{
		ArtSchedule schedule;
		return obj != null && _schedulesByObject.TryGetValue(obj, out schedule) ? schedule : null;
	}

	/// <summary>
	/// Spawns the record's prefab under anchorPrefab (its child childName when given); null when the
	/// record, its prefab or the anchor is missing.
	/// </summary>
	public static GameObject Spawn(ArtSchedule schedule, ProtoArtScheduleProtoData art)
	{
		IProtoPrefab record = SVProtoDatabase.GetDataByID(art.protoId) as IProtoPrefab;
		GameObject anchor = string.IsNullOrEmpty(art.anchorPrefab) ? null : GameObject.Find(art.anchorPrefab);
		if (record == null || anchor == null)
		{
			return null;
		}
		Transform parent = anchor.transform;
		if (!string.IsNullOrEmpty(art.childName))
		{
			parent = parent.Find(art.childName);
			if (parent == null)
			{
				return null;
			}
		}
		GameObject prefab = SVAssetManager.Load<GameObject>(record.prefab);
		if (prefab == null)
		{
			return null;
		}
		GameObject obj = Object.Instantiate(prefab, parent, false);
		_schedulesByObject[obj] = schedule;
		return obj;
	}

	public static void Forget(GameObject obj)
	{
		_schedulesByObject.Remove(obj);
	}
}
