using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The farm's land expansions: the world is cut into square tiles of _cellsPerTile cells, each the
/// plot of one expansion (ProtoLandExpansion at tile x, y). Plots that cost nothing belong to the
/// player from the start; the others once purchased or unlocked. Purchases are kept in the
/// player's blob.
/// </summary>
public class LandExpansionManager : MonoBehaviour, IUserBlobCallbacks2
{
	public const int _cellsPerTile = 16;
	public const int WORLD_MIN_EDGE_X = 0;
	public const int WORLD_MIN_EDGE_Y = 0;
	public const int WORLD_MAX_EDGE_X = 16 * _cellsPerTile - 1;
	public const int WORLD_MAX_EDGE_Y = 16 * _cellsPerTile - 1;

	private const string BLOBDATA_PURCHASED = "purchased";

	public static LandExpansionManager Instance { get; private set; }

	public static event Action<ProtoLandExpansion, Dictionary<string, int>> OnDoobersSpawned;
	public static event Action<ProtoLandExpansion, int> OnExpansionPurchased;
	public static event Action<ProtoLandExpansion> OnViewAdjacentWarn;

	private readonly HashSet<string> _purchased = new HashSet<string>();

	/// <summary>Set once the expansion overlay has been built and shows.</summary>
	public bool Enabled { get; set; }

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public static object isExpansionPurchased(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isExpansionPurchased", args, new string[] { "expansion_id" });
		return Instance != null && Instance.IsPurchased((string)args[0]);
	}

	public ProtoLandExpansion GetLandExpansion(string expansionId)
	{
		return string.IsNullOrEmpty(expansionId) ? null : SVProtoDatabase.GetDataByTypeAndId<ProtoLandExpansion>(expansionId);
	}

	/// <summary>The id of the expansion whose plot holds the world position; null outside every plot.</summary>
	public string GetId(Vector3 position)
	{
		int tileX = Mathf.FloorToInt(position.x / _cellsPerTile);
		int tileY = Mathf.FloorToInt(position.z / _cellsPerTile);
		foreach (ProtoLandExpansion expansion in SVProtoDatabase.GetDataByType<ProtoLandExpansion>().Values)
		{
			if (expansion.x == tileX && expansion.y == tileY)
			{
				return expansion.id;
			}
		}
		return null;
	}

	public bool IsPurchased(string expansionId)
	{
		if (string.IsNullOrEmpty(expansionId))
		{
			return false;
		}
		if (_purchased.Contains(expansionId))
		{
			return true;
		}
		ProtoLandExpansion expansion = GetLandExpansion(expansionId);
		return expansion != null && IsFree(expansion);
	}

	public int PurchasedExpansionCount()
	{
		int count = 0;
		foreach (ProtoLandExpansion expansion in SVProtoDatabase.GetDataByType<ProtoLandExpansion>().Values)
		{
			if (IsPurchased(expansion.id))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Gives the player, free, every plot that holds the named point of interest; returns how many
	/// plots were newly given.
	/// </summary>
	public int UnlockExpansionsForPOI(string poiId)
	{
		int unlocked = 0;
		foreach (ProtoLandExpansion expansion in SVProtoDatabase.GetDataByType<ProtoLandExpansion>().Values)
		{
			if (!string.IsNullOrEmpty(expansion.dc_plotContains) && expansion.dc_plotContains.Contains(poiId) && !IsPurchased(expansion.id))
			{
				_purchased.Add(expansion.id);
				unlocked++;
				if (OnExpansionPurchased != null)
				{
					OnExpansionPurchased(expansion, 0);
				}
				SVGameNotifications.RaiseLandExpansion(expansion.id, null);
			}
		}
		if (unlocked > 0)
		{
			SVGameManager.RequestSaveUserBlob();
		}
		return unlocked;
	}

	private static bool IsFree(ProtoLandExpansion expansion)
	{
		return expansion.unlockCoins == 0 && !expansion.HasCostRequirements();
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveList purchased = new BlobSaveList();
		foreach (string id in _purchased)
		{
			purchased.Add(id);
		}
		return new BlobSaveDictionary()
		{
			{ BLOBDATA_PURCHASED, purchased },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_purchased.Clear();
		List<string> purchased = membersAndValues.GetList<string>(BLOBDATA_PURCHASED);
		if (purchased != null)
		{
			_purchased.UnionWith(purchased);
		}
	}
}
