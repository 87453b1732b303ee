using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The item list of a storage building (barn or silo): a card for each item the building holds,
/// with its amount. Filter hides items, BackFortyFilter changes the amount shown (0 hides the
/// item); with an OverrideAction a tapped card hands its item id to it, otherwise it selects its
/// item, and DeleteButton throws one of the selected item out of the building. Without
/// AllowItemRemoval nothing can be thrown out of storage from here. The list follows the inventory
/// while open.
/// </summary>
public class StorageDialog : MonoBehaviour
{
	public delegate void OverrideActionDelegate(string selectedItem);

	public FarmStorageType StorageType = FarmStorageType.Barn;
	public UIGrid Grid;
	/// <summary>Card prefabs in order of preference; an item gets the first whose DoesApply accepts it.</summary>
	public StorageCard[] CardPrefabs = new StorageCard[0];

	public OverrideActionDelegate OverrideAction;
	public Func<ProtoInventoryItem, bool> Filter;
	public Func<ProtoInventoryItem, int, int> BackFortyFilter;
	public bool AllowItemRemoval = true;
	public SVButtonCallDelegate DeleteButton;

	public string SelectedItem { get; private set; }

	private readonly List<StorageCard> _cards = new List<StorageCard>();
	private bool _ftueActive;

	void Start()
	{
		if (DeleteButton != null)
		{
			DeleteButton.OnActivateMethod = button => DeleteSelected();
		}
	}

	public void Select(string itemId)
	{
		SelectedItem = itemId;
	}

	/// <summary>Throws one of the selected item out of the building; false when nothing is thrown out.</summary>
	public bool DeleteSelected()
	{
		return AllowItemRemoval && !string.IsNullOrEmpty(SelectedItem) && FarmStorageManager.Instance.DeleteItem(StorageType, SelectedItem, 1);
	}

	void OnEnable()
	{
		SVEngineNotifications.ResourceChanged += OnResourceChanged;
		Populate();
	}

	void OnDisable()
	{
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
	}

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud)
	{
		Populate();
	}

	public void Populate()
	{
		foreach (StorageCard card in _cards)
		{
			if (card != null)
			{
				NGUITools.Destroy(card.gameObject);
			}
		}
		_cards.Clear();

		if (Grid == null || InventoryHelper.Currency == null || FarmStorageManager.Instance == null)
		{
			return;
		}

		foreach (string itemId in InventoryHelper.Currency.GetAllItems())
		{
			ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
			if (item == null || (Filter != null && !Filter(item)))
			{
				continue;
			}
			int count = FarmStorageManager.Instance.GetItemCount(StorageType, itemId);
			if (count > 0 && BackFortyFilter != null)
			{
				count = BackFortyFilter(item, count);
			}
			if (count <= 0)
			{
				continue;
			}

			StorageCard prefab = null;
			foreach (StorageCard candidate in CardPrefabs)
			{
				if (candidate != null && candidate.DoesApply(_cards.Count, item))
				{
					prefab = candidate;
					break;
				}
			}
			if (prefab == null)
			{
				continue;
			}

			StorageCard card = NGUITools.AddChild(Grid.gameObject, prefab.gameObject).GetComponent<StorageCard>();
			card.Dialog = this;
			card.SetItem(item, count, StorageType);
			card.SetFTUEActive(_ftueActive);
			_cards.Add(card);
		}
		Grid.Reposition();
	}

	/// <summary>
	/// Starts the dialog's tutorial: taps only select while it runs. Returns true when there is no
	/// item to pick, so the tutorial has to provide one.
	/// </summary>
	public bool StartFTUE()
	{
		_ftueActive = true;
		Populate();
		return _cards.Count == 0;
	}
}
