using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The items an adventure (farm scene) needs, with a buyout: resources the player lacks are
/// bought with the hard currency, the needed items are spent, and OnAdventureItemBuyout reports
/// the currency, its amount, the adventure and the resources bought.
/// </summary>
public class FarmSceneItemCell : MonoBehaviour
{
	public static event Action<string, int, string, string[], int[]> OnAdventureItemBuyout;

	private string _adventureId;
	private string[] _resourceIds = new string[0];
	private int[] _resourceQuantities = new int[0];

	public void Setup(string adventureId, string[] resourceIds, int[] resourceQuantities)
	{
		_adventureId = adventureId;
		_resourceIds = resourceIds ?? new string[0];
		_resourceQuantities = resourceQuantities ?? new int[0];
	}

	/// <summary>
	/// The buyout button: nothing is spent when the player cannot pay.
	/// </summary>
	public void OnBuyoutClicked()
	{
		List<KeyValuePair<string, int>> requirements = new List<KeyValuePair<string, int>>();
		for (int i = 0; i < _resourceIds.Length && i < _resourceQuantities.Length; ++i)
		{
			requirements.Add(new KeyValuePair<string, int>(_resourceIds[i], _resourceQuantities[i]));
		}
		int crownCost = 0;
		Dictionary<string, int> purchased = new Dictionary<string, int>();
		if (!InventoryHelper.DeductRequirements(requirements, InventoryHelper.Currency, ref crownCost, purchased, "AdventureItemBuyout"))
		{
			return;
		}
		if (OnAdventureItemBuyout != null && purchased.Count > 0)
		{
			OnAdventureItemBuyout((string)SVProtoDatabase.GetSetting("HardCostCurrency"), crownCost, _adventureId,
			                      purchased.Keys.ToArray(), purchased.Values.ToArray());
		}
	}
}
