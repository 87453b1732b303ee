/*
 * Binds one crop seed entry to a UI cell. Its properties read the silo, boost and level managers
 * to give a stock count, grow time text, a localization key and a boost state for data binding.
 * Setup must run before anything else reads those properties, because every one of them uses
 * _protoCrop. Awake stores the count label's colour. Start subscribes to resource changes, so a
 * change to this crop's loot item re-raises CropCount and recolours the label.
 */
using UnityEngine;
using System.Collections.Generic;

public class CropSeedCell : ViewModelBase
{
	#region kCropSeedCell
	public CropSeedTool _cellModel;
	public GameObject LockIcon;
	public GameObject CropCountObject;
	
	public ProtoCrop _protoCrop;
	 
	HashSet<GameObject> _mapObjects;

	Color _defaultLabelColor = Color.black;
	#endregion

	#region kString
	public int CropCount
	{
		get
		{
			// Silo stock takes priority, so 5 in the silo returns 5.
			int count = FarmStorageManager.Instance.GetItemCount(FarmStorageType.Silo, _protoCrop.lootItem);
			if (count > 0)
			{
				return count;
			}

			// With nothing stored, the count is 0 when the crop is already planted or is pending
			// as doobers.
			if (GenericCrop.HasPlanted(_protoCrop.id) || InventoryHelper.Doobers.GetCount(_protoCrop.lootItem) > 0)
			{
				return 0;
			}

			return 1; // Default to 1 item when it's not already growing
		}
	}

	public string UnboostedGrowTime
	{
		get { return SVTime.SecondsAsFormattedString(_protoCrop.waitTime, 2, "dhms%"); }
	}

	public string GrowTime
	{
		get
		{
			// This formats the boosted seconds the same way as UnboostedGrowTime, so the two
			// strings can be compared in IsAffectedByTimeBoost.
			int waitTime = BoostManager.ApplyBoost(_protoCrop.waitTime, BoostModifierType.GrowTime, _protoCrop.lootItem);
			return SVTime.SecondsAsFormattedString(waitTime, 2, "dhms%");
		}
	}

	public string UnlockLevel
	{
		get { return _protoCrop.levelUnlock.ToString(); }
	}
	
	public string CropName
	{
		get
		{
			return Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "Crop_Tool_Tip_Name",
				"cropName", _protoCrop.GetItemName ()
			);
		}
	}

	public string CropLocKey
	{
		get 
		{
			if (_protoCrop.IsUnlocked())
			{
				return "Crop_Tool_Tip";
			}
			else
			{
				return "Crop_Tool_Tip_Locked";
			}
		}
	}

	public bool IsBoosted
	{
		get 
		{ 
			var boosts = BoostManager.Instance.ActiveBoosts;

			// Returns true on the first active boost whose config targets this crop id; boosts
			// that have no config are skipped.
			foreach (var boost in boosts)
			{
				var boostConfig = DynamicBoostManager.Instance.GetConfigFromId(boost.id);

				if (boostConfig != null && boostConfig.Data.DoesTarget(_protoCrop.id))
				{
					return true;
				}
			}

			return false; 
		}
	}

	public bool IsAffectedByTimeBoost
	{
		// This compares formatted strings, not raw seconds. It also needs the player's level to be
		// at least the crop's unlock level.
		get { return IsBoosted && GrowTime != UnboostedGrowTime && _protoCrop.levelUnlock <= SVLevelManager.Instance.Level; }
	}
	#endregion

	#region kMonoBehaviour
	void Awake()
	{
		var label = CropCountObject.gameObject.GetComponentInChildren<UILabel>();
		if (null != label)
		{
			// The original colour is captured here so that UpdateCropLabelColor can restore it
			// after the label has been shown in red.
			_defaultLabelColor = label.color;
		}
	}

	void Start()
	{
		SVEngineNotifications.ResourceChanged += HandleResourceChanged;
	}

	protected override void OnDestroy()
	{
		SVEngineNotifications.ResourceChanged -= HandleResourceChanged;
	}
	#endregion
	
	#region Event Handler
	void HandleResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (itemName == _protoCrop.lootItem)
		{
			NotifyPropertyChanged("CropCount");
			// CropCount is recomputed here, so the colour matches the value that was just
			// announced.
			UpdateCropLabelColor(CropCount);
		}
	}
	#endregion

	#region Commands
	public void SetScrollTarget(GameObject scrollTarget)
	{
		_cellModel.SetScrollTarget(scrollTarget);
	}
	#endregion

	public void Setup(ProtoCrop item, HashSet<GameObject> mapObjects, GameObject _targetObject, Transform _parent, bool forceDrawArrow)
	{
		// Both fields are stored before the cell model and CropCount are used, since both read
		// them.
		_mapObjects = mapObjects;
		_protoCrop = item;

		if (_cellModel != null)
		{
			_cellModel.Setup(item, this, _parent, _mapObjects, _targetObject, forceDrawArrow);
		}

		if (item.IsUnlocked())
		{
			LockIcon.SetActive(false);
			UpdateCropLabelColor(CropCount);
		}
		else
		{
			LockIcon.SetActive(true);
			// A locked crop shows the lock icon and hides its count entirely.
			CropCountObject.SetActive(false);
			_cellModel.locked = true;
		}

		// OnDrag hides the count while a drag is under way and shows it again when the drag ends.
		_cellModel.OnDragEvent += OnDrag;

		Initialize(null);
	}

	void OnDrag(bool started)
	{
		CropCountObject.SetActive(!started);
	}

	void UpdateCropLabelColor(int count)
	{
		var label = CropCountObject.gameObject.GetComponentInChildren<UILabel>();
		if (null != label)
		{
			// A count of zero shows in red, for example when the crop is growing but none is
			// stored.
			if (count == 0)
			{
				label.color = Color.red;
			}
			else
			{
				label.color = _defaultLabelColor;
			}
		}
	}
} 
