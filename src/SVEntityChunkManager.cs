using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the farm world's entities in the user blob: each entity's proto record, name, place, turn
/// and scale. When the blob is loaded the saved entities that are not in the world yet are made again
/// from their record's prefab. Once the game has loaded and every component has its saved data
/// back (a fresh game too), SVGameManager has AllEntitiesLoaded set and LoadAddedEntitiesComplete
/// raised.
/// </summary>
public class SVEntityChunkManager : MonoBehaviour, IUserBlobCallbacks2
{
	private const string kEntities = "entities";

	public static bool AllEntitiesLoaded { get; private set; }

	public static event Action LoadAddedEntitiesComplete;

	private void Awake()
	{
		AllEntitiesLoaded = false;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveList saved = new BlobSaveList();
		if (SVEntitiesManager.Instance != null)
		{
			foreach (GameObject entity in SVEntitiesManager.Instance.Entities)
			{
				SVDataScript dataScript = entity.GetComponent<SVDataScript>();
				if (dataScript == null || string.IsNullOrEmpty(dataScript.ProtoInstanceName))
				{
					continue;
				}
				Vector3 position = entity.transform.position;
				BlobSaveDictionary item = new BlobSaveDictionary();
				item.Add("p", dataScript.ProtoInstanceName);
				item.Add("n", entity.name);
				item.Add("x", position.x);
				item.Add("y", position.y);
				item.Add("z", position.z);
				item.Add("s", entity.transform.localScale.x);
				item.Add("r", entity.transform.eulerAngles.y);
				saved.Add(item);
			}
		}
		BlobSaveDictionary data = new BlobSaveDictionary();
		data.Add(kEntities, saved);
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		object saved;
		if (SVEntitiesManager.Instance != null && membersAndValues.TryGetValue(kEntities, out saved) && saved is List<object>)
		{
			HashSet<string> present = new HashSet<string>();
			foreach (GameObject entity in SVEntitiesManager.Instance.Entities)
			{
				present.Add(entity.name);
			}
			foreach (object entry in (List<object>)saved)
			{
				Dictionary<string, object> item = entry as Dictionary<string, object>;
				if (item != null && !present.Contains(Convert.ToString(item["n"])))
				{
					Recreate(item);
				}
			}
		}
	}

	internal static void RaiseLoadAddedEntitiesComplete()
	{
		AllEntitiesLoaded = true;
		if (LoadAddedEntitiesComplete != null)
		{
			LoadAddedEntitiesComplete();
		}
	}

	private static void Recreate(Dictionary<string, object> item)
	{
		string protoId = Convert.ToString(item["p"]);
		IProtoPrefab proto = SVProtoDatabase.GetDataByTypeAndId<IProtoPrefab>(protoId);
		GameObject prefab = proto == null || string.IsNullOrEmpty(proto.prefab) ? null : SVAssetManager.Load<GameObject>(proto.prefab);
		if (prefab == null)
		{
			SVDebugLog.SplunkLogError("SVEntityChunkManager: no prefab for saved entity " + protoId, "SVEntityChunkManager");
			return;
		}
		Vector3 position = new Vector3(Convert.ToSingle(item["x"]), Convert.ToSingle(item["y"]), Convert.ToSingle(item["z"]));
		GameObject entity = SVEntitiesManager.CreateEntity(prefab, position, Convert.ToSingle(item["s"]));
		entity.name = Convert.ToString(item["n"]);
		// Turned as it was placed, its footprint turned with it, covering its cells again.
		object turn;
		int quarters = item.TryGetValue("r", out turn) ? Mathf.RoundToInt(Convert.ToSingle(turn) / 90f) : 0;
		entity.transform.rotation = Quaternion.Euler(0f, quarters * 90f, 0f);
		SVObstruction obstruction = entity.GetComponent<SVObstruction>();
		if (obstruction != null)
		{
			if (quarters % 2 != 0)
			{
				int sizeX = obstruction.sizeX;
				obstruction.sizeX = obstruction.sizeZ;
				obstruction.sizeZ = sizeX;
			}
			obstruction.Add();
		}
		SVDataScript dataScript = entity.GetComponent<SVDataScript>() ?? entity.AddComponent<SVDataScript>();
		dataScript.ProtoInstanceName = protoId;
	}
}
