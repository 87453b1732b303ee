using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The objects of the farm world: entities are made through CreateEntity under this object and
/// found by their proto record (SVDataScript), its group or its market category. MoveEntity
/// records an entity's new place.
/// </summary>
public class SVEntitiesManager : MonoBehaviour
{
	public static SVEntitiesManager Instance { get; private set; }

	private readonly HashSet<GameObject> entities = new HashSet<GameObject>();

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>The live entities of the world.</summary>
	internal IEnumerable<GameObject> Entities
	{
		get
		{
			entities.RemoveWhere(entity => entity == null);
			return new List<GameObject>(entities);
		}
	}

	/// <summary>Makes a copy of the prefab in the world at the position, scaled evenly, named apart from the others.</summary>
	public static GameObject CreateEntity(GameObject prefab, Vector3 position = default(Vector3), float scale = 1f)
	{
		GameObject entity = Instance != null
			? Instantiate(prefab, position, Quaternion.identity, Instance.transform)
			: Instantiate(prefab, position, Quaternion.identity);
		entity.transform.localScale = new Vector3(scale, scale, scale);
		if (Instance != null)
		{
			// Each entity's parts are saved under its name, so no two share one.
			entity.name = Instance.UniqueName(prefab.name);
			Instance.entities.Add(entity);
		}
		return entity;
	}

	private string UniqueName(string baseName)
	{
		HashSet<string> taken = new HashSet<string>();
		foreach (GameObject entity in Entities)
		{
			taken.Add(entity.name);
		}
		int n = 1;
		while (taken.Contains(baseName + "_" + n))
		{
			n++;
		}
		return baseName + "_" + n;
	}

	/// <summary>Records that the entity is in the world at its current place, to be saved there.</summary>
	public void MoveEntity(GameObject entity)
	{
		if (entity.transform.parent != transform)
		{
			entity.transform.SetParent(transform, true);
		}
		entities.Add(entity);
		SVGameManager.RequestSaveUserBlob();
	}

	public static HashSet<GameObject> GetWorldEntitiesByProtoId(string protoId)
	{
		return Find(data => data.id == protoId);
	}

	public static HashSet<GameObject> GetWorldEntitiesByGroupName(string groupName)
	{
		return Find(data =>
		{
			IProtoMarketItem item = data as IProtoMarketItem;
			return item != null && item.groupName == groupName;
		});
	}

	public static int GetWorldEntityCountByMarketCategory(int marketCategory)
	{
		return Find(data =>
		{
			IProtoMarketItem item = data as IProtoMarketItem;
			return item != null && item.marketCategory == marketCategory;
		}).Count;
	}

	private static HashSet<GameObject> Find(System.Predicate<ProtoData> match)
	{
		HashSet<GameObject> found = new HashSet<GameObject>();
		if (Instance == null)
		{
			return found;
		}
		foreach (GameObject entity in Instance.Entities)
		{
			SVDataScript dataScript = entity.GetComponent<SVDataScript>();
			ProtoData data = dataScript == null ? null : dataScript.Data;
			if (data != null && match(data))
			{
				found.Add(entity);
			}
		}
		return found;
	}
}
