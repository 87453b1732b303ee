using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The farm's land expansions: the world is cut into square tiles of _cellsPerTile cells, each the
/// plot of one expansion (ProtoLandExpansion at tile x, y, the last two numbers of its id, as in
/// "expansion_1_0"). Plots that cost nothing belong to the player from the start; the others once
/// purchased or unlocked. A tap on the open ground of a plot not yet the player's opens its locked
/// panel, whose land expansion part buys it: Purchase takes its coins and parts, spawns its loot as
/// doobers and places its obstacles. Purchases are kept in the player's blob.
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
		foreach (ProtoLandExpansion expansion in SVProtoDatabase.GetDataByType<ProtoLandExpansion>().Values)
		{
			string[] parts = expansion.id.Split('_');
			if (parts.Length >= 2)
			{
				int.TryParse(parts[parts.Length - 2], out expansion.x);
				int.TryParse(parts[parts.Length - 1], out expansion.y);
			}
			expansion.position = new Vector3((expansion.x + 0.5f) * _cellsPerTile, 0f, (expansion.y + 0.5f) * _cellsPerTile);
			expansion.dc_plotContains = expansion.dc_plotContains ?? string.Empty;
		}
		SVTouchManager.Gesture += OnGesture;
	}

	/// <summary>A tap on the open ground of a plot that is not the player's opens its locked panel.</summary>
	private void OnGesture(SVGestureEvent gesture)
	{
		if (!(gesture is SVTapEvent) || gesture.Target != null || gesture.Handled || SVGameManager.VisitMode)
		{
			return;
		}
		ProtoLandExpansion expansion = GetLandExpansion(GetId(SVTouchManager.GroundPositionFromScreen(gesture.Position)));
		if (expansion != null && !IsPurchased(expansion.id))
		{
			gesture.Handled = true;
			ShowPurchaseDialog(expansion);
		}
	}

	private void OnDestroy()
	{
		SVTouchManager.Gesture -= OnGesture;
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

	/// <summary>The coins and parts the expansion takes.</summary>
	public List<KeyValuePair<string, int>> GetCosts(ProtoLandExpansion expansion)
	{
		List<KeyValuePair<string, int>> costs = new List<KeyValuePair<string, int>>();
		if (expansion.unlockCoins > 0)
		{
			costs.Add(new KeyValuePair<string, int>(GameProtoDatabase.GetSoftCostCurrencyName(), expansion.unlockCoins));
		}
		if (expansion.HasCostRequirements() || expansion.dc_plotContains.Contains("CritterHabitat"))
		{
			costs.AddRange(expansion.GetCostRequirements());
		}
		return costs;
	}

	/// <summary>Whether a plot next to the expansion (sharing a side) is the player's.</summary>
	public bool IsAdjacentToPurchased(ProtoLandExpansion expansion)
	{
		foreach (ProtoLandExpansion other in SVProtoDatabase.GetDataByType<ProtoLandExpansion>().Values)
		{
			if (Mathf.Abs(other.x - expansion.x) + Mathf.Abs(other.y - expansion.y) == 1 && IsPurchased(other.id))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Buys the expansion: takes its coins and parts, makes it the player's (OnExpansionPurchased),
	/// spawns its loot table's doobers over it (OnDoobersSpawned), places its new obstacles (as many as
	/// the LandExpansionObstaclesCount setting says) and
	/// raises LandExpansion. False, changing nothing, when it is the player's already, the level is
	/// below its unlock level, it must border the player's land and does not (OnViewAdjacentWarn)
	/// or the player lacks its costs.
	/// </summary>
	public bool Purchase(ProtoLandExpansion expansion)
	{
		if (expansion == null || IsPurchased(expansion.id) || SVLevelManager.Instance.Level < expansion.unlockLevel)
		{
			return false;
		}
		if (expansion.enforceAdjacency && !IsAdjacentToPurchased(expansion))
		{
			if (OnViewAdjacentWarn != null)
			{
				OnViewAdjacentWarn(expansion);
			}
			return false;
		}
		List<KeyValuePair<string, int>> costs = GetCosts(expansion);
		if (!InventoryHelper.CheckItems(costs, InventoryHelper.Currency) || !InventoryHelper.DeductRequirements(costs, InventoryHelper.Currency, "LandExpansion", 0, expansion.id))
		{
			return false;
		}
		_purchased.Add(expansion.id);
		if (OnExpansionPurchased != null)
		{
			OnExpansionPurchased(expansion, expansion.unlockCoins);
		}
		Dictionary<string, int> doobers = LootTableManager.Instance.SpawnDoobersAt(new LootArgs(expansion.lootTableId), expansion.position);
		if (OnDoobersSpawned != null)
		{
			OnDoobersSpawned(expansion, doobers);
		}
		if (LandExpansionObstacles.GetObstaclesCount() > 0)
		{
			LandExpansionObstacles.AddObstacles(expansion);
		}
		SVGameNotifications.RaiseLandExpansion(expansion.id, null);
		SVGameManager.RequestSaveUserBlob();
		return true;
	}

	/// <summary>
	/// Opens the locked panel of the expansion with its land expansion part, whose buy button
	/// purchases it.
	/// </summary>
	public void ShowPurchaseDialog(ProtoLandExpansion expansion)
	{
		SVDialog dialog = GenericLockedPanel.SpawnGenericLockedDialog(expansion.unlockLevel, "LandExpansion_Title", "LandExpansion_LevelLocked",
			null, GenericLockedPanel.IconType.LandExpansion);
		GenericLockedPanel panel = dialog == null ? null : dialog.GetComponent<GenericLockedPanel>();
		if (panel != null)
		{
			panel.LandExpansionScript.gameObject.SetActive(true);
			panel.LandExpansionScript.Setup(expansion, bought => Purchase(bought));
		}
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
