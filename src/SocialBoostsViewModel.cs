/*
 * Backs the social boosts panel with two lists: a fixed set of at least five active-boost slots
 * ordered by time left, and the boost configs the player owns, ordered by a sort mode the user
 * cycles. Initialize fills both lists through Refresh and then subscribes to manager events. Each
 * event rebuilds one list or raises a property notification so bound views update. OnDestroy
 * removes the same handlers. Several comparers read socialboostType as a name before the first
 * underscore and a name after it, and map each part to an enum position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SocialBoostsViewModel : ViewModelBase
{
	/// <summary>
	/// RefreshActiveBoosts adds empty slots until the list has this many, but it never trims a
	/// longer list.
	/// </summary>
	public const int NUM_SLOTS = 5;

	public enum SortType
	{
		QUANTITY,
		ITEM,
		TYPE,
		RARITY
	}

	/// <summary>
	/// Member order sets the sort position for the part of socialboostType after the first
	/// underscore.
	/// </summary>
	public enum itemSortOrderOfSorting
	{
		workshop,
		crop,
		animal,
		tree
	}

    /// <summary>
    /// Member order sets the sort position for the part before the first underscore, so
    /// "WRR_animal" sorts ahead of "XP_crop" under TYPE.
    /// </summary>
    public enum typeSortOrderOfSorting
    {
        WRR,
        ST,
        XP
    }
	public SortType sortButtonLabel;

	public class raritySorter : IComparer<BoostConfig>
	{
		public int Compare(BoostConfig x, BoostConfig y)
		{

			// Comparing y to x puts higher rarity first.
			return y.Data.rarity.CompareTo(x.Data.rarity);
		}
	}

    public class boostTypeSorter : IComparer<BoostConfig>
    {
        public int Compare(BoostConfig x, BoostConfig y)
        {
            // Enum.Parse matches case-sensitively here, so the prefix must spell a member exactly.
            int xOrder = (int)Enum.Parse(typeof(typeSortOrderOfSorting), x.Data.socialboostType.Substring(0, x.Data.socialboostType.IndexOf("_")));
            int yOrder = (int)Enum.Parse(typeof(typeSortOrderOfSorting), y.Data.socialboostType.Substring(0, y.Data.socialboostType.IndexOf("_")));
            // Ties on type fall back to rarity, highest first.
            if (xOrder > yOrder)
            {
                return 1;
            }
            else if (xOrder == yOrder)
            {
                return y.Data.rarity.CompareTo(x.Data.rarity);
            } else {
                return -1;
            }
        }
    }

	public class boostItemTypeSorter : IComparer<BoostConfig>
	{
		public int Compare(BoostConfig x, BoostConfig y)
		{
            // Takes everything after the first underscore; for "XP_tree" the index is 2, so it
            // reads 4 characters from position 3 and gets "tree".
            int xOrder = (int)Enum.Parse(typeof(itemSortOrderOfSorting), x.Data.socialboostType.Substring(x.Data.socialboostType.IndexOf("_") + 1, x.Data.socialboostType.Length - x.Data.socialboostType.IndexOf("_")-1 ));
			int yOrder = (int)Enum.Parse(typeof(itemSortOrderOfSorting), y.Data.socialboostType.Substring(y.Data.socialboostType.IndexOf("_") + 1, y.Data.socialboostType.Length - y.Data.socialboostType.IndexOf("_") - 1));
			if (xOrder > yOrder)
			{
				return 1;
			} 
			else if (xOrder == yOrder)
			{
				return y.Data.rarity.CompareTo(x.Data.rarity);
			} 
			else
			{
				return -1;
			}
		}
	}

	private List<SocialBoostSlotModel> _activeBoosts;

	public List<SocialBoostSlotModel> ActiveBoosts
	{
		get
		{
			return _activeBoosts;
		}
	}

	public List<BoostConfig> AllBoosts { get; set; }

	public bool HasBoosts
	{
		get
		{
			return AllBoosts != null && AllBoosts.Count > 0;
		}
	}
	public SocialBoostsViewModel()
		: base()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Refresh runs before the subscriptions, so the lists exist before any event handler can
		// touch them.
		Refresh();
		BoostManager.OnBoostActivated += OnBoostActivated;
		BoostManager.OnBoostExpired += OnBoostExpired;
		AllianceMarketV2Manager.NewTrade += AllianceMarketV2Manager_NewTrade;
		SVEngineNotifications.ResourceChanged += OnResourceChanged;
		AllianceManager.CurrentAllianceChanged += OnAllianceChanged;
		SocialBoostManager.OnCoinBottlePurchased += OnCoinBottlePurchased;

		// The view is logged as "locked" if either the level lock applies or the player is outside
		// an alliance.
		bool lockedState = LevelLocked || !InBeachClub;
		StatManager.Instance.TrackCount("hud_clicks", "social", "boost_ui", "view", lockedState ? "locked" : "unlocked", 1);
	}

	protected override void OnDestroy()
	{
		BoostManager.OnBoostActivated -= OnBoostActivated;
		BoostManager.OnBoostExpired -= OnBoostExpired;
		AllianceMarketV2Manager.NewTrade -= AllianceMarketV2Manager_NewTrade;
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		AllianceManager.CurrentAllianceChanged -= OnAllianceChanged;
		SocialBoostManager.OnCoinBottlePurchased -= OnCoinBottlePurchased;
	}
	private void Start()
	{
		Initialize(parent: null, models: null);
	}

	public void Refresh()
	{
		RefreshActiveBoosts();
		RefreshBoostItems();
	}

	public void RefreshActiveBoosts()
	{
		UpdateListOfActiveBoosts(ref _activeBoosts);
		// Filled slots are sorted first, and the padding is added afterwards, so empty slots
		// always sit at the end.
		ActiveBoosts.Sort(SortSlotByEndTime);
		for (int idx = ActiveBoosts.Count; idx < NUM_SLOTS; ++idx)
		{
			ActiveBoosts.Add(new SocialBoostSlotModel());
		}

		NotifyPropertyChanged("ActiveBoosts");
	}

	public void onSortClick()
	{
		// Cycles QUANTITY, ITEM, TYPE, RARITY and back. When the next value would equal the name
		// count (4), it wraps to QUANTITY.
		sortButtonLabel = ((int) (sortButtonLabel + 1) != Enum.GetNames(typeof(SortType)).Length) ? sortButtonLabel + 1 : SortType.QUANTITY;
		NotifyPropertyChanged("getSortType");
		tryRefreshBoostSort();
	}

	public void tryRefreshBoostSort()
	{
		// With the option off, AllBoosts keeps its current order, but the notification below still
		// fires.
		if (SocialBoostManager.isSocialBoostOptOn())
		{
			Dictionary<string,int> countOfBoosts = new Dictionary<string, int>();
			// Counts are read once per id before sorting, so comparisons don't query inventory
			// again. A duplicate id in AllBoosts would make Add throw.
			if (sortButtonLabel == 0)
			{
				foreach (BoostConfig key in AllBoosts)
				{
					countOfBoosts.Add(key.Data.id, InventoryHelper.Currency.GetCount(key.Data.item));
				}
				// Larger owned count comes first, and equal counts fall back to higher rarity.
				AllBoosts.Sort( new Comparison<BoostConfig>((x, y) =>
				{
					if (countOfBoosts[x.Data.id] > countOfBoosts[y.Data.id])
					{
						return -1;
					}
					else if (countOfBoosts[x.Data.id] < countOfBoosts[y.Data.id])
					{
						return 1;
					}
					else
					{
						return y.Data.rarity.CompareTo(x.Data.rarity);
					}
				} ));
			}
			else if (sortButtonLabel == SortType.RARITY)
			{
				raritySorter sortT = new raritySorter();
				AllBoosts.Sort(sortT);
			}
			else if (sortButtonLabel == SortType.TYPE)
			{
                boostTypeSorter sortT = new boostTypeSorter();
				AllBoosts.Sort(sortT);
			}
			else
			{
				// The remaining mode is ITEM.
				boostItemTypeSorter sortT = new boostItemTypeSorter();
				AllBoosts.Sort(sortT);
			}
		}
		NotifyPropertyChanged("AllBoosts");
	}

	/// <summary>
	/// The ref parameter lets a null list be created for the caller. The new() constraint lets
	/// callers keep their own slot subclass. Returns true only when at least one slot was appended.
	/// </summary>
	public static bool UpdateListOfActiveBoosts<T>(ref List<T> list) where T : SocialBoostSlotModel, new()
	{
		if (SocialBoostManager.Instance == null)
		{
			return false;
		}
		if (list == null)
		{
			list = new List<T>();
		}
		else
		{
			// The loop walks backwards so RemoveAt doesn't shift unvisited entries. It keeps only
			// slots that still hold a boost with more than 1 of TimeLeft.
			for (int idx = list.Count - 1; idx >= 0; --idx)
			{

				if (list[idx].HasBoost && list[idx].TimeLeft > 1)
				{
					continue;
				}
				list.RemoveAt(idx);
			}
		}

		bool hasNew = false;
		List<T> nextListOfBoosts = new List<T>();
		foreach (var boost in SocialBoostManager.Instance.GetActiveMarketBoosts())
		{
			bool found = false;
			// Matching on the parent MarketId stops an already shown boost from getting a second
			// slot.
			foreach (var x in list)
			{
				if (x.MarketItem.ParentItem.MarketId == boost.ParentItem.MarketId)
				{
					found = true;
					break;
				}
			}

			if (found)
			{
				continue;
			}


			T newBoostSlot = new T();
			newBoostSlot.InitializeBoost(boost);
			nextListOfBoosts.Add(newBoostSlot);
			hasNew = true;
		}

		// New slots are appended after the scan, so the match check above only sees the surviving
		// old slots.
		list.AddRange(nextListOfBoosts);
		return hasNew;
	}

	/// <summary>
	/// Slots without a boost (or null) sort after filled ones. Filled slots go in ascending
	/// TimeLeft: 30 against 90 returns -60, so the 30 slot comes first.
	/// </summary>
	public static int SortSlotByEndTime(SocialBoostSlotModel a, SocialBoostSlotModel b)
	{
		bool aHasBoost = a != null && a.HasBoost;
		bool bHasBoost = b != null && b.HasBoost;
		if (!aHasBoost && !bHasBoost)
		{
			return 0;
		}
		else if (aHasBoost && !bHasBoost)
		{
			return -1;
		}
		else if (!aHasBoost && bHasBoost)
		{
			return 1;
		}
		else
		{
			return a.TimeLeft - b.TimeLeft;
		}
	}

	public void RefreshBoostItems()
	{
		// The list is rebuilt from scratch on every call. Only configs in the social group whose
		// item count is above zero are kept.
		AllBoosts = new List<BoostConfig>();

		foreach (BoostConfig boostConfig in DynamicBoostManager.Instance.GetAllBoostConfigsForGroup(ProtoBoostConfig.Group.SOCIAL_BOOST))
		{
			if (InventoryHelper.Currency.GetCount(boostConfig.Data.item) > 0)
			{
				AllBoosts.Add(boostConfig);
			}
		}
		tryRefreshBoostSort();
		NotifyPropertyChanged("AllBoosts");
		NotifyPropertyChanged("HasBoosts");
	}

	public void GoToClub()
	{
		// Does nothing in visit mode.
		if (!SVGameManager.VisitMode)
		{
			if (CommunityDialog.Instance != null)
			{
				CommunityDialog.Instance.Close();
			}

			GameObject beachClubGo = AllianceManager.GetBeachClubGO();
			if (beachClubGo != null)
			{
				// Once the camera pan to the club finishes, the callback opens the club dialog in
				// its Join view.
				GameActionUtils.PanCameraUninterrupted(beachClubGo.transform.position, 50.0f, delegate()
				{
					AllianceManager.OpenManagerOrLockedDialog(false, null, BeachClubDialog.ViewState.Join);
				}, false, false);
			}
			else
			{
				SVDebugLog.SplunkLogError("SocialBoostsViewModel.GoToClub beach club game object is null?!", string.Empty, string.Empty);
			}
		}
	}

	public string getSortType
	{
		get
		{
			return sortButtonLabel.ToString();
		}
	}

	public bool InBeachClub
	{
		get
		{
			return AllianceManager.InAlliance;
		}
	}

	public bool isCoinBottleBadgeOn
	{
		get
		{
			// The badge shows only if the option is on, an offer exists, the level isn't locked
			// and the offer's cooldown has run out.
			if (!SocialBoostManager.isSocialBoostOptOn() || SocialBoostManager.Instance.coinBuyOffer == null || SocialBoostManager.Instance.IsLevelLocked())
			{
				return false;
			}
			return SocialBoostManager.Instance.GetBuyCooldownRemaining(SocialBoostManager.Instance.coinBuyOffer) <= 0;
		}
	}

	public bool isSocialBoostOptOn
	{
		get
		{
			return SocialBoostManager.isSocialBoostOptOn();
		}
	}

	public bool LevelLocked
	{
		get
		{
			return SocialBoostManager.Instance.IsLevelLocked();
		}
	}

	private void OnBoostExpired(Boost boost)
	{
		RefreshActiveBoosts();
	}

	private void OnCoinBottlePurchased()
	{
		NotifyPropertyChanged("isCoinBottleBadgeOn");
	}

	private void OnBoostActivated(Boost boost)
	{
		RefreshActiveBoosts();
	}

	/// <summary>
	/// Any new trade rebuilds the active slots, whatever its type or entity.
	/// </summary>
	private void AllianceMarketV2Manager_NewTrade(Legacy.Wellezo.Zdk.MarketV2Entity.MarketV2EntityType type, Legacy.Wellezo.Zdk.MarketV2Entity.MarketV2EntityBase entity)
	{
		RefreshActiveBoosts();
	}

	/// <summary>
	/// Every resource change rebuilds and re-sorts the owned list, whichever item changed.
	/// </summary>
	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		RefreshBoostItems();
	}

	private void OnAllianceChanged()
	{
		// Only the membership flag is re-announced; neither boost list is rebuilt on an alliance
		// change.
		NotifyPropertyChanged("InBeachClub");
	}
}
