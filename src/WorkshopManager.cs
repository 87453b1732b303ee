using LitJson;
using Legacy.Wellezo.Zdk;
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Workshop manager.
/// Manages storing of all the workshops in the game + providing how much time is required.
/// </summary>
public sealed class WorkshopManager : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>
	/// Set in the constructor rather than Awake, so the instance is reachable before Awake runs;
	/// OnDestroy clears it again.
	/// </summary>
	public static WorkshopManager Instance = null;
	public const string kItemLockedDescriptionKey = "_description_locked";

	public GameObject CollectParticleEffectPrefab;
	public static int IngredientCostCap
	{
		get
		{
			return (int)SVProtoDatabase.GetSetting("WorkshopIngredientBuyoutCap");
		}
	}

	public GameObject ElbowGreaseParticleEffectPrefab;


	/// <summary>
	/// Saved under "lastcraftamount" and refilled by RestoreFromBlobData, which overwrites
	/// matching keys without clearing.
	/// </summary>
	public Dictionary<string, int> _lastCraftCount = new Dictionary<string, int>();	// store last craft count for each workshop

	private Dictionary<string, ProtoWorkshop> _workshopData = null;
	/// <summary>
	/// Keyed by workshop proto id; a missing key reads as upgrade level 0.
	/// </summary>
	private Dictionary<string, int> _workshopUpgradeLevel = new Dictionary<string, int>(); //save/sync

	#region implementation
	public WorkshopManager()
	{
		Instance = this;
	}

	public void Awake()
	{
		Instance = this;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}
	
	private void Start()
	{
		// Filled in Start, so until then GetWorkshop returns null and StartCrafting fails.
		_workshopData = SVProtoDatabase.GetDataByType<ProtoWorkshop>();
	}
	
	private void OnDestroy()
	{
		_workshopData = null;
		if (ReferenceEquals(Instance, this))
		{
			Instance = null;
		}
	}
	#endregion
	#region public interface

	/// <summary>
	/// Get the workshop data by the workshop name. Workshop name should be unqiue
	/// </summary>
	/// <param name="workshopName"></param>
	/// <returns></returns>
	public ProtoWorkshop GetWorkshop(string workshopName)
	{
		if (_workshopData == null)
		{
			return null;
		}

		// An unknown id falls back to its base id from CraftingManager.GetBaseId, so a derived
		// workshop id resolves to the base workshop's data.
		if (!_workshopData.ContainsKey(workshopName))
		{
			// check for the base id
			workshopName = CraftingManager.GetBaseId(workshopName);
			if (!_workshopData.ContainsKey(workshopName))
			{
				return null;
			}
		}
		return _workshopData[workshopName];
	}

	/// <summary>
	/// Retrieves all the workshop entities currently in the scene.
	/// </summary>
	/// <returns></returns>
	public WorkshopCollect[] GetWorkshopEntities()
	{
		return (WorkshopCollect[])UnityEngine.Object.FindObjectsOfType(typeof(WorkshopCollect));
	}

	/// <summary>
	/// add the given item to the crafting queue.
	/// if workshopName is an empty string, we believe workshop is not needed
	/// </summary>
	public bool StartCrafting(string workshopName, string itemName, int itemCount, int seconds, Dictionary<string, int> recipe = null)
	{
		// The workshop is checked first, so an empty or unknown name fails here and logs, before
		// any item lookup.
		ProtoWorkshop w = GetWorkshop(workshopName);
		if (w == null)
		{
			SVDebugLog.SplunkLog("WorkshopManager.StartCrafting workshop=null", string.Empty, string.Empty, false);
			 return false;
		}

		if (w.MayCraft(itemName) == false)
		{
			SVDebugLog.SplunkLog("WorkshopManager.StartCrafting workshopName="+workshopName+" itemName="+itemName+" MayCraft=false", string.Empty, string.Empty, false);
			return false;
		}

		ItemManager itm = ItemManager.Instance;
		if (itm == null)
		{
			SVDebugLog.SplunkLog("WorkshopManager.StartCrafting itemManager=null", string.Empty, string.Empty, false);
			return false;
		}

		ProtoInventoryItem item = itm.GetItem(itemName);
		if (item == null)
		{
			SVDebugLog.SplunkLog("WorkshopManager.StartCrafting itemName="+itemName+" item=null", string.Empty, string.Empty, false);
			return false;
		}

		CraftingManager mgr = CraftingManager.Instance;
		if (mgr == null)
		{
			SVDebugLog.SplunkLog("WorkshopManager.StartCrafting craftingManager=null", string.Empty, string.Empty, false);
			return false;
		}

		// With no recipe given, each purchase cost is scaled by itemCount: a cost of 3 wood for 4
		// items asks for 12 wood.
		if (recipe == null)
		{
			recipe = new Dictionary<string, int>();
			foreach (var kvpair in item.purchaseCosts)
			{
				//calculate the ingredients needed for the max count
				recipe[kvpair.Key] = kvpair.Value * itemCount;
			}
		}

		// IngredientCostCap is read from the proto settings on each call, so a settings change
		// applies to the next craft.
		return mgr.StartWork(workshopName, recipe, seconds, itemName, itemCount, item.creationAccelerationCashCost, IngredientCostCap);
	}

	public int GetUpgradeLevel(string protoId)
	{
		if (!String.IsNullOrEmpty(protoId) && _workshopUpgradeLevel.ContainsKey(protoId))
		{
			return _workshopUpgradeLevel[protoId];	
		}
		return 0;
	}
	
	/// <summary>
	/// A null or empty id is ignored and triggers no save; any other change requests a user blob
	/// save at once.
	/// </summary>
	public void SetUpgradeLevel(string protoId, int upgradeLevel)
	{
		if (!String.IsNullOrEmpty(protoId)) 
		{
			_workshopUpgradeLevel[protoId] = upgradeLevel;
			SVGameManager.RequestSaveUserBlob();
		}
	}
	
	public BlobSaveDictionary GetBlobDataToSave()
	{
		return new BlobSaveDictionary
		{
			{ "lastcraftamount", new BlobSaveDictionary(_lastCraftCount.GetEnumerator()) },
			{ "upgradeLevel", new BlobSaveDictionary(_workshopUpgradeLevel.GetEnumerator()) }
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		Dictionary<string, object> tempData = membersAndValues.GetDictionary("lastcraftamount");
		if (tempData != null)
		{
			foreach (KeyValuePair<string, object> kvPair in tempData)
			{
				_lastCraftCount[kvPair.Key] = Convert.ToInt32(kvPair.Value);
			}
		}
		tempData = membersAndValues.GetDictionary("upgradeLevel");
		if (tempData != null)
		{
			// Upgrade levels are cleared first so the saved blob fully replaces them, unlike the
			// last craft counts above.
			_workshopUpgradeLevel.Clear();
			foreach (KeyValuePair<string, object> kvPair in tempData)
			{
				_workshopUpgradeLevel.Add(kvPair.Key, Convert.ToInt32(kvPair.Value));
			}
		}
	}

	#endregion
	
	/// <summary>
	/// Returns the live dictionary, so callers' edits change the state that gets saved.
	/// </summary>
	public Dictionary<string, int> GetWorkshopUpgradeLevels()
	{
		return _workshopUpgradeLevel;
	}
}

// extensions
public static class WorkshopExtensions
{
	#region public interface

	/// <summary>
	/// Get the list of craftable items at this workshop.
	/// </summary>
	public static List<string> crafts(this ProtoWorkshop m)
	{
		ItemManager itm = ItemManager.Instance;
		if (itm == null)
		{
			return new List<string>(0);
		}

		// Looks items up by the workshop's id as location or location group; with no ItemManager
		// the workshop crafts nothing, so MayCraft is false.
		return itm.GetItemsByLocationOrLocationGroup(m.id);
	}

	/// <summary>
	/// See if this workshop can craft this item.
	/// </summary>
	public static bool MayCraft(this ProtoWorkshop m, string itemName)
	{
		return m.crafts().Contains(itemName);
	}
	#endregion
}
