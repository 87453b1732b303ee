using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The market dialog. OpenDialog opens it on an item (by id) or on a tab; while it is open the game
/// is in MarketState and IsMarketActive is true. OnMarketInit is raised each time it opens. It shows
/// a buy button (ButtonBuy) for each record sold in the market.
/// </summary>
public class Market : MonoBehaviour
{
	private const string kDialogName = "Market";

	public static event Action OnMarketInit;

	public static bool IsMarketActive { get; private set; }

	/// <summary>The item id or tab name that the dialog opened on; null for its first tab.</summary>
	public static string InitialTarget { get; private set; }

	public static void OpenDialog(string itemIdOrTab)
	{
		InitialTarget = itemIdOrTab;
		SVUIManager.Instance.OpenDialogByName(kDialogName);
	}

	public static void OpenDialog(MarketCategory category)
	{
		OpenDialog(category.ToString());
	}

	/// <summary>An inactive cell with a ButtonBuy, copied for each item sold.</summary>
	public GameObject CellTemplate;

	public UIGrid Grid;

	private void OnEnable()
	{
		IsMarketActive = true;
		if (MarketState.Instance != null)
		{
			SVGameStateManager.Instance.PushGameState(MarketState.Instance);
		}
		BuildCells();
		if (OnMarketInit != null)
		{
			OnMarketInit();
		}
	}

	/// <summary>
	/// One cell a record shown in the market, by market priority; the buy button of an item above
	/// the player's level is off, and so is that of an item the player owns maxInstances of
	/// (placed plus stored).
	/// </summary>
	private void BuildCells()
	{
		if (CellTemplate == null || Grid == null)
		{
			return;
		}
		NGUITools.DestroyChildren(Grid.transform);
		List<ProtoMarketItem> items = new List<ProtoMarketItem>();
		foreach (ProtoMarketItem item in SVProtoDatabase.GetDataByType<ProtoMarketItem>().Values)
		{
			if (item.showInMarket)
			{
				items.Add(item);
			}
		}
		items.Sort((a, b) => a.marketPriority != b.marketPriority ? a.marketPriority - b.marketPriority : string.CompareOrdinal(a.id, b.id));
		int level = SVLevelManager.Instance != null ? SVLevelManager.Instance.Level : 0;
		foreach (ProtoMarketItem item in items)
		{
			GameObject cell = NGUITools.AddChild(Grid.gameObject, CellTemplate);
			cell.name = item.id;
			cell.SetActive(true);
			ButtonBuy buy = cell.GetComponent<ButtonBuy>();
			buy.buyableItem = item;
			buy.DialogToClose = gameObject;
			UIButton button = cell.GetComponent<UIButton>();
			if (button != null)
			{
				int owned = SVEntitiesManager.GetWorldEntitiesByProtoId(item.id).Count + BackPorchManager.Instance.GetStoredCount(item.id);
				button.isEnabled = item.levelUnlock <= level && owned < item.maxInstances;
			}
		}
		Grid.Reposition();
	}

	private void OnDisable()
	{
		IsMarketActive = false;
		if (MarketState.Instance != null && SVGameStateManager.Instance != null)
		{
			SVGameStateManager.Instance.RemoveStateFromStack(MarketState.Instance);
		}
	}
}
