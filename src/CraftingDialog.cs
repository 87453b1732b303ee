using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// View model of a workshop's crafting dialog. It is opened for a workshop (Initialize with the
/// workshop as parent, or Setup with it) and raises CraftingViewDialog when it shows one. It lists
/// a button for each recipe of the workshop (the goods made there that the player's level has
/// reached); GotoItem picks the recipe it shows, with its ingredients and time, and Craft queues
/// it in the workshop, taking the ingredients. A full queue refuses; missing ingredients open the
/// out-of-resources dialog, which buys them with premium currency and then crafts.
/// </summary>
public class CraftingDialog : ViewModelBase
{
	public static event Action<string> CraftingViewDialog;

	public UIGrid RecipeGrid;
	/// <summary>A recipe's button; its sprite shows the good.</summary>
	public SVButtonCallDelegate RecipeCellPrefab;
	public UILabel ItemNameLabel;
	public UILabel CostLabel;
	public UILabel TimeLabel;
	public UISprite ItemIcon;
	public SVButtonCallDelegate CraftButton;
	/// <summary>Opens the workshop's prompt to rush the good being made; shown while one is.</summary>
	public MVFastFinishBinder RushButton;

	private WorkshopCollect _workshop;
	private string _workshopId;
	private string _selectedItemId;
	private readonly List<SVButtonCallDelegate> _recipeCells = new List<SVButtonCallDelegate>();

	public string SelectedItemId
	{
		get { return _selectedItemId; }
	}

	public WorkshopCollect Workshop
	{
		get { return _workshop; }
	}

	/// <summary>The goods of the workshop's recipes that the player can make.</summary>
	public List<string> Recipes
	{
		get
		{
			List<string> recipes = new List<string>();
			ProtoWorkshop workshop = WorkshopManager.Instance == null ? null : WorkshopManager.Instance.GetWorkshop(_workshopId);
			if (workshop == null)
			{
				return recipes;
			}
			int level = SVLevelManager.Instance.Level;
			foreach (string itemId in workshop.crafts())
			{
				ProtoInventoryItem item = ItemManager.Instance.GetItem(itemId);
				if (item != null && item.levelUnlock <= level && item.IsVisibleInCrafting())
				{
					recipes.Add(itemId);
				}
			}
			return recipes;
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		WorkshopCollect workshop = parent as WorkshopCollect;
		if (workshop != null && workshop.ProtoData != null)
		{
			_workshop = workshop;
			if (RushButton != null)
			{
				RushButton.hostViewModel = workshop;
				RushButton._fastFinish = workshop.GetComponent<FastFinish>();
				RushButton.gameObject.SetActive(workshop.QueryCurrentState == WorkshopCollectState.Working);
			}
			ShowWorkshop(workshop.ProtoData.id);
		}
	}

	public void Setup(WorkshopCollect workshop)
	{
		Initialize(workshop);
	}

	public void GotoItem(string itemId)
	{
		_selectedItemId = itemId;
		ProtoInventoryItem item = ItemManager.Instance.GetItem(itemId);
		if (item != null)
		{
			if (ItemNameLabel != null)
			{
				ItemNameLabel.text = item.GetItemName();
			}
			if (ItemIcon != null)
			{
				UIHelper.SetIcon(item.Icon, ItemIcon);
			}
			if (CostLabel != null)
			{
				List<string> costs = new List<string>();
				foreach (KeyValuePair<string, int> cost in item.purchaseCosts)
				{
					costs.Add(InventoryHelper.Currency.GetCount(cost.Key).ToStringInvariant() + "/" + cost.Value.ToStringInvariant() + " " + cost.Key);
				}
				CostLabel.text = string.Join(", ", costs.ToArray());
			}
			if (TimeLabel != null)
			{
				TimeLabel.text = SVTime.SecondsAsFormattedString(item.creationTimeSeconds, 2, "dhms%");
			}
		}
		NotifyPropertyChanged("SelectedItemId");
	}

	/// <summary>
	/// Queues the picked recipe in the workshop; false when the queue is full, the ingredients are
	/// missing (the out-of-resources dialog then offers to buy them) or the workshop refuses it.
	/// </summary>
	public bool Craft()
	{
		ProtoInventoryItem item = string.IsNullOrEmpty(_selectedItemId) ? null : ItemManager.Instance.GetItem(_selectedItemId);
		if (item == null || _workshop == null)
		{
			return false;
		}
		if (!_workshop.GetHasAvailableQueueSlot())
		{
			_workshop.SpawnSlotsFullFlyOffText(CraftButton != null ? CraftButton.transform.position : transform.position);
			return false;
		}
		if (!InventoryHelper.CheckItems(item.purchaseCosts, InventoryHelper.Currency))
		{
			Dictionary<string, int> missing = InventoryHelper.GetRemainingItems(item.purchaseCosts, InventoryHelper.Currency);
			int price = InventoryHelper.GetRemainingItemsCost(item.purchaseCosts, InventoryHelper.Currency, WorkshopManager.IngredientCostCap);
			OutOfResourceDialog.Open(ZLoc.T("Dialogs", "Orderboard_OORMany_Title"), ZLoc.T("Dialogs", "Orderboard_OORMany_Description"),
				missing, ZLoc.T("App", "BuyEm"), price.ToStringInvariant(), () => StartCrafting(item));
			return false;
		}
		return StartCrafting(item);
	}

	private bool StartCrafting(ProtoInventoryItem item)
	{
		if (!WorkshopManager.Instance.StartCrafting(_workshop.GetId(), item.id, 1, item.creationTimeSeconds))
		{
			SVEngineNotifications.RaiseNeedMorePremiumCurrency("crafting", item.id, InventoryHelper.GetRemainingItemsCost(item.purchaseCosts, InventoryHelper.Currency, WorkshopManager.IngredientCostCap));
			return false;
		}
		WorkshopManager.Instance._lastCraftCount[_workshop.GetId()] = 1;
		if (RushButton != null)
		{
			RushButton.gameObject.SetActive(true);
		}
		GotoItem(item.id);
		return true;
	}

	private void ShowWorkshop(string workshopId)
	{
		_workshopId = workshopId;
		foreach (SVButtonCallDelegate cell in _recipeCells)
		{
			NGUITools.Destroy(cell.gameObject);
		}
		_recipeCells.Clear();
		List<string> recipes = Recipes;
		if (RecipeGrid != null && RecipeCellPrefab != null)
		{
			foreach (string itemId in recipes)
			{
				SVButtonCallDelegate cell = NGUITools.AddChild(RecipeGrid.gameObject, RecipeCellPrefab.gameObject).GetComponent<SVButtonCallDelegate>();
				cell.name = "Recipe_" + itemId;
				string recipe = itemId;
				cell.OnActivateMethod = button => GotoItem(recipe);
				UISprite icon = cell.GetComponentInChildren<UISprite>();
				if (icon != null)
				{
					UIHelper.SetIcon(ItemManager.Instance.GetItem(itemId).Icon, icon);
				}
				_recipeCells.Add(cell);
			}
			RecipeGrid.Reposition();
		}
		if (CraftButton != null)
		{
			CraftButton.OnActivateMethod = button => Craft();
		}
		if (recipes.Count > 0)
		{
			GotoItem(recipes[0]);
		}
		if (CraftingViewDialog != null)
		{
			CraftingViewDialog(_workshopId);
		}
	}
}
