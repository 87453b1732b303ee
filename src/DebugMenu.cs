/*
 * Keeps the assigned collider disabled, both at Start and on every frame. It also holds private
 * helpers that leave a neighbour visit, place an entity on the board, simulate loot table rolls,
 * and set currency or market item counts. SetCurrency and SetMarketItem work out the difference
 * from the target count and add or remove that amount. AdjustCurrency clamps any removal to the
 * amount held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


using Wellezo.Core.Util;
using Wellezo.Zdk;

public class DebugMenu : MonoBehaviour
{
	public Collider debugButton;

	const string kLastCurrencyIdAndAmount = "Debug_AddCurrencyId,Amount";
	const string kLastStartQuestName = "Debug_StartQuestName";

	public void Start()
	{
		if (debugButton != null)
		{
			debugButton.enabled = false;
		}
	}

	public void OnDebugButtonClick()
	{
	}

	void GoHome()
	{
		if(!NeighborVisitManager.VisitsAllowed())
		{
			// When visits aren't allowed, this shows a dialog with the entity loading flag instead
			// of leaving.
			SVGenericDialog.Open("SVEntityChunkManager.AllEntitiesLoaded", "SVEntityChunkManager.AllEntitiesLoaded = "+SVEntityChunkManager.AllEntitiesLoaded);
			return;
		}	

		SVGameStateManager gameManager = SVGameStateManager.Instance;
		
		// The game state is popped only when the current state is the visit state.
		if (gameManager != null && gameManager.CurrentState() == VisitState.Instance)
		{
			SVUIManager.Instance.CloseAllDialogs();

			gameManager.PopGameState(); // pop out of the visit mode 
		}
	}

	void PlaceItemOnBoard(string itemName, double xCoord, double yCoord, string cropType = "")
	{
		// create it
		var seed = SVProtoDatabase.GetDataByTypeAndId <ProtoData>(itemName);
		// The item's prototype is read through IProtoPrefab to get the name of the prefab to load.
		var prefabName = (seed as IProtoPrefab).prefab;
		var prefab = SVAssetManager.Load<GameObject>(prefabName);

		var clone = SVEntitiesManager.CreateEntity(prefab, Vector3.zero);

		// next transform it 
		var obstruction = clone.GetComponent<SVObstruction>();		
		// Board x and y map to world x and z, with height fixed at zero.
		var pos = new Vector3((float)xCoord, 0.0f, (float)yCoord);
		clone.transform.localPosition = pos;
		// Components are enabled before the obstruction is registered and the entity is moved.
		SVComponentUtil.EnableAllComponents(clone);
		obstruction.Add();
		SVEntitiesManager.Instance.MoveEntity(clone);

		// With a crop type, the new entity gets that crop and its mill stage is completed; an
		// unknown crop id is skipped.
		if (cropType != string.Empty)
		{
			var cropMonsters = clone.GetComponent<GenericCropStage>();
			var cropType1 = SVProtoDatabase.GetDataByTypeAndId<ProtoCrop>(cropType);

			if (cropType1 != null)
			{
				cropMonsters.SetProtoCrop(cropType1, true);
				cropMonsters.CompleteMill();
			}
		}

	}

	private static IEnumerator DebugLootId(string tableName, int iterations)
	{
		var _totalLootRewards = new Dictionary<string, int>(); // <loot itemID, amount> total loot received by the table
		var _lootByTotals = new Dictionary<string, Dictionary<int, int>>(); // <loot itemID, <amount, # of occurences>>

		for (int i = 0; i < iterations; i++)
		{
			// Waits one frame before each roll, so this must run as a coroutine.
			yield return null;
			var _lootRewards = LootTableManager.Instance.RollDoobers(new LootArgs(tableName));
			
			foreach (var loot in _lootRewards)
			{
				if (_totalLootRewards.ContainsKey(loot.Key))
				{
					_totalLootRewards[loot.Key] += loot.Value;
				}
				else
				{
					_totalLootRewards.Add(loot.Key, loot.Value);
				}
				
				// Builds a per-item histogram of amount to occurrences. For example, rolls of 5, 5
				// and 10 of an item give {5:2, 10:1}.
				if (_lootByTotals.ContainsKey(loot.Key))
				{
					var mapping = _lootByTotals[loot.Key];
					
					if (mapping.ContainsKey(loot.Value))
						mapping[loot.Value]++;
					else
						mapping.Add(loot.Value, 1);
				}
				else
				{
					_lootByTotals.Add(loot.Key, new Dictionary<int, int>());
					var mapping = _lootByTotals[loot.Key];
					mapping.Add(loot.Value, 1);
				}
			}
		}

		// list
		string debugInfo = string.Empty;
		
		foreach (var loot in _totalLootRewards)
		{
			// The first figure is the item's total divided by iterations, so 30 over 10 iterations
			// shows 3.
			debugInfo += "[00FF00]" + loot.Key + "[628731] = " + (((float)loot.Value)/iterations) + "%\n";

			if(_lootByTotals.ContainsKey(loot.Key))
			{
				var mapping = _lootByTotals[loot.Key];
				
				// Amounts are listed in ascending order.
				foreach (var mapValue in mapping.OrderBy(key => key.Key))
				{
					debugInfo += "[FF0000]" + mapValue.Key + "[628731] = " + (mapValue.Value / 10f) + "%, ";
				}
			}
		}
		
		SVGenericDialog.Open("Simulation", debugInfo, "OK");
	}

	void Update()
	{
		if (debugButton != null)
		{
			// Because this runs every frame, enabling the collider elsewhere lasts at most one
			// frame.
			debugButton.enabled = false; 
		}

	}

	void AdjustCurrency(string name, int amount)
	{
		ItemManager im = ItemManager.Instance;

		if (im != null)
		{
			SVPlayer player = SVPlayer.Instance;

			if (player != null)
			{
				var currencyInventory = player.GetInventory("currency");

				if (currencyInventory != null)
				{
					if(amount<0)
					{
						// The removal is clamped: an amount of -50 while holding 30 removes 30.
						amount = Mathf.Min(-amount, currencyInventory.GetCount(name));
					
						currencyInventory.Remove(name, amount, "HUD adjustment");
					}
					else
					{
						currencyInventory.Add(name, amount, "HUD adjustment", true, null, true);
					}
				}
			}
		}
	}

	void SetCurrency(string name, int amount)
	{
		ItemManager im = ItemManager.Instance;

		if (im != null)
		{
			SVPlayer player = SVPlayer.Instance;

			if (player != null)
			{
				var currencyInventory = player.GetInventory("currency");

				if (currencyInventory != null)
				{
					// For example, a target of 100 while holding 70 gives a diff of 30, which is
					// added; a target of 50 gives -20, which is removed.
					int diff = amount-currencyInventory.GetCount(name);
				
					AdjustCurrency(name, diff);
				}
			}
		}
	}

	void SetMarketItem(string name, int amount)
	{
		// With a non-negative target, -diff is at most the held count, so the removal can't exceed
		// what is held.
		int diff = amount-InventoryHelper.GrantedMarketItems.GetCount(name);
		
		if(diff<0)
		{
			InventoryHelper.GrantedMarketItems.Remove(name, -diff, "DebugMenuManipulation");
		}
		else
		{
			InventoryHelper.GrantedMarketItems.Add(name, diff, "DebugMenuManipulation", false, null, true);
		}
	}

}
