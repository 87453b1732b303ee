/*
 * Tracks the scene's visitor spawn nodes in two groups, initial and final, and places visitor slot
 * models on free nodes. Nodes register themselves from their own Awake through the static
 * Instance, which is set here in Awake. Final-node occupancy is saved as node:slot pairs and
 * restored into a pending map. SpawnAllVisitors places those pairs first, then puts any other
 * active slots on random free final nodes. The controller also builds the left-to-right visitor
 * order used for next and previous camera panning, and removes all visitors when the cruise ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VisitorSpawnController : MonoBehaviour, IUserBlobCallbacks2
{
	private static VisitorSpawnController _instance = null;
	private List<VisitorSpawnNode> _initialSpawnLocations = new List<VisitorSpawnNode>(0);
	private List<VisitorSpawnNode> _finalSpawnLocations = new List<VisitorSpawnNode>(0);
	/// <summary>
	/// Node id to slot index pairs read from the save, held until SpawnAllVisitors places them and
	/// then cleared.
	/// </summary>
	private Dictionary<int, int> _unspawnedFinalVisitors = new Dictionary<int, int>();
	
	public static VisitorSpawnController Instance
	{
		get
		{
			return _instance;
		}
	}
	
	public void Awake()
	{
		// Detect & apply the new Singleton pattern
		if (GetType() == typeof(VisitorSpawnController))
		{
			_instance = this;
		}

		SVGameManager.Instance.RegisterComponentForUserBlob(this);

		SVEngineNotifications.CruiseShipStarted += SVEngineNotifications_CruiseShipStarted;
	}

	void Start()
	{
		// This gameboard game component actually has a CruiseShipManager-dependency, so it has to wait until we're totally ready rather than just on Awake.
		SVEngineNotifications.CruiseShipEnded += Instance.CleanUp;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.CruiseShipEnded -= Instance.CleanUp;
	}

	private void SVEngineNotifications_CruiseShipStarted()
	{
	}

	public void RegisterSpawnNode(VisitorSpawnNode node)
	{
		if (node.GetNodeType() == VisitorSpawnNode.NodeType.INITIAL)
		{
			_initialSpawnLocations.Add(node);
		}
		else if (node.GetNodeType() == VisitorSpawnNode.NodeType.FINAL)
		{
			_finalSpawnLocations.Add(node);
		}
	}

	public void SpawnVisitor(VisitorSlotModel model)
	{
		// Takes the first free initial node; nothing happens when every initial node is occupied.
		VisitorSpawnNode node = GetAvailableInitialSpawnLocation(false);
		if (node != null)
		{
			node.CreateVisitor(model);
		}
	}

	public VisitorSpawnNode GetSpawnNodeById(int id)
	{
		for (int i = 0; i < _initialSpawnLocations.Count; i++)
		{
			// Initial nodes are searched before final ones, so an id shared by both resolves to
			// the initial node.
			if (_initialSpawnLocations[i].NodeId == id)
			{
				return _initialSpawnLocations[i];
			}
		}
		for (int i = 0; i < _finalSpawnLocations.Count; i++)
		{
			if (_finalSpawnLocations[i].NodeId == id)
			{
				return _finalSpawnLocations[i];
			}
		}

		return null;
	}

	public List<VisitorSlotModel> GetAllSpawnedVisitors()
	{
		List<VisitorSlotModel> result = new List<VisitorSlotModel>(0);
		List<VisitorSpawnNode> spawnNodes = GetAllSpawnedNodes();

		// the nodes we return are what is VISIBLE in the scene, so need to clarify to sort from left to right so when user clicks left/right in viewer,
		// it goes in order from left-to-right (or right-to-left for the separate direction)
		VisitorSpawnNode[] spawnNodesArray = spawnNodes.ToArray();
		Array.Sort(spawnNodesArray, ComponentToTransformLeftRightSorter.Compare);

		foreach (VisitorSpawnNode node in spawnNodesArray)
		{
			result.Add(node.Visitor.Model);
		}

		return result;
	}
	
    public List<VisitorSpawnNode> GetAllSpawnedNodes()
	{
		List<VisitorSpawnNode> result = new List<VisitorSpawnNode>(0);

		for (int i = 0; i < _initialSpawnLocations.Count; i++)
		{
			if (_initialSpawnLocations[i].IsOccupied)
			{
				result.Add(_initialSpawnLocations[i]);
			}
		}
		for (int i = 0; i < _finalSpawnLocations.Count; i++)
		{
			if (_finalSpawnLocations[i].IsOccupied)
			{
				result.Add(_finalSpawnLocations[i]);
			}
		}

		return result;
	}
	
	public VisitorSlotModel GetNextVisitor(VisitorSlotModel current)
	{
		List<VisitorSlotModel> allVisitors = GetAllSpawnedVisitors();
		if (allVisitors == null || allVisitors.Count == 0)
		{
			return null;
		}

		// IndexOf gives -1 for a visitor not in the list, which lands on the first entry; the last
		// entry, e.g. index 2 of 3, wraps to index 0.
		int currentIndex = allVisitors.IndexOf(current);
		if (currentIndex < (allVisitors.Count - 1))
		{
			return allVisitors[currentIndex + 1];
		}
		return allVisitors[0];
	}

	public VisitorSlotModel GetPreviousVisitor(VisitorSlotModel current)
	{
		List<VisitorSlotModel> allVisitors = GetAllSpawnedVisitors();
		if (allVisitors == null || allVisitors.Count == 0)
		{
			return null;
		}

		// A missing visitor gives -1 and, like index 0, wraps to the last entry.
		int currentIndex = allVisitors.IndexOf(current);
		if (currentIndex > 0)
		{
			return allVisitors[currentIndex - 1];
		}

		return allVisitors[allVisitors.Count - 1];
	}

	public void PanCameraToNextVisitor(VisitorSlotModel current)
	{
		VisitorSlotModel target = GetNextVisitor(current);
		if (target != null)
		{
			target.PanToVisitor();
		}
	}

	public void PanCameraToPreviousVisitor(VisitorSlotModel current)
	{
		VisitorSlotModel target = GetPreviousVisitor(current);
		if (target != null)
		{
			target.PanToVisitor();
		}
	}

	public VisitorSpawnNode GetAvailableInitialSpawnLocation(bool randomize)
	{
		return GetAvailableSpawnLocation(_initialSpawnLocations, randomize);
	}

	public VisitorSpawnNode GetAvailableFinalSpawnLocation(bool randomize)
	{
		return GetAvailableSpawnLocation(_finalSpawnLocations, randomize);
	}

	public void SpawnAllVisitors(List<VisitorSlotModel> slots)
	{
		HashSet<int> restoredSlots = new HashSet<int>();
		foreach (KeyValuePair<int, int> kvp in _unspawnedFinalVisitors)
		{
			CruiseShipManager.Log("Restoring " + kvp.Key + " with " + kvp.Value);
			VisitorSpawnNode node = GetSpawnNodeById(kvp.Key);
			if (node != null)
			{
				// slots[kvp.Value] throws if a saved slot index is past the end of the list.
				node.CreateVisitor(slots[kvp.Value]);
				// The slot counts as placed even while an attach animation is pending, as SetNode
				// runs only once it attaches.
				restoredSlots.Add(kvp.Value);
				if (node.Visitor != null)
				{
					CruiseShipManager.Log("Restored " + node.NodeId + " with " + node.Visitor.SlotIndex);
				}
				else
				{
					CruiseShipManager.Log("Failed to Restore " + node.NodeId);
				}
			}
		}
		_unspawnedFinalVisitors.Clear();

		for (int i = 0; i < slots.Count; i++)
		{
			// Second pass: only active slots that have no node and were not restored above get a
			// random free final node.
			if (slots[i].State == VisitorSlotModel.VisitorSlotState.ACTIVE && slots[i].SpawnNode == null && !restoredSlots.Contains(i))
			{
				CruiseShipManager.Log("Assigning unassigned location for slot " + i);
				VisitorSpawnNode node = GetAvailableFinalSpawnLocation(true);
				if (node != null)
				{
					node.CreateVisitor(slots[i]);
				}
			}
		}
	}

	// Returns null if completely full.
	private VisitorSpawnNode GetAvailableSpawnLocation(List<VisitorSpawnNode> nodeList, bool randomize)
	{
		List<VisitorSpawnNode> availableLocations = new List<VisitorSpawnNode>(0);
		for (int i = 0; i < nodeList.Count; i++)
		{
			if (!nodeList[i].IsOccupied)
			{
				if (!randomize)
				{
					// First available should work just fine in this case.
					return nodeList[i];
				}
				availableLocations.Add(nodeList[i]);
			}
		}
		// With one free node, Range(0, 0) returns 0 and picks it.
		int randomIndex = UnityEngine.Random.Range(0, availableLocations.Count - 1);

		// Returns null when the drawn index falls past the end of the free list.
		if (availableLocations.Count - 1 < randomIndex)
		{
			return null;
		}

		return availableLocations[randomIndex];
	}

	public void CleanUp()
	{
		List<VisitorSpawnNode> spawnedNodes = GetAllSpawnedNodes();
		if (spawnedNodes != null)
		{
			foreach (VisitorSpawnNode node in spawnedNodes)
			{
				// Unlike RemoveVisitorAtNode, this does not request a user blob save.
				node.RemoveVisitor();
			}
		}
	}

	public void RemoveVisitorAtNode(VisitorSpawnNode node)
	{
		if (node != null)
		{
			node.RemoveVisitor();
			SVGameManager.RequestSaveUserBlob();
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary result = new BlobSaveDictionary();
		BlobSaveList finalList = new BlobSaveList();

		// Only final nodes are saved; visitors on initial nodes are not persisted.
		foreach (VisitorSpawnNode node in _finalSpawnLocations)
		{
			if (node.IsOccupied)
			{
				// Stored as nodeId:slotIndex, so node 4 holding slot 1 gives "4:1".
				finalList.Add(node.NodeId + ":" + node.Visitor.SlotIndex);
			}
		}

		result.Add("fl", finalList);
		return result;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		if (membersAndValues != null && membersAndValues.ContainsKey("fl"))
		{
			List<string> finalList = membersAndValues.GetList<string>("fl");
			for (int i = 0; i < finalList.Count; i++)
			{
				if (!string.IsNullOrEmpty(finalList[i]))
				{
					string[] lol = finalList[i].Split(':');
					int nodeId = Convert.ToInt32(lol[0]);
					int slotIndex = Convert.ToInt32(lol[1]);

					// Dictionary.Add throws on a repeated node id, and Convert.ToInt32 throws on a
					// non-numeric part.
					_unspawnedFinalVisitors.Add(nodeId, slotIndex);
				}
			}
		}
	}
}
